/*
 * Returns no force while the AI is inside the current farm bounds. Outside them, it seeks
 * farmCenter, which defaults to (0,0,10).
 */
using UnityEngine;

public class StayOnFarm : SteeringBehaviourBase
{
    public Vector3 farmCenter = new Vector3(0f, 0f, 10f);
    public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
    {
        nameID = "StayOnFarm";

        base.Initalize(rigi, _myAI);
    }

    protected override Vector3 GenerateMovementForce()
    {
        if (FarmBoundsHandler.instance.CurrentFarmBounds.Contains(myAI.myTransform.position))
            return Vector3.zero;

        return myAI.myVehicle.GenerateSeekVector(farmCenter);
    }
}
