/*
 * Runs a chicken's spawn sequence. StartState stops the chicken, plays the Spawn animation, sets
 * how long to wait, and scales the wander radius with the farm level. TickState faces the camera
 * and frees movement once the animation is 85% done. It then switches to Wander after the wait or
 * when endSpawnState is set. EndState resumes movement and leaves a 5-second wait for the next
 * state.
 */
using UnityEngine;

public class SpawnState : IState
{
	public static SpawnState instance = new SpawnState();
	public string NameID { get; } = "Spawn";

	public SpawnState() { }

	public void EndState(ChickenAI ai)
	{
		ai.ResumeMovement();
		ai.StopTargeting();
		ai._timeToWait = 5f;
		ai.MyAnim.DisableAnimation("Spawn");
	}
	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{

	}
	public void StartState(ChickenAI ai)
	{
		ai.StopMovement();
		if (Grid.instance != null)
		{
			// The wander target is pinned to the chicken's own position only when a Grid instance
			// exists.
			ai.Movement.MoveWanderTargetToLocation(ai.myTransform.position, true);
		}
		
		ai.BeginAction(null);
		ai.ReachActionTarget();
		ai.MyAnim.EnableAnimation("Spawn");
		if (!ai.endSpawnState)
			ai._timeToWait = 12f;
		// Main menu chicks wait 1 second, which overrides the 12-second wait set above.
		if (ai.isMainMenuChick)
			ai._timeToWait = 1f;

        // Example: farm level 0 gives a radius of 4.5, and level 2 gives 13.5.
        ai.Movement.Stats.wanderRadius = 4.5f * (FarmBoundsHandler.instance.CurrentFarmLevel + 1);
    }
	public void TickState(ChickenAI ai)
	{
		if(!ai.isMainMenuChick)
		ai.TargetObject(Camera.main.gameObject);

		AnimatorStateInfo stateInfo = ai.MyAnim.myAnimator.GetCurrentAnimatorStateInfo(0);
		// The state is matched by animator tag hash on layer 0, so only a state tagged Spawn
		// triggers this.
		if (stateInfo.tagHash == Animator.StringToHash("Spawn") && stateInfo.normalizedTime > 0.85f)
		{
			ai.MyAnim.DisableAnimation("Spawn");
			ai.Movement.MoveWanderTargetToRandomLocation();
		}
			

		if (ai.WaitedLongEnough() || ai.endSpawnState)
		{
			ai.ChangeState(Wander.instance);
			
		}
	}
}
