using UnityEngine;

/// <summary>
/// One state of a chicken's state machine (StateMachiene). States are shared singletons, so all
/// per-chicken data lives on the ChickenAI.
/// </summary>
public interface IState
{
	string NameID { get; }

	void StartState(ChickenAI ai);
	void TickState(ChickenAI ai);
	void EndState(ChickenAI ai);
	void OnTrigger(ChickenAI ai, Collider other, bool enter);
}
