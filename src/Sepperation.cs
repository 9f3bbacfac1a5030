/*
 * Pushes the AI away from group members closer than minDstFromAI. The push offsets are averaged,
 * flattened to the ground plane, and the current velocity is subtracted.
 */
using System.Collections.Generic;
using UnityEngine;

public class Sepperation : SteeringBehaviourBase
{
	public float minDstFromAI = 2f;
	int count = 0;

    public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
	{
        nameID = "Sepperation";

        base.Initalize(rigi, _myAI);
	}

	protected override Vector3 GenerateMovementForce()
	{

		// With no group, the rigidbody's current velocity is returned as it is.
		if (myAI.Group == null)
			return myAI.myRigidbody.velocity;

		desiredVelocity = Vector3.zero;

		count = 0;

		List<AIMovementBase> chickens = myAI.Group.MyGroup;

		if (chickens.Count <= 0)
			return Vector3.zero;

		for (int i = 0; i < chickens.Count; i++)
		{
			if (chickens[i].myTransform == null || myAI.myTransform == null)
				continue;
			Vector3 dst = (chickens[i].myTransform.position - myAI.myTransform.position);

			if (dst.magnitude > minDstFromAI)
				continue;

			// The push for each neighbour is its offset reversed. Example: a neighbour 1 unit east
			// adds (-1,0,0), so the push grows with distance up to the 2-unit limit.
			desiredVelocity += -dst;

			count += 1;
		}
		desiredVelocity /= count;
		desiredVelocity.y = 0;

		return desiredVelocity - myAI.velocity;
	}
}
