/*
 * Drives a chicken through a race. StartState switches off flocking, leaves only Arrive on, and
 * sets slowDownDistance to -1 so Arrive seeks at full speed. TickState first waits for a start
 * point. After that it restores slowing near the target, and at the target either readies the
 * chicken or finishes it. Once the race has started it applies race stats and drains stamina for
 * player chooks. Chickens that are not visible player chooks get automatic obstacle handling from
 * a forward sphere cast: they tap destructible obstacles and jump the others, and race 0 has
 * tutorial slowdowns.
 */
using UnityEngine;

public class RaceState : IState
{
	public static RaceState instance = new RaceState();
	public string NameID { get; private set; } = "Race";

	public RaceState() { }

	public void EndState(ChickenAI ai)
	{
		
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
		
	}

	public void StartState(ChickenAI ai)
	{
		ai.ToggleSteeringBehaviour("Cohesion", false);
		ai.ToggleSteeringBehaviour("Arrive", true);
		ai.ToggleSteeringBehaviour("MatchVelocity", false);
		ai.ToggleSteeringBehaviour("Allignment", false);
		ai.ToggleSteeringBehaviour("StayOnFarm", false);
		ai.ToggleSteeringBehaviour("Sepperation", false);
		ai.Movement.Stats.slowDownDistance = -1f;

		ai.approachingRaceStart = true;

		ai.BeginAction(null);
	}

	public void TickState(ChickenAI ai)
	{
		// Until ChickenRun can supply a start point, the tick does nothing else. When a point is
		// found, the path target moves there once.
		if(ai.approachingRaceStart)
		{
			Transform startPoint = ChickenRun.instance.GetStartPoint(ai);
			if(startPoint)
			{
				ai.Movement.PathTarget().position = startPoint.position;
				ai.approachingRaceStart = false;
			}
			return;
		}
		// Within 2 units of the target, Arrive's slowing comes back with a 3.5-unit radius.
		if(ai.Movement.dstToPathTarget < 2f)
		{
			ai.Movement.Stats.slowDownDistance = 3.5f;
		}
		if(ai.AtWantedLocation() && !ChickenRun.instance.HasChookFinished(ai))
		{
			// When ReachActionTarget reports true, the chicken is held at the start. Its target is
			// placed one unit beyond the end point, along the line from the chicken, so that it
			// runs through the finish. The arrival tolerance tightens to 0.5.
			if(ai.ReachActionTarget())
			{
				Transform endPoint = ChickenRun.instance.GetEndPoint(ai);
				ai.StopMovement();
				if(endPoint)
				{
					Vector3 aiToEnd = endPoint.position - ai.myTransform.position;
					ai.Movement.PathTarget().position = endPoint.position + aiToEnd.normalized;
				}
				
				ChickenRun.instance.ChookReady();
				ai.Movement.Stats.maxDstToBeAtLocation = 0.5f;
			}
			else
			{
				// Otherwise, arriving counts as crossing the finish. The chicken is recorded as
				// finished with a false flag and moves to RaceFinishedState.
				ai.ToggleSteeringBehaviour("Arrive", false);
				ai.StopMovement();
				ChickenRun.instance.ChooKFinished(ai, false);
				ai.canChangeState = true;
				ai.ChangeState(RaceFinishedState.instance);
			}
		}

		if (!ChickenRun.instance.raceStarted)
			return;

		if(!RaceController.instance.slowDownActive)
		{
			// Stats set 0 is used while flying and set 1 on the ground. Neither is applied while
			// the race controller's slowdown is active.
			if(ai.isFlying) ai.ApplyRaceStats(0);
			else ai.ApplyRaceStats(1);
		}
		
			

		if (ChickenRun.instance.playerChooks.Contains(ai) && !ChickenRun.instance.HasChookFinished(ai))
		{
			ai.CheckStamina();
			// A player chook that runs out of stamina is marked finished with a true flag, and the
			// rest of the tick is skipped.
			if(ai.stamina <= 0)
			{
				ChickenRun.instance.ChooKFinished(ai, true);
				return;
			}
		}

		if (ChickenRun.instance.playerChooks.Contains(ai) && ai.myRenderer.isVisible) return;

		// The cast starts 0.25 units above the chicken's position and checks 5 units ahead with a
		// 0.1 radius.
		Ray ray = new Ray(ai.myTransform.position + ai.myTransform.up * 0.25f, ai.myTransform.forward);
		RaycastHit rh;

		if (Physics.SphereCast(ray, 0.1f, out rh, 5f))
		{
			if (rh.transform.tag == "Chicken") 
				return;

			// Find out how far forward the ray is for it to hit transform
			float forward = rh.distance;

			RaceObject obstacle = RaceController.instance.GetObj(rh.transform.gameObject);

			if (obstacle == null)
				return;

			if(obstacle.destructible)
			{
				// The tutorial slowdown applies only in race 0 before tutorial step 0 is done. It
				// halves speed and animation within 2 units of the obstacle.
				if (ChickenRun.instance.currentRace.raceId == 0 && !ChickenRun.instance.tutDone[0] && forward < 2f)
				{	
					ai.Movement.Stats.currentSpeed = .5f;
					ai.MyAnim.myAnimator.speed = .5f;
					RaceController.instance.DisplayText(false);
				}
				if (forward < 1.75f)
				{
					ai.TapDestructible(obstacle);
				}
				// Once the obstacle has no taps left, the tutorial canvas is hidden and normal
				// ground stats and animation speed return.
				if (obstacle.numberOfTapsToDestroy <= 0)
				{
					RaceController.instance.DisableCanvas(false);
					ai.ApplyRaceStats(1);
					ai.MyAnim.myAnimator.speed = 1f;
				}
				return;
			}

			if(ChickenRun.instance.currentRace.raceId == 0 && (!ChickenRun.instance.tutDone[1] || !ChickenRun.instance.tutDone[2]))
			{
				if(!ai.isFlying && forward < 1.25f)
				{
					ai.Movement.Stats.currentSpeed = .5f;
					ai.MyAnim.myAnimator.speed = .5f;
					RaceController.instance.DisplayText(true);
				}
			}
			// Grounded chickens jump within 0.75 units of a non-destructible obstacle, switching
			// to stats set 0 first.
			if (forward < 0.75f)
			{
				if(!ai.isFlying)
				{
					RaceController.instance.DisableCanvas(true);
					ai.ApplyRaceStats(0);
					ai.Jump();
					ai.MyAnim.myAnimator.speed = 1f;
				}
				
			}
		}
	}
}
