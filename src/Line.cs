using UnityEngine;

/// <summary>
/// A turn boundary of an AStar.Path on the ground plane (x, z): the line through a point, square
/// to the way the path comes from.
/// </summary>
public struct Line
{
	Vector2 pointOnLine;
	// Points back towards the side the path approaches from.
	Vector2 approachDir;

	public Line (Vector2 pointOnLine, Vector2 pointPerpendicularToLine)
	{
		this.pointOnLine = pointOnLine;
		approachDir = (pointPerpendicularToLine - pointOnLine).normalized;
	}

	public bool hasCrossed (Vector2 p)
	{
		return Vector2.Dot (p - pointOnLine, approachDir) < 0;
	}

	public float DstFromPoint (Vector2 p)
	{
		return Mathf.Abs (Vector2.Dot (p - pointOnLine, approachDir));
	}
}
