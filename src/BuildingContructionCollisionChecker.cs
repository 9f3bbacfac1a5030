/*
 * Sizes the base class's trigger collider to the given BoxCollider's size and center, then enables
 * the trigger.
 */
using UnityEngine;

public class BuildingContructionCollisionChecker : ConstructionCollisionBase<BoxCollider>
{
    public override void SetUpCollisionChecker(BoxCollider collider)
    {
        base.SetUpCollisionChecker(collider);

        triggerCollider.size = collider.size;
        triggerCollider.center = collider.center;
        triggerCollider.enabled = true;

    }
}
