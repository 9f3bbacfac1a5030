/*
 * A* movement for pests that takes a child GroupManager and repaths every frame before the base
 * update.
 */
using UnityEngine;

public class PestMovement : AIMovementBase
{
    public PestMovement(IAI myAI) : base(myAI)
    {
		Group = myAI.myTransform.GetComponentInChildren<GroupManager>();
		usingAStar = true;
    }

	public override void Update()
	{
		GetNewPath();
		base.Update();
	}
}
