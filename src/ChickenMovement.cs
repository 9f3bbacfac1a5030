/*
 * Adds chicken-specific behaviour on top of AIMovementBase. Each update it sends the Animator a
 * speed ratio. Top speed is scaled by the legendary speed bonus, except for racing chickens.
 * Wander targets are random points inside the farm bounds. Arrival is reported only after a short
 * wait following each state change.
 */
using UnityEngine;
using System;

public class ChickenMovement : AIMovementBase {

	ChickenAI myAI;

    public ChickenMovement(IAI _thisAI, GroupManager group) : base(_thisAI) {
		Group = group;
		myAI = thisAI as ChickenAI;
	}

	public ChickenAI BuddyChicken {
		get {
			return myAI.buddyChicken;
		}
	}

    public override void Update()
    {
        base.Update();
        // The ratio is measured against current top speed. At a top speed of 3 or more it uses a
        // fixed 3 and doubles: velocity 3 at top speed 4 gives 3/3×2 = 2 rather than 0.75.
        float moveSpeed = this.myRigidbody.velocity.magnitude / Stats.currentSpeed;
        if (Stats.currentSpeed >= 3f)
        {
            moveSpeed = this.myRigidbody.velocity.magnitude / 3f;
            moveSpeed *= 2f;
        }

        ChickenAnimatorController myAnim = myAI.MyAnim;
        if (myAnim != null)
        {
            myAnim.SetAnimatorFloat("MoveSpeed", moveSpeed);
        }
    }
    // The legendaries' ChookSpeed effect adds its percentage to the farm chickens' speed.
    protected override float MaxSpeed() {
        if (myAI.racingChook || GameController.instance == null)
            return base.MaxSpeed();
        return base.MaxSpeed() * (1 + GameController.instance.LegendaryChookSpeedEffect / 100f);
    }

    public void MoveWanderTargetToRandomLocation() {
		if (myTransform == null)
			return;
		
		Vector3 target = myTransform.position + UnityEngine.Random.insideUnitSphere * Stats.wanderRadius;

		// The point is flattened to ground height. A point outside the current farm bounds is
		// dropped, and the previous wander target stays for this call.
		target.y = 0;
        if (FarmBoundsHandler.instance.CurrentFarmBounds.Contains(target)) {
            MoveWanderTargetToLocation(target, true);
        }	    
	}

	public override void OnAIDisable() {
		usingAStar = false;
		StopMovement();
	}

	public override bool AtWantedLocation() {
		// Arrival is not reported until more than 0.1 s has passed since the last state change,
		// and never while that time is still 0. Racing chickens skip this wait.
		if ((myAI.lastStateChangeTime != 0 && TimeOfDay.TotalTimeInSeconds - myAI.lastStateChangeTime > .1f) || myAI.racingChook) {
			return base.AtWantedLocation ();
		} 
		return false;
	}
}
