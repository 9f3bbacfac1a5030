using UnityEngine;

/// <summary>
/// An actor moved by an AIMovementBase: chickens, pests and the fox.
/// </summary>
public interface IAI
{
	Transform myTransform { get; }
	AIMovementBase Movement { get; }
	ChickenAnimatorController MyAnim { get; }
	bool outOfBounds { get; set; }

	void CantGetPath();
	bool DiceRoll(float chance);
}
