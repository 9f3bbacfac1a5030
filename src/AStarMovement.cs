/*
 * Moves an AI agent along an A* path. GetNewPath throttles requests and starts a coroutine that,
 * after a short delay, sends a PathRequest from the agent's ground-level position to the wander
 * target. The asynchronous callback keeps only the result of the latest request and builds
 * CurrentPath. Update then advances _pathIndex across turn boundaries, and GenerateMovementVector
 * steers toward the current look point. Initalize must run first, because it sets myAI and
 * registers this component with it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AStarMovement : MovementBase<AIMovementBase>
{
   

    public Transform _wanderTarget;
    public int _pathIndex;

    public bool atLocation, hasRequestedPath;
    const float pathUpdateThreshold = 1.0f;

    const float timeToUpdat = 1.0f;

    public float minTimeBetweenPathCalc = 1.5f;

    Vector2 pos2D = Vector2.zero;
      Vector3 targetOld;

    public Transform WanderTarget { get { return _wanderTarget; } }

    public bool AtLocation
    { get { return atLocation; } }
    public AStar.Path CurrentPath { get; private set; }


    public override void Initalize(Rigidbody rigi,AIMovementBase _myAI)
    {
        nameID = "AStar";
        myAI = _myAI;

        myAI.aStar = this;

        // Places the wander target at the agent's position and parents it under a scene object
        // found by name, so that object must exist.
        _wanderTarget.position = myAI.myTransform.position;
        _wanderTarget.parent = GameObject.Find("WanderTargetParent").transform;
        myAI.SetWanderTarget(_wanderTarget);

        base.Initalize(rigi, _myAI);
    }


    //Create a new path for next target
    PathRequest current;

    public void GetNewPath()
    {

        if (!IsActive || !gameObject.activeInHierarchy)
        { return; }

        // Zero means no path has been requested yet. For example, with a last request at 10.0 and
        // a minimum gap of 1.5, a call at 11.0 is skipped and a call at 11.6 goes ahead.
        if(lastAStarPathTime ==0 ||TimeOfDay.TotalTimeInSeconds - lastAStarPathTime > minTimeBetweenPathCalc)
        {
            StartCoroutine(GetPath());
            targetOld = _wanderTarget.position;
            lastAStarPathTime = TimeOfDay.TotalTimeInSeconds;
        }
       
    }
    float lastAStarPathTime;
    IEnumerator GetPath()
    {

        while (true)
        {
         
            yield return new WaitForSeconds(.05f);
            if (!isActive) yield break;
          
            Vector3 start = myAI.myTransform.position;
            start.y = 0;

            RequestPath(start, _wanderTarget.position);
            yield break;
        }

    }

    public void RequestPath(Vector3 start, Vector3 end)
    {


        if (CurrentPath != null)
        {
            // Skips the request when the existing path already ends within slowDownDistance of the
            // wander target.
            if (Vector3.Distance(CurrentPath.lookPoints[CurrentPath.finishIndex], WanderTarget.position) < myAI.Stats.slowDownDistance)
                return;
        }
        // Also skips the request when the agent is already close to its path target or either
        // endpoint lies outside the current farm bounds.
        if (myAI.dstToPathTarget < myAI.Stats.slowDownDistance || !FarmBoundsHandler.instance.CurrentFarmBounds.Contains(start) || !FarmBoundsHandler.instance.CurrentFarmBounds.Contains(end)) return;


        atLocation = false;
        PathRequest req = new PathRequest(start, end, OnFinishProcessingPath);
        PathRequestManager.RequestPath(req);
        // Keeps the latest request so callbacks for older ones are ignored.
        current = req;
    }

    void OnFinishProcessingPath(Vector3[] path, bool success, PathRequest originalReq)
    {
        atLocation = false;
        if (!originalReq.Equals(current))
        {
            path = null;
            return;
        }

        // The index is reset before the success check, so a failed request also restarts indexing.
        _pathIndex = 0;
        if (!success)
        {

            myAI.CantGetPath();
            return;
        }

        if (path.Length > 0)
        {
            CurrentPath = new AStar.Path(path, path[0], 1.25f, myAI.Stats.slowDownDistance);

            return;
        }
    }

    public void RemovePath()
    {
        CurrentPath = null;
        atLocation = false;
    }

    public void Update()
    {
        if (CurrentPath == null || !myAI.usingAStar) { return; }

        CheckPoint();




    }




    void CheckPoint()
    {

        if (_pathIndex > CurrentPath.turnBoundaries.Length) { return; }

        pos2D = new Vector2(myAI.myTransform.position.x, myAI.myTransform.position.z);

        // Steps past each boundary the agent has crossed or is within 0.5 of. At the final index,
        // it counts as arrival only within 1.5, which clears the path and sets atLocation.
        while (CurrentPath.turnBoundaries[_pathIndex].hasCrossed(pos2D) || CurrentPath.turnBoundaries[_pathIndex].DstFromPoint(pos2D) < .5f)
        {

            if (_pathIndex > CurrentPath.finishIndex - 1)
            {
                if (CurrentPath.turnBoundaries[_pathIndex].DstFromPoint(pos2D) < 1.5f)
                {
                    CurrentPath = null;
                    atLocation = true;
                }
                break;

            }
            else
            {
                _pathIndex++;


            }



        }

    }

    public override Vector3 GenerateMovementVector()
    {

        
        if (myAI.dstToPathTarget < myAI.Stats.slowDownDistance)
        {
            return Vector3.zero;
        }

        // Subtracts the current velocity from the desired velocity to get a steering force:
        // direction (1,0,0), maxForce 5 and velocity (2,0,0) give (3,0,0).
        return GetDirToNextPoint() * myAI.Stats.maxForce - myAI.velocity;
    }


    float CheckDistanceToNextPoint(Line target)
    {

      


        return target.DstFromPoint(pos2D);
    }



    Vector3 GetDirToNextPoint()
    {
        // Gives no direction when there is no path or the index is past the last look point.
        if (CurrentPath == null || _pathIndex >= CurrentPath.lookPoints.Length) return Vector3.zero;

        Vector3 directionToTarget = (CurrentPath.lookPoints[_pathIndex] - myAI.myTransform.position).normalized;
        // The vector is flattened after normalizing, so it is shorter than 1 when the point is at
        // a different height.
        directionToTarget.y = 0;

        return directionToTarget;

    }

    public virtual void OnDrawGizmosSelected()
    {
        if (CurrentPath != null)
            CurrentPath.DrawWithGizmos();

    }

    public void OnAIDisabled()
    {
        // With no path, Update stops advancing the index.
        CurrentPath = null;
    }

}
