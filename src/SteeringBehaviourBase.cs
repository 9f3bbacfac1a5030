/*
 * Base class for steering behaviours. GenerateMovementVector calls the subclass's
 * GenerateMovementForce only when a random roll falls below chanceToCheck, so 0.25 runs it on
 * about a quarter of calls. The rest of the time it returns zero.
 */
using UnityEngine;

public class SteeringBehaviourBase : MovementBase<AIMovementBase>
{
    protected GroupManager groupManager;

	public float chanceToCheck = 1f;

    private void Start()
	{
        // The GroupManager is looked up on this object or its parents once at Start.
        groupManager = GetComponentInParent<GroupManager>();
    }

	public override Vector3 GenerateMovementVector()
	{
		if (Random.Range(0f, 1f) < chanceToCheck)
			return GenerateMovementForce();
		return Vector3.zero;
	}

	protected virtual Vector3 GenerateMovementForce()
	{
		return Vector3.zero;
	}

	public override void Initalize(Rigidbody rigi, AIMovementBase _myAI)
	{
		base.Initalize(rigi, _myAI);
	}
}
