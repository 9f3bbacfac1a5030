using UnityEngine;

/// <summary>
/// Books a point of the farm gate, walks straight to it and leaves the farm there. A full gate is
/// asked again every tick. GroupLeaveFarm builds on it.
/// </summary>
public class LeaveFarm : IState
{
	public static LeaveFarm instance = new LeaveFarm();
	protected string nameId = "LeaveFarm";
	public string NameID { get { return nameId; } }

	public LeaveFarm() { }

	public virtual void StartState(ChickenAI ai)
	{
		ai.DeRegisterAIToHelper();
		ai.StopTargeting();
		ai.ToggleSteeringBehaviour("AStar", true);
		ai.ToggleSteeringBehaviour("Arrive", true);
		ai.ResumeMovement();
		ai.changeState = false;
		ai.Movement.Stats.maxDstToBeAtLocation = 0.5f;
		GoToGate(ai);
	}

	private void GoToGate(ChickenAI ai)
	{
		if (!ai.StartLeavingFarm())
			return;
		ai.CurrentInteractionHelper = GameController.instance.GateHelper;
		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		// The gate may lie outside the bounds that paths are asked for, so the chicken heads
		// straight for it until it is close, as ChickenOutOfBounds does.
		ai.Movement.Stats.slowDownDistance = -1f;
		ai.Movement.aStar.RemovePath();
		ai.RequestPath();
	}

	public virtual void TickState(ChickenAI ai)
	{
		if (ai.CurrentInteractionPoint == null)
		{
			GoToGate(ai);
			return;
		}
		if (ai.Movement.dstToPathTarget < 3f)
		{
			ai.Movement.Stats.slowDownDistance = 3.5f;
		}
		if (ai.AtWantedLocation())
		{
			ai.LeftFarm();
		}
		// A path request too soon after the last one is dropped, so it is asked again while the
		// chicken has no path (her old one went when she booked the gate).
		else if (!ai.Movement.HasPath())
		{
			ai.RequestPath();
		}
	}

	public virtual void EndState(ChickenAI ai)
	{
		ai.DeRegisterAIToHelper();
		ai.Movement.Stats.slowDownDistance = 3.5f;
		ai.Movement.Stats.maxDstToBeAtLocation = .15f;
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
