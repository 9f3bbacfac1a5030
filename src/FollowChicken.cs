using UnityEngine;

/// <summary>
/// Picks a buddy and trails one unit behind it for a while, facing it whenever it has caught up.
/// </summary>
public class FollowChicken : IState
{
	public static FollowChicken instance = new FollowChicken();
	public string NameID { get; } = "FollowChicken";

	public FollowChicken() { }

	public void StartState(ChickenAI ai)
	{
		ai.FindBuddy();
		if (!ai.HasBuddy())
		{
			ai.ChangeState(Wander.instance);
			return;
		}
		ai.BeginAction(null);
		ai.ReachActionTarget();
		ai._timeToWait = Random.Range(10f, 20f);
		ai.changeState = true;
		ai.ResumeMovement();
		ai.UpdateFollowPosition(ai.buddyChicken);
		ai.RequestPath();
	}

	public void TickState(ChickenAI ai)
	{
		// The buddy may have gone into its coop, off the farm or for good.
		if (ai.WaitedLongEnough() || !ai.buddyChicken || !ai.buddyChicken.gameObject.activeInHierarchy)
		{
			ai.ChangeState(Wander.instance);
			return;
		}

		ai.UpdateFollowPosition(ai.buddyChicken);
		if (ai.AtWantedLocation())
		{
			ai.StopMovement();
			ai.TargetBuddy();
		}
		else
		{
			ai.StopTargeting();
			ai.ResumeMovement();
			if (!ai.Movement.HasPath())
			{
				ai.RequestPath();
			}
		}
	}

	public void EndState(ChickenAI ai)
	{
		ai.StopTargeting();
		ai.SetBuddy(null);
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
