/*
 * Sends a chicken quickly to its coop. StartState begins the coop action, paths to the interaction
 * point, and raises currentSpeed to 2.5 and maxForce to 1.5. On arrival, TickState calls EndState
 * itself to restore speed 1 and force 0.9 and to deregister from the helper, and then enters the
 * coop.
 */
using UnityEngine;

public class RunToCoop : IState
{
	public static RunToCoop runToCoop = new RunToCoop();
	public string NameID { get; } = "RunToCoop";

	public RunToCoop() { }

	public void EndState(ChickenAI ai)
	{
		ai.Movement.Stats.currentSpeed = 1f;
		ai.DeRegisterAIToHelper();

        ai.Movement.Stats.maxForce = .9f;
	}
	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
		
	}
	public void StartState(ChickenAI ai)
	{
		BuildingInScene coop = ai.GetCoop();

		// A failed action start is only logged, and movement toward the point is still set up.
		if (!ai.BeginAction(coop))
		{
			Debug.Log("Chicken: " + ai.name + " Couldn't start");
		}

		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.RequestPath();
		ai.ResumeMovement();
		ai.Movement.Stats.currentSpeed = 2.5f;
        ai.changeState = false;
        ai.Movement.Stats.maxForce = 1.5f;
    }
	public void TickState(ChickenAI ai)
	{
		if (ai.AtWantedLocation())
		{
			EndState(ai);
			ai.EnterCoop();
		}
		else
		{
			// If the path is lost before arrival, a new one is requested on each tick until one
			// exists.
			if (!ai.Movement.HasPath())
			{
				ai.RequestPath();
			}
		}
	}
}
