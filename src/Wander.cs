/*
 * The default idle state. StartState turns pathfinding, Arrive and Separation on and Cohesion off.
 * It leaves any group, clears interaction targets, and picks a first wander position. TickState
 * picks a new position on arrival. It also picks one once the 10-second wait elapses, so a chicken
 * that cannot reach its target still moves on.
 */
using UnityEngine;

public class Wander : IState
{
	public static Wander instance = new Wander();
	public string NameID { get; } = "Wander";

	public Wander() { }


	public void EndState(ChickenAI ai)
	{
	}
	void NewPos(ChickenAI ai)
	{
		// When no next wander location is available, the chicken begins an empty action and
		// completes it at once.
		if (!ai.GetNextWanderLocation())
		{
			ai.BeginAction(null);
			ai.ReachActionTarget();
		}
	}
	public void StartState(ChickenAI ai)
	{
		ai.ToggleSteeringBehaviour("AStar", true);
		ai.ToggleSteeringBehaviour("Arrive", true);
		ai.ToggleSteeringBehaviour("Sepperation", true);
		ai.ToggleSteeringBehaviour("Cohesion", false);

		ai.ResumeMovement();

		ai.LeaveGroup();
		ai.StopTargeting();

		ai.CurrentInteractionPoint = null;
		ai.CurrentInteractionHelper = null;
		ai.DisableAnimation("Swim");

        // An arrival tolerance of 0.15 undoes the looser values left by other states, such as
        // Sleep's 1 unit.
        ai.Movement.Stats.maxDstToBeAtLocation = .15f;
        NewPos(ai);

		ai._timeToWait = 10f;
	}
	public void TickState(ChickenAI ai)
	{
		if (ai.AtWantedLocation())
		{
			NewPos(ai);
		}
		else
		{
			if (ai.WaitedLongEnough())
			{
				ai.ResumeMovement();
				NewPos(ai);
			}
		}
	}
	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
