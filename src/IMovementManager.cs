using UnityEngine;

/// <summary>
/// What an AgentVehicle needs from the movement it steers.
/// </summary>
public interface IMovementManager
{
	Rigidbody myRigidbody { get; }
	AIStats Stats { get; }
	Vector3 velocity { get; }
}
