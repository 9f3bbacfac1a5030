using UnityEngine;

/// <summary>
/// Walks a legendary chicken straight onto the middle of the farm, then lets it wander.
/// </summary>
public class EnterFarm : IState
{
	public static EnterFarm instance = new EnterFarm();
	public string NameID { get; } = "EnterFarm";

	public EnterFarm() { }

	public void StartState(ChickenAI ai)
	{
		ai.ToggleSteeringBehaviour("Arrive", true);
		ai.ResumeMovement();
		// The middle node stands for the centre, as a target at the world origin counts as none.
		Node centre = ai.GetNode(FarmBoundsHandler.instance.CurrentFarmBounds.center);
		ai.Movement.MoveWanderTargetToLocation(new Vector3(centre.PosX, 0, centre.PosZ), true);
		ai.RequestPath();
		// Full pace until close, as ChickenOutOfBounds does.
		ai.Movement.Stats.slowDownDistance = -1f;
		ai.changeState = false;
	}

	public void TickState(ChickenAI ai)
	{
		if (ai.Movement.dstToPathTarget < 3f)
		{
			ai.Movement.Stats.slowDownDistance = 3.5f;
		}
		if (ai.AtWantedLocation())
		{
			ai.ChangeState(Wander.instance);
		}
	}

	public void EndState(ChickenAI ai)
	{
		ai.Movement.Stats.slowDownDistance = 3.5f;
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
