/*
 * Editor buttons that wrap each direct child in a new empty object. The wrapper sits at the
 * child's local position with no rotation and is named after the child with "Parent" added.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class MassParenter : MonoBehaviour
{
	private Transform[] children;

	[Button]
	public void GrabChildren()
	{
		children = GetComponentsInChildren<Transform>();
	}

	[Button]
	public void MassParent()
	{
		if (children == null)
		{
			GrabChildren();
		}
		// The loop starts at 1 because GetComponentsInChildren returns this object's own transform
		// first. The list is cached, so a second run skips children that are already wrapped.
		for (int i = 1; i < children.Length; i++)
		{
			if (children[i].parent == transform)
			{
				GameObject wrapper = new GameObject();
				wrapper.transform.parent = transform;
				wrapper.transform.localPosition = children[i].localPosition;
				wrapper.transform.localRotation = Quaternion.identity;
				wrapper.name = children[i].name + "Parent";
				children[i].parent = wrapper.transform;
			}
		}
	}
}
