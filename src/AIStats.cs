/*
 * Tuning values per AI; AIMovementBase and AgentVehicle read its speed, acceleration, force,
 * rotation and arrival-distance limits.
 */
using UnityEngine;
using Sirenix.OdinInspector;

public class AIStats : MonoBehaviour {

	public AnimationCurve movementCurve;

    public float maxForce = 2;

	public float currentSpeed = 5;
	public float wanderRadius = 4.5f;
	public float rotationSpeed = 2;
	public float timeToReachTargetSpeed = 0.5f;
	public float maxAcceleration = 2;
    public float slowDownDistance = 3;
	public float jumpForce = 3; 
	public float maxDstToBeAtLocation = 0.15f;
}
