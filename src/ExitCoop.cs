using UnityEngine;

/// <summary>
/// A chicken let out of its coop in the morning walks out to one of the coop's points, then
/// wanders. While it holds the point, the AIManager lets one chicken fewer out of that coop.
/// </summary>
public class ExitCoop : IState
{
	public static ExitCoop instance = new ExitCoop();
	public string NameID { get; } = "ExitCoop";

	public ExitCoop() { }

	public void StartState(ChickenAI ai)
	{
		ai.BeginExitCoop();
		// EnterCoop switched waypoint following off.
		ai.Movement.usingAStar = true;
		ai.ResumeMovement();

		BuildingInScene coop = ai.GetCoop();
		ai.CurrentInteractionHelper = coop == null ? null : coop.GetComponent<CoopInteractionHelper>();
		if (!ai.BeginAction(coop))
		{
			ai.ChangeState(Wander.instance);
			return;
		}
		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.RequestPath();
		ai.changeState = false;
	}

	public void TickState(ChickenAI ai)
	{
		if (ai.AtWantedLocation())
		{
			ai.ChangeState(Wander.instance);
		}
	}

	public void EndState(ChickenAI ai)
	{
		ai.DeRegisterAIToHelper();
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
