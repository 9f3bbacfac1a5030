using UnityEngine;

/// <summary>
/// A racer past its end point. A team's last leg walks up to the podium, whose places go in
/// finishing order; every finisher then faces the camera and dances.
/// </summary>
public class RaceFinishedState : IState
{
	public static RaceFinishedState instance = new RaceFinishedState();
	public string NameID { get; } = "RaceFinished";

	public RaceFinishedState() { }

	public void StartState(ChickenAI ai)
	{
		ai.changeState = false;
		ai.BeginAction(null);

		RaceTeam team = RacingTrack.instance.GetTeam(ai);
		PodiumInteractionHelper podium = RacingTrack.instance.podium;
		if (podium == null || team == null || team.insChicken.IndexOf(ai) != team.insChicken.Count - 1 || !AIInteractionManager.RegisterAIToHelper(podium, ai))
			return;

		ai.CurrentInteractionHelper = podium;
		ai.CurrentInteractionPoint = AIInteractionManager.GetPoint(podium, ai);
		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.ToggleSteeringBehaviour("Arrive", true);
		// Full pace until close: there is no path on the track.
		ai.Movement.Stats.slowDownDistance = -1f;
		ai.ResumeMovement();
	}

	public void TickState(ChickenAI ai)
	{
		if (ai.Movement.dstToPathTarget < 3f)
		{
			ai.Movement.Stats.slowDownDistance = 3.5f;
		}
		if (ai.AtWantedLocation() && ai.ReachActionTarget())
		{
			ai.StopMovement();
			ai.TargetObject(Camera.main.gameObject);
			ai.MyAnim.SetAnimatorFloat("DanceNum", Random.Range(0, 2));
			ai.EnableAnimation("Dance");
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
