/*
 * Steers away from the pests listed by the PestEvent singleton. A flee vector is built for each
 * pest within 5 units, and the vectors are averaged into one force. When there are no pests, or
 * none in range, the force is zero.
 */
using UnityEngine;

public class AvoidFox : SteeringBehaviourBase
{
	float minDst = 10f;

	public override void Initalize (Rigidbody rigi, AIMovementBase _myAI)
	{
        Name = "AvoidFox";

		base.Initalize (rigi, _myAI);
	}

    protected override Vector3 GenerateMovementForce()
    {
        desiredVelocity = Vector3.zero;

        // Returning early skips the loop and the averaging step when the scene has no pests.
        if (PestEvent.instance.pestsInScene.Count <= 0)
            return desiredVelocity;

        float distance = 0f;
		int numOfPestsInRange = 0;

		for (int i = 0; i < PestEvent.instance.pestsInScene.Count; i++)
        {
			distance = Vector3.Distance(myAI.myTransform.position, PestEvent.instance.pestsInScene[i].transform.position);

			// The range used here is a literal 5 units, and minDst does not take part.
			if (distance > 5f)
				continue;

			desiredVelocity += myAI.myVehicle.GenerateFleeVector(PestEvent.instance.pestsInScene[i].transform);
			numOfPestsInRange++;
        }
		// The flee vectors are averaged so several pests do not add up to a bigger force.
		if(numOfPestsInRange > 0)
			desiredVelocity /= (float)numOfPestsInRange;

        return desiredVelocity;
    }
}
