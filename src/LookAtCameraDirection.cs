/*
 * Each frame, sets this object's forward to the camera's forward, or to its opposite when
 * ReverseDirection is set. It adopts the main camera if none is assigned.
 */
using UnityEngine;

public class LookAtCameraDirection : MonoBehaviour
{
	public Transform vCamera;

	public bool ReverseDirection = true;

	private void Start()
	{
	}

	private void Update()
	{
		if (!(Camera.main == null))
		{
			if (vCamera == null)
			{
				vCamera = Camera.main.transform;
			}
			if (ReverseDirection)
			{
				transform.forward = -vCamera.forward;
			}
			else
			{
				transform.forward = vCamera.forward;
			}
		}
	}
}
