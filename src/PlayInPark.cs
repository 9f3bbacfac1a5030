using UnityEngine;

/// <summary>
/// Walks from point to point of a park, pecking a while at each, and leaves after a stop on a
/// 30% roll. PlayInPond reuses it.
/// </summary>
public class PlayInPark : IState
{
	public static PlayInPark instance = new PlayInPark();
	protected string nameId = "PlayInPark";
	protected AIInteractionEnum typeNeeded = AIInteractionEnum.Park;
	public string NameID { get { return nameId; } }

	public PlayInPark() { }

	public void StartState(ChickenAI ai)
	{
		if (!ai.BeginAction(ai.GetBuilding(typeNeeded)))
		{
			ai.ChangeState(Wander.instance);
			return;
		}
		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.RequestPath();
		ai.ResumeMovement();
		ai.changeState = true;
		ai._timeToWait = 4f;
	}

	public void TickState(ChickenAI ai)
	{
		if (ai.AtWantedLocation())
		{
			if (ai.ReachActionTarget())
			{
				ai.StopMovement();
				AtPoint(ai);
			}
			if (ai.WaitedLongEnough())
			{
				if (ai.DiceRoll(30f))
				{
					ai.ChangeState(Wander.instance);
					return;
				}
				// On to another free point of the same building.
				ai.StopPeck();
				ai.ResumeMovement();
				ai.ContinueAction();
			}
		}
		else if (!ai.Movement.HasPath())
		{
			ai.RequestPath();
		}
	}

	protected virtual void AtPoint(ChickenAI ai)
	{
		ai.Peck();
	}

	public void EndState(ChickenAI ai)
	{
		ai.StopPeck();
		ai.DeRegisterAIToHelper();
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
