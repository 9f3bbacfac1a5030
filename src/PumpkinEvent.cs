using UnityEngine;

/// <summary>
/// During Pumpkin Smash every chicken runs to the nearest pumpkin and pecks at it, then picks the
/// nearest one again; with no pumpkin about it wanders to a random spot. The minigame ends it.
/// </summary>
public class PumpkinEvent : IState
{
	public static PumpkinEvent instance = new PumpkinEvent();
	public string NameID { get; } = "PumpkinEvent";

	public PumpkinEvent() { }

	public void StartState(ChickenAI ai)
	{
		ai.LeaveGroup();
		ai.DeRegisterAIToHelper();
		ai.CurrentInteractionHelper = null;
		ai.ToggleSteeringBehaviour("AStar", true);
		ai.ToggleSteeringBehaviour("Arrive", true);
		ai.changeState = false;
		ai._timeToWait = 3f;
		NewTarget(ai);
	}

	private void NewTarget(ChickenAI ai)
	{
		ai.StopPeck();
		ai.StopTargeting();
		ai.ResumeMovement();
		ai.BeginAction(null);
		GameObject pumpkin = PumpkinAttackEvent.instance.GetClosestPumpkin(ai.myTransform.position);
		if (pumpkin != null)
		{
			// The pumpkin's node is blocked, so the grid moves the target next to it.
			ai.Movement.MoveWanderTargetToLocation(pumpkin.transform.position, true);
		}
		else
		{
			ai.Movement.MoveWanderTargetToRandomLocation();
		}
		ai.RequestPath();
	}

	public void TickState(ChickenAI ai)
	{
		if (ai.AtWantedLocation())
		{
			if (ai.ReachActionTarget())
			{
				ai.StopMovement();
				GameObject pumpkin = PumpkinAttackEvent.instance.GetClosestPumpkin(ai.myTransform.position);
				if (pumpkin != null)
				{
					ai.TargetObject(pumpkin);
				}
			}
			ai.Peck();
			if (ai.WaitedLongEnough())
			{
				NewTarget(ai);
			}
		}
		else if (!ai.Movement.HasPath())
		{
			ai.RequestPath();
		}
	}

	public void EndState(ChickenAI ai)
	{
		ai.StopPeck();
		ai.StopTargeting();
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
