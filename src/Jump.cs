/*
 * Pushes the AI along its own up axis with strength jumpForce times maxForce, and does not
 * subtract the current velocity.
 */
using UnityEngine;

public class Jump : SteeringBehaviourBase
{
    public override void Initalize (Rigidbody rigi, AIMovementBase _myAI)
	{
        Name = "Jump";

		base.Initalize (rigi, _myAI);
	}

	protected override Vector3 GenerateMovementForce ()
	{
		return (myAI.myTransform.up) * myAI.Stats.jumpForce * myAI.Stats.maxForce;
	}
}
