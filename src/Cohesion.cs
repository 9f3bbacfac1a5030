/*
 * Seeks the group's center while the AI is within maxDstFromCenter of it. An AI farther out than
 * that gets no cohesion force at all.
 */
using UnityEngine;

public class Cohesion : SteeringBehaviourBase
{
    public float maxDstFromCenter = 8f;

	public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
    {
        nameID = "Cohesion";

        base.Initalize(rigi, _myAI);
    }

    protected override Vector3 GenerateMovementForce()
    {
		desiredVelocity = Vector3.zero;
        if ((myAI.Group.Center - myAI.myTransform.position).magnitude > maxDstFromCenter)
            return desiredVelocity;
		desiredVelocity = myAI.myVehicle.GenerateSeekVector(myAI.Group.Center);
        return desiredVelocity;
    }
}
