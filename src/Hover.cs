using UnityEngine;

/// <summary>
/// Makes a legendary chicken float: while shouldHover is on, its model bobs above the ground;
/// when it goes off, the model settles back down.
/// </summary>
public class Hover : MonoBehaviour
{
	public bool shouldHover;
	public float height = 0.5f;
	public float bobHeight = 0.1f;
	public float bobSpeed = 2f;
	public float settleSpeed = 5f;

	private Transform model;
	private float restY;

	private void Start()
	{
		model = GetComponentInChildren<Renderer>().transform;
		restY = model.localPosition.y;
	}

	private void LateUpdate()
	{
		float y = restY + (shouldHover ? height + Mathf.Sin(Time.time * bobSpeed) * bobHeight : 0f);
		Vector3 local = model.localPosition;
		local.y = Mathf.Lerp(local.y, y, settleSpeed * Time.deltaTime);
		model.localPosition = local;
	}
}
