using UnityEngine;

/// <summary>
/// Walks to a point of a building of typeNeeded, hops on it and is carried up to the point's
/// parent by the helper, sits there for a while, then rides the point back down and wanders off.
/// TakeBath builds on it.
/// </summary>
public class Perch : IState
{
	public static Perch instance = new Perch();
	protected string nameId = "Perch";
	protected AIInteractionEnum typeNeeded = AIInteractionEnum.Perch;
	public string NameID { get { return nameId; } }

	public Perch() { }

	public virtual void StartState(ChickenAI ai)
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
		ai._timeToWait = Random.Range(8f, 15f);
	}

	public virtual void TickState(ChickenAI ai)
	{
		AIInteractionPoint point = ai.CurrentInteractionPoint;
		if (point == null)
		{
			ai.ChangeState(Wander.instance);
			return;
		}

		if (ai.isPerching)
		{
			if (ai.WaitedLongEnough())
			{
				ai.EndPerch();
			}
			return;
		}

		// Off the perch but still on the point: done once the point is back on its spot.
		if (ai.myTransform.parent == point.transform)
		{
			if (Vector3.Distance(point.transform.position, point.thisInteractionPoint) < 0.1f)
			{
				ai.ChangeState(Wander.instance);
			}
			return;
		}

		if (ai.AtWantedLocation())
		{
			ai.BeginPerch();
			ai.ReachActionTarget();
		}
		else if (!ai.Movement.HasPath())
		{
			ai.RequestPath();
		}
	}

	public virtual void EndState(ChickenAI ai)
	{
		ai.EndPerch();
		ai.myTransform.parent = AIManager.AIManagerTransform();
		ai.ResumeMovement();
		ai.DisableAnimation("IsFlapping");
		ai.DeRegisterAIToHelper();
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
