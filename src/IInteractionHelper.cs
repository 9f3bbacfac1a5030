using UnityEngine;

/// <summary>
/// A building component that hands out its interaction points to chickens, one chicken a point.
/// </summary>
public interface IInteractionHelper
{
	AIInteractionPoint[] Points { get; }
	Transform thisTransform { get; }

	void UpdatePointPositions();
	bool RegisterAIToHelper(ChickenAI ai);
	AIInteractionPoint GetPoint(ChickenAI ai);
	void UnRegisterAIToHelper(ChickenAI ai);
}
