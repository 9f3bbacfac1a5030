/*
 * Averages the motion of nearby flockmates into a steering correction toward a common heading.
 * When the group manager can return this AI's group, it sums the rigidbody velocities of members
 * within maxDst. Otherwise it sums the forward vectors of members in MyGroup. The average is
 * normalized, scaled to maxForce, flattened, and has the AI's current velocity taken away.
 */
using System.Collections.Generic;
using UnityEngine;

public class Allignment : SteeringBehaviourBase
{
	public float maxDst = 5f;

	public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
	{
		nameID = "Allignment";

		base.Initalize(rigi, _myAI);
	}

	protected override Vector3 GenerateMovementForce()
	{
		desiredVelocity = Vector3.zero;

		if (myAI.Group == null)
			return desiredVelocity;

		List<GroupManager> groupMembers = null;
		int counter = 0;
		if(myAI.Group.ThisAIsGroup() != null)
		{
			groupMembers = myAI.Group.ThisAIsGroup().info.inGroup;
			for (int i = 0; i < myAI.Group.ThisAIsGroup().info.inGroup.Count; i++)
			{
				// Members farther than maxDst are skipped, so a distant member neither adds
				// velocity nor raises counter.
				float dst = (groupMembers[i].Transform.position - myAI.myTransform.position).magnitude;
				if (dst > maxDst)
				{
					continue;
				}
				counter += 1;
				desiredVelocity += groupMembers[i].Movement.myRigidbody.velocity;
			}
		}
		else
		{
			List<AIMovementBase> members = myAI.Group.MyGroup;
			for (int i = 0; i < members.Count; i++)
			{
				if (members[i].myTransform == null || myAI.myTransform == null)
					continue;
				float dst = (members[i].myTransform.position- myAI.myTransform.position).magnitude;
				if (dst > maxDst)
				{
					continue;
				}
				counter += 1;
				desiredVelocity += members[i].myTransform.forward;
			}
		}

		// If no member is in range there is nothing to average, and dividing by zero is avoided.
		if (counter == 0)
			return Vector3.zero;
		desiredVelocity /= counter;

		// Example: velocities (2,0,0) and (0,0,2) average to (1,0,1), which normalizes to about
		// (0.707,0,0.707) before scaling. Zeroing y after scaling can leave the result shorter
		// than maxForce.
		desiredVelocity = desiredVelocity.normalized * myAI.Stats.maxForce;
		desiredVelocity.y = 0;

		return desiredVelocity - myAI.velocity;
	}
}
