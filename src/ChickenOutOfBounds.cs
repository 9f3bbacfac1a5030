/*
 * Recovers a chicken that has left the play area by flying it to the closest walkable grid node.
 * StartState takes it out of its group, flags it as out of bounds, changes its layer, turns off
 * gravity and raises its force. TickState hands it to Wander on arrival. EndState restores the
 * layer, gravity, force, arrival distance and flag.
 */
using UnityEngine;

public class ChickenOutOfBounds : IState
{
    public static ChickenOutOfBounds instance = new ChickenOutOfBounds();
    string nameId = "OutOfBounds";
    public string NameID
    {
        get
        {
            return nameId;
        }
    }
    public void EndState(ChickenAI ai)
    {
        ai.gameObject.layer = 10;
        ai.Movement.Stats.slowDownDistance = 3.5f;
        ai.MyAnim.DisableAnimation("Fly");
        ai.Movement.myRigidbody.useGravity = true;
        ai.Movement.Stats.maxForce = 4;
        ai.Movement.Stats.maxDstToBeAtLocation = 0.15f;
        ai.outOfBounds = false;
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {
       
    }

    public void StartState(ChickenAI ai)
    {
        ai.LeaveGroup();
        ai.outOfBounds = true;
        Node node = GetNewNode(ai);

        ai.Movement.MoveWanderTargetToLocation(new Vector3(node.PosX, 0, node.PosZ), false);
        // A slowDownDistance of -1 keeps the chicken at speed during the flight; TickState
        // restores 3.5 once it is within 3 units of the path target.
        ai.Movement.Stats.slowDownDistance = -1;

        ai.MyAnim.EnableAnimation("Fly");
        ai.ResumeMovement();
        ai.gameObject.layer = 15;
        ai.Movement.Stats.maxForce = 10;
        ai.Movement.Stats.maxDstToBeAtLocation = 0.3f;
        ai.Movement.myRigidbody.useGravity = false;
    }

    Node GetNewNode(ChickenAI ai)
    {
        ai.Movement.MoveWanderTargetToRandomLocation();
        // The grid node under the chicken's current position is the starting point for finding the
        // closest walkable node.
        Node closestNode = Grid.instance.NodeFromWorldPoint(ai.myTransform.position);

        return Grid.instance.GetClosestWalkableNode(closestNode);
    }

    public void TickState(ChickenAI ai)
    {
        // Below 3 units, normal slowing comes back so the chicken can settle on the node.
        if (ai.Movement.dstToPathTarget < 3)
        {
            ai.Movement.Stats.slowDownDistance = 3.5f;
        }

        if (ai.AtWantedLocation())
        {
            ai.ChangeState(Wander.instance);
        }
    }
}
