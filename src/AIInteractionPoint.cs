using UnityEngine;

/// <summary>
/// A spot on a building that one chicken at a time walks to. thisInteractionPoint is the stored
/// world position of the spot; until Start reads it, it is zero, which chickens take as unusable.
/// </summary>
public class AIInteractionPoint : MonoBehaviour
{
	public Vector3 thisInteractionPoint;
	public bool beingUsed;
	// Set when a chicken gets off the point, so the helper carries the point back to its spot.
	public bool movingBack;
	public SphereCollider triggerCollider;

	public Transform myTransform { get; private set; }
	// The point's own local position; a perching chicken lifts the point away from it for a while.
	public Vector3 restPosition { get; private set; }

	private void Awake()
	{
		myTransform = transform;
		restPosition = transform.localPosition;
	}

	private void Start()
	{
		OnUpdatePosition();
	}

	public void OnUpdatePosition()
	{
		thisInteractionPoint = transform.parent == null ? transform.position : transform.parent.TransformPoint(restPosition);
	}
}
