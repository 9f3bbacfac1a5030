/*
 * Builds a 2D array of nodes covering a rectangle centred on this object, marking a node
 * unwalkable when a sphere of the node radius overlaps the unwalkable layer mask. Awake stores a
 * static instance, then sizes and builds the grid. UpdateGridSize recomputes node radius and
 * counts, then rebuilds. Lookups map grid indices or world positions to nodes.
 * GetClosestWalkableNode searches neighbours through a shared static four-slot buffer, so each
 * UpdateNeighbours call overwrites the previous results.
 */
using Priority_Queue;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class Grid : MonoBehaviour
{
	/// <summary>
	/// Shared by all Grid instances; UpdateNeighbours fills it and GetClosestWalkableNode reads it
	/// straight after.
	/// </summary>
	private static Node[] neighbours;
	public bool displayGridGizmos;
	private Node[][] grid;
	public UnityEngine.LayerMask unwalkableMask;
	public Vector2 gridWorldSize;
	public float nodeRadius;

	private Vector3 gridStartPoint;
	private float nodeDiameter;
	private int gridSizeX,gridSizeY;

	private System.Random rnd;

	public int GridSize;
	public int numNodes;

	public static Grid instance;

	public void Awake ()
	{

		instance = this;
		neighbours = new Node[4];

		gridStartPoint = transform.position;

		rnd = new System.Random (UnityEngine.Random.Range (0, 100));
		// Passing half the world size leaves gridWorldSize unchanged, because UpdateGridSize
		// doubles it; index 1 gives a node radius of 0.2.
		UpdateGridSize (new Vector3 (gridWorldSize.x / 2f, 0, gridWorldSize.y / 2f), 1);

	}

	public void UpdateGrid ()
	{
		CreateGrid ();
	}

	public Node GetNodeFromPoint (int x, int y)
	{
		// Out-of-range indices return null instead of throwing, so neighbour lookups past an edge
		// yield null.
		if (x < 0 || y < 0 || x > grid.Length - 1 || grid [x] == null || y > grid [x].Length - 1) {
			return null;
		}
		return grid [x] [y];
	}

	public int MaxSize{ get { return (gridSizeX * gridSizeY);} }

	public void UpdateGridSize (Vector3 size, int index)
	{
		gridWorldSize.x = size.x * 2;
		gridWorldSize.y = size.z * 2;

		// The radius grows by 0.2 per index step and is capped at 0.5, so index 2 gives 0.4 and
		// index 3 is clamped from 0.6 to 0.5.
		nodeRadius = 0.2f * index;

		if (nodeRadius > 0.5f) {
			nodeRadius = 0.5f;
		}
		nodeDiameter = nodeRadius * 2;
		// For example, a width of 10 with a diameter of 0.4 gives 25 columns.
		gridSizeX = Mathf.RoundToInt (gridWorldSize.x / nodeDiameter);
		gridSizeY = Mathf.RoundToInt (gridWorldSize.y / nodeDiameter);

		GridSize = MaxSize;
		UpdateGrid ();
	}

	private void OnDrawGizmos ()
	{		
		Gizmos.DrawWireCube (transform.position, new Vector3 (gridWorldSize.x, 1, gridWorldSize.y));

		int count = 0;
		if (grid != null && displayGridGizmos) {
			foreach (Node[] column in grid) {
				foreach (Node n in column) {
					if (n == null) {
						continue;
					}
					if (!n.walkable) {
						n.c = Color.red;
					}
					Gizmos.color = n.GetColour ();
					// Shrinking each cube by 0.1 leaves a visible gap between cells.
					Vector3 size = Vector3.one * (nodeDiameter - .1f);
					size.y = 1;
					Gizmos.DrawCube (new Vector3 (n.PosX, 0, n.PosZ), size);
					count += 1;
				}
			}
		}
	}

	public Node GetNeighbourInDir (Node node, NeighbourDirections dir)
	{
		int newX = node.gridX;
		int newY = node.gridY;

		switch (dir) {
		case NeighbourDirections.Left:
			newX -= 1;
			break;
		case NeighbourDirections.Right:
			newX += 1;
			break;
		case NeighbourDirections.Forward:
			newY += 1;
			break;
		case NeighbourDirections.Back:
			newY -= 1;
			break;
		default:
			break;
		}

		return GetNodeFromPoint (newX, newY);
	}

	public void UpdateNeighbours (Node node)
	{
		neighbours [0] = GetNeighbourInDir (node, NeighbourDirections.Back);
		neighbours [1] = GetNeighbourInDir (node, NeighbourDirections.Forward);
		neighbours [2] = GetNeighbourInDir (node, NeighbourDirections.Left);
		neighbours [3] = GetNeighbourInDir (node, NeighbourDirections.Right);
	}

	public Node GetClosestWalkableNode (Node n)
	{
		if (n == null) {
			return null;
		}

		if (n.walkable) {
			return n;
		}

		int rndtries = 0;
		Node closestToTarget = n;
		// The search gives up after 30 random steps and returns the original unwalkable node. A
		// step only moves when the randomly chosen neighbour exists.
		while (closestToTarget != null && !closestToTarget.walkable && rndtries < 30) {
			UpdateNeighbours (closestToTarget);

			for (int i = 0; i < neighbours.Length; i++) {
				if (neighbours [i] == null) {
					continue;
				}
				if (neighbours [i].walkable) {
					return neighbours [i];
				}
			}
			closestToTarget.toChange = Color.black;
			Node newN = neighbours [rnd.Next (0, neighbours.Length)];
			if (newN != null)
				closestToTarget = newN;
			rndtries += 1;
		}
		return n;
	}

	public Node NodeFromWorldPoint (Vector3 worldPosition)
	{
			
		// Turns the offset from the grid centre into a 0..1 fraction, and positions outside the
		// grid clamp to the nearest edge. For example, a width of 10 centred at 0 with x = 2.5
		// gives 0.75, and with 25 columns the index is round(24 * 0.75) = 18.
		float percentX = (worldPosition.x - gridStartPoint.x + gridWorldSize.x / 2) / gridWorldSize.x;
		float percentY = (worldPosition.z - gridStartPoint.z + gridWorldSize.y / 2) / gridWorldSize.y;
		percentX = Mathf.Clamp01 (percentX);
		percentY = Mathf.Clamp01 (percentY);

		int x = Mathf.RoundToInt ((gridSizeX - 1) * percentX);
		int y = Mathf.RoundToInt ((gridSizeY - 1) * percentY);

		if (grid.Length > x && grid [x].Length > y) {
			return grid [x] [y];
		} else {
			return null;
		}
	}

	private void CreateGrid ()
	{
		numNodes = 0;
		// Adds the layer named UnWalkable to the mask before any node is tested.
		unwalkableMask |= 1 << LayerMask.NameToLayer ("UnWalkable");
		grid = new Node[gridSizeX][];
		float startX = transform.position.x - (gridWorldSize.x / 2);
		float startZ = transform.position.z - (gridWorldSize.y / 2);

		for (int xCount = 0; xCount < gridSizeX; xCount++) {
			grid [xCount] = new Node[gridSizeY];
			for (int yCount = 0; yCount < gridSizeY; yCount++) {
				// Each node sits at the centre of its cell, one radius in from the cell's minimum
				// corner.
				float posX = startX + (xCount * nodeDiameter + nodeRadius);
				float posZ = startZ + (yCount * nodeDiameter + nodeRadius);

				Vector3 worldPoint = new Vector3 (posX, 0, posZ);
				bool walkable = true;

				if (Physics.CheckSphere (worldPoint, nodeRadius, unwalkableMask)) {
					walkable = false;
				}
				grid [xCount] [yCount] = new Node (walkable, worldPoint, xCount, yCount);
				numNodes += 1;
			}
		}
	}
}
