using UnityEngine;

/// <summary>
/// Swims from point to point of a pool and leaves after a stop on a 30% roll. The first chicken
/// in gets the jump board: the board carries it up and it jumps in from the top.
/// </summary>
public class PlayInPool : IState
{
	public static PlayInPool instance = new PlayInPool();
	public string NameID { get; } = "PlayInPool";

	public PlayInPool() { }

	public void StartState(ChickenAI ai)
	{
		if (!ai.BeginAction(ai.GetBuilding(AIInteractionEnum.Pool)))
		{
			ai.ChangeState(Wander.instance);
			return;
		}
		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.RequestPath();
		ai.ResumeMovement();
		ai.changeState = true;
		ai._timeToWait = 3f;
	}

	public void TickState(ChickenAI ai)
	{
		AIInteractionPoint point = ai.CurrentInteractionPoint;
		if (point == null)
		{
			ai.ChangeState(Wander.instance);
			return;
		}

		// On the board: it jumps once carried to the top, or after the wait.
		if (ai.myTransform.parent == point.transform)
		{
			if (ai.AtWantedLocation() || ai.WaitedLongEnough())
			{
				ai.EndPoolJump();
			}
			return;
		}

		if (ai.AtWantedLocation())
		{
			if (ai.ReachActionTarget())
			{
				if (IsBoard(ai, point))
				{
					ai.BeginPoolJump();
					return;
				}
				ai.StopMovement();
				ai.EnableAnimation("Swim");
			}
			if (ai.WaitedLongEnough())
			{
				if (ai.DiceRoll(30f))
				{
					ai.ChangeState(Wander.instance);
					return;
				}
				ai.ResumeMovement();
				ai.ContinueAction();
			}
		}
		else if (!ai.Movement.HasPath())
		{
			ai.RequestPath();
		}
	}

	private bool IsBoard(ChickenAI ai, AIInteractionPoint point)
	{
		PoolInteractionHelper pool = ai.CurrentInteractionHelper as PoolInteractionHelper;
		return pool != null && point == pool.JumpBoard();
	}

	/// <summary>
	/// A chicken leaving while it still has the board gives it back, or no other chicken would get
	/// it.
	/// </summary>
	public void EndState(ChickenAI ai)
	{
		if (IsBoard(ai, ai.CurrentInteractionPoint))
		{
			(ai.CurrentInteractionHelper as PoolInteractionHelper).AIStopUsingBoard();
		}
		ai.myTransform.parent = AIManager.AIManagerTransform();
		ai.Movement.myRigidbody.useGravity = true;
		ai.DisableAnimation("Fly");
		ai.DisableAnimation("IsFlapping");
		ai.ResumeMovement();
		ai.DeRegisterAIToHelper();
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
