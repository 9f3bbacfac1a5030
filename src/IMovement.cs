using UnityEngine;

/// <summary>
/// A steering behaviour that an AgentVehicle weighs into its force, found by name.
/// </summary>
public interface IMovement<T>
{
	string Name { get; }
	bool IsActive { get; set; }
	float Weight { get; set; }

	void Initialize(Rigidbody rigi, T manager);
	Vector3 GenerateMovementVector();
}
