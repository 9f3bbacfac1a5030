using System;
using System.Collections.Generic;
using Priority_Queue;
using UnityEngine;

/// <summary>
/// A* over the Grid's walkable nodes, four neighbours a node and one step costing 1. It may run
/// on PathRequestManager's worker thread, so it only reads the grid and keeps its search state on
/// the nodes; only one search runs at a time.
/// </summary>
public class Pathfinding : MonoBehaviour
{
	// Cleared on shutdown so a search in progress stops at once.
	public volatile bool shouldRun = true;

	private static readonly NeighbourDirections[] directions = { NeighbourDirections.Left, NeighbourDirections.Right, NeighbourDirections.Forward, NeighbourDirections.Back };

	/// <summary>
	/// Answers with the turning points of the shortest way (the end point last), or with no points
	/// and no success when the end is unwalkable or cannot be reached.
	/// </summary>
	public void FindPath(PathRequest request, Action<PathResult> callback)
	{
		Grid grid = Grid.instance;
		Node startNode = grid.NodeFromWorldPoint(request.pathStart);
		Node targetNode = grid.NodeFromWorldPoint(request.pathEnd);
		bool success = false;

		// The start may lie on a blocked node (a chicken pressed against a building); the search
		// only steps onto walkable ones.
		if (startNode != null && targetNode != null && targetNode.walkable)
		{
			FastPriorityQueue<Node> open = new FastPriorityQueue<Node>(grid.MaxSize);
			// Nodes keep queue indices from earlier searches, so membership is tracked here.
			HashSet<Node> opened = new HashSet<Node>();
			HashSet<Node> closed = new HashSet<Node>();
			startNode.gCost = 0;
			startNode.hCost = Distance(startNode, targetNode);
			startNode.parent = null;
			open.Enqueue(startNode, startNode.fCost);
			opened.Add(startNode);

			while (open.Count > 0 && shouldRun)
			{
				Node current = open.Dequeue();
				closed.Add(current);
				if (current == targetNode)
				{
					success = true;
					break;
				}

				for (int i = 0; i < directions.Length; i++)
				{
					Node neighbour = grid.GetNeighbourInDir(current, directions[i]);
					if (neighbour == null || !neighbour.walkable || closed.Contains(neighbour))
						continue;

					bool inOpen = !opened.Add(neighbour);
					if (inOpen && current.gCost + 1 >= neighbour.gCost)
						continue;

					neighbour.gCost = current.gCost + 1;
					neighbour.hCost = Distance(neighbour, targetNode);
					neighbour.parent = current;
					if (inOpen)
						open.UpdatePriority(neighbour, neighbour.fCost);
					else
						open.Enqueue(neighbour, neighbour.fCost);
				}
			}
		}

		callback(new PathResult(success ? Waypoints(startNode, targetNode) : new Vector3[0], success, request.callback, request));
	}

	/// <summary>
	/// Walks back from the end and keeps each node where the way turns, plus the end itself. A way
	/// without a turn also keeps its start: AStarMovement takes the first point as the start and
	/// passes it at once, so a lone end point would end the path before a step.
	/// </summary>
	private Vector3[] Waypoints(Node startNode, Node targetNode)
	{
		List<Vector3> waypoints = new List<Vector3>();
		int oldX = 0, oldY = 0;
		for (Node node = targetNode; node != startNode; node = node.parent)
		{
			int dirX = node.gridX - node.parent.gridX;
			int dirY = node.gridY - node.parent.gridY;
			if (dirX != oldX || dirY != oldY)
				waypoints.Add(new Vector3(node.PosX, 0, node.PosZ));
			oldX = dirX;
			oldY = dirY;
		}
		if (waypoints.Count == 1)
			waypoints.Add(new Vector3(startNode.PosX, 0, startNode.PosZ));
		waypoints.Reverse();
		return waypoints.ToArray();
	}

	private int Distance(Node a, Node b)
	{
		return Math.Abs(a.gridX - b.gridX) + Math.Abs(a.gridY - b.gridY);
	}
}
