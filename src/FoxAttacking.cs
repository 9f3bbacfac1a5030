/*
 * Steers the fox straight at its path target at currentSpeed, correcting from its current
 * velocity, with no slowing on arrival.
 */
using UnityEngine;

public class FoxAttacking : SteeringBehaviourBase
{
    protected override Vector3 GenerateMovementForce()
    {
		return (myAI.PathTarget().position - myAI.myTransform.position).normalized * myAI.Stats.currentSpeed - myAI.velocity;
	}

    public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
    {
        nameID = "FoxAttack";
        base.Initalize(rigi, _myAI);
    }
}
