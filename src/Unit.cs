/*
 * Moves a transform along a found path: each successful path restarts FollowPath, which steps
 * toward each waypoint in turn at 20 units per second. Gizmos draw the waypoints still ahead of
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Unit : MonoBehaviour {

	public Transform target;
	Vector3[] path;
	int targetIndex;
	float speed = 20;

	void Start() {
		
	}

    /// <summary>
    /// A failed search leaves the current path and movement as they are; stopping by name works
    /// because the coroutine is started by name.
    /// </summary>
    public void OnPathFound(Vector3[] newPath, bool pathSuccessful) {
        if (pathSuccessful) {
            path = newPath;
            StopCoroutine("FollowPath");
            StartCoroutine("FollowPath");
        }
    }

    /// <summary>
    /// targetIndex starts again at 0, so a later path is followed from its first waypoint.
    /// </summary>
    IEnumerator FollowPath() {
        targetIndex = 0;
        // Assumes the path has at least one point.
        Vector3 currentWaypoint = path[0];

        while (true) {
            // MoveTowards lands exactly on the waypoint once it is within one step, and Vector3
            // equality tolerates tiny differences, so this test is reached.
            if (transform.position == currentWaypoint) {
                targetIndex++;
                if (targetIndex >= path.Length) {
                    yield break;
                }
                currentWaypoint = path [targetIndex];
            }

            transform.position = Vector3.MoveTowards(transform.position,currentWaypoint,speed * Time.deltaTime);
            yield return null;

        }
    }

    public void OnDrawGizmos() {
        if (path != null) {
			// Draws from the current waypoint on, linking the unit to it and then each waypoint to
			// the next.
			for (int i = targetIndex; i < path.Length; i ++) {
				Gizmos.color = Color.black;
				Gizmos.DrawCube(path[i], Vector3.one);

				if (i == targetIndex) {
					Gizmos.DrawLine(transform.position, path[i]);
				} else {
					Gizmos.DrawLine(path[i-1],path[i]);
				}
			}
        }
    }
}
