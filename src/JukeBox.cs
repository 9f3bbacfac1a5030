using UnityEngine;

/// <summary>
/// Walks to a point of a jukebox and dances there, facing it, with an emote now and then.
/// </summary>
public class JukeBox : IState
{
	public static JukeBox instance = new JukeBox();
	public string NameID { get; } = "JukeBox";

	public JukeBox() { }

	public void StartState(ChickenAI ai)
	{
		if (!ai.BeginAction(ai.GetBuilding(AIInteractionEnum.JukeBox)))
		{
			ai.ChangeState(Wander.instance);
			return;
		}
		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.RequestPath();
		ai.ResumeMovement();
		ai.changeState = true;
		ai._timeToWait = Random.Range(8f, 12f);
	}

	public void TickState(ChickenAI ai)
	{
		if (ai.AtWantedLocation())
		{
			if (ai.ReachActionTarget())
			{
				ai.StopMovement();
				ai.TargetObject();
				// Range(0, 2) gives 0 or 1, one of the two dances.
				ai.MyAnim.SetAnimatorFloat("DanceNum", Random.Range(0, 2));
				ai.EnableAnimation("Dance");
			}
			if (ai.CheckDanceEmote())
			{
				ai.PlayDanceEmote();
			}
		}
		else if (!ai.Movement.HasPath())
		{
			ai.RequestPath();
		}

		if (ai.WaitedLongEnough())
		{
			ai.ChangeState(Wander.instance);
		}
	}

	public void EndState(ChickenAI ai)
	{
		ai.DisableAnimation("Dance");
		ai.StopTargeting();
		ai.DeRegisterAIToHelper();
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
