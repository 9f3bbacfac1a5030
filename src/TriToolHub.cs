using UnityEngine;

namespace TriTools
{
	public static class TriToolHub
	{
		public enum AxisPlane { XZ }

		/// <summary>
		/// Lays a screen delta (x right, y up) on the ground plane as seen from the reference, so
		/// y moves along the way it faces and x to its right, whatever its tilt.
		/// </summary>
		public static void CreateVector3 (float x, float y, float scale, AxisPlane plane, GameObject reference, out Vector3 result)
		{
			result = Quaternion.Euler (0, reference.transform.eulerAngles.y, 0) * new Vector3 (x, 0, y) * scale;
		}
	}
}
