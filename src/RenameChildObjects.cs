/*
 * Renames this object and its descendants by replacing every occurrence of ToReplace with
 * ReplaceWith, run from an inspector button.
 */
using Sirenix.OdinInspector;
using UnityEngine;

public class RenameChildObjects : MonoBehaviour {
	public string ToReplace;
	public string ReplaceWith;

	[Button]
	public void RenameChildren() {
		// Includes this object's own transform and leaves out inactive children.
		Transform[] transforms = GetComponentsInChildren<Transform>();

		foreach (Transform child in transforms) {
			string name = child.name;

			// An empty ToReplace would make string.Replace throw, so it renames nothing.
			if (!string.IsNullOrEmpty(ToReplace) && name.Contains(ToReplace)) {
				Debug.Log(name + " contains " + ToReplace);
				name = name.Replace(ToReplace, ReplaceWith);
				Debug.Log("now it is " + name);

				child.name = name;
			}
		}
	}
}
