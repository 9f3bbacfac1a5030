/*
 * Produces a steering force toward the path target that slows the AI as it comes within
 * slowDownDistance. A slowDownDistance of -1 switches this to a plain seek, and the race state
 * uses that setting.
 */
using UnityEngine;

public class Arrive : SteeringBehaviourBase
{
	public float minSpeed = 0;
	public GameObject arriveObj;
	private float targetRadius = .1f;

	public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
	{
		Name = "Arrive";

		base.Initalize(rigi, _myAI);
	}

	protected override Vector3 GenerateMovementForce()
	{
		Vector3 toItem = myAI.PathTarget().position - myAI.myTransform.position;
		float len = toItem.magnitude;
		float slowRadius = myAI.Stats.slowDownDistance;

		if (myAI.Stats.slowDownDistance == -1f)
			return myAI.myVehicle.GenerateSeekVector(myAI.PathTarget());

		// Inside the 0.1 target radius, the returned force only cancels the current velocity,
		// which brings the AI to a stop.
		if (len < targetRadius)
			return Vector3.zero - myAI.velocity;

		if (len > slowRadius)
			return Vector3.zero;

		// The speed scales linearly with distance. Example: with currentSpeed 2, len 1.75 and
		// slowRadius 3.5, the speed is 1, clamped to between minSpeed and maxForce.
		float targetSpeed = myAI.Stats.currentSpeed * (len / slowRadius);
		targetSpeed = Mathf.Clamp(targetSpeed, minSpeed, myAI.Stats.maxForce);

		desiredVelocity = toItem.normalized * targetSpeed;

		return desiredVelocity - myAI.velocity;
	}
}
