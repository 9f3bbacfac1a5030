using Priority_Queue;
using UnityEngine;

/// <summary>
/// A cell of the walkable Grid. gCost, hCost and parent belong to the A* search running on it.
/// </summary>
public class Node : FastPriorityQueueNode
{
	public bool walkable;
	public float PosX;
	public float PosZ;
	public int gridX;
	public int gridY;

	public int gCost;
	public int hCost;
	public Node parent;

	// Gizmo colours: c is the node's own, toChange (when set) marks it as visited by a search.
	public Color c = Color.white;
	public Color toChange = Color.clear;

	public int fCost { get { return gCost + hCost; } }

	public Node (bool walkable, Vector3 worldPoint, int gridX, int gridY)
	{
		this.walkable = walkable;
		PosX = worldPoint.x;
		PosZ = worldPoint.z;
		this.gridX = gridX;
		this.gridY = gridY;
	}

	public Color GetColour ()
	{
		return toChange.a > 0 ? toChange : c;
	}
}
