using UnityEngine;

namespace AStar
{
	/// <summary>
	/// A found path: its look points and, for each, the turn boundary that counts as reaching it.
	/// Boundaries sit turnDst before each point, the last one on the end point itself.
	/// </summary>
	public class Path
	{
		public readonly Vector3[] lookPoints;
		public readonly Line[] turnBoundaries;
		public readonly int finishIndex;

		public Path (Vector3[] waypoints, Vector3 startPos, float turnDst, float stoppingDst)
		{
			lookPoints = waypoints;
			turnBoundaries = new Line[lookPoints.Length];
			finishIndex = turnBoundaries.Length - 1;

			Vector2 previousPoint = new Vector2 (startPos.x, startPos.z);
			for (int i = 0; i < lookPoints.Length; i++) {
				Vector2 currentPoint = new Vector2 (lookPoints [i].x, lookPoints [i].z);
				Vector2 dirToCurrentPoint = (currentPoint - previousPoint).normalized;
				Vector2 turnBoundaryPoint = (i == finishIndex) ? currentPoint : currentPoint - dirToCurrentPoint * turnDst;
				turnBoundaries [i] = new Line (turnBoundaryPoint, previousPoint - dirToCurrentPoint * turnDst);
				previousPoint = turnBoundaryPoint;
			}
		}

		public void DrawWithGizmos ()
		{
			Gizmos.color = Color.black;
			for (int i = 0; i < lookPoints.Length; i++) {
				Gizmos.DrawCube (lookPoints [i] + Vector3.up, Vector3.one * 0.25f);
				if (i > 0)
					Gizmos.DrawLine (lookPoints [i - 1] + Vector3.up, lookPoints [i] + Vector3.up);
			}
		}
	}
}
