/*
 * Nudges the AI's speed toward that of neighbours within 3.5 units while keeping its own heading.
 */
using System.Collections.Generic;
using UnityEngine;

public class MatchVelocity : SteeringBehaviourBase
{
	float maxDst = 3.5f;

	public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
	{
		nameID = "MatchVelocity";

		base.Initalize(rigi, _myAI);
	}

	protected override Vector3 GenerateMovementForce()
	{
		desiredVelocity = Vector3.zero;
		List<AIMovementBase> inVicinity = myAI.Group.inVicinity;

		if (inVicinity.Count < 0)
			return desiredVelocity;

		int count = 0;
		for (int i = 0; i < inVicinity.Count; i++)
		{
			if (inVicinity[i].myTransform == null || myAI.myTransform == null)
				continue;
			float dst = Vector3.Distance(inVicinity[i].myTransform.position, myAI.myTransform.position);
			if (dst > maxDst)
				continue;
			count++;
			float otherVelocity = inVicinity[i].myRigidbody.velocity.magnitude;
			// Example: own velocity (2,0,0) and a neighbour speed of 1 give (1,0,0) minus (2,0,0),
			// which is (-1,0,0), a braking force. A stationary AI normalizes to zero and gets only
			// minus its own velocity.
			desiredVelocity += myAI.velocity.normalized * otherVelocity - myAI.velocity;
		}

		// The corrections are averaged over in-range neighbours, so several neighbours do not add
		// up to a larger force.
		if (count > 0)
			desiredVelocity /= count;

		return desiredVelocity;
	}
}
