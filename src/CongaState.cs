/*
 * Lines chickens up one behind another for a conga event. Each chicken gets a buddy from
 * CongaEvent and follows it with separation, alignment and velocity matching on. The leader walks
 * between random points and picks a new one on arrival or when its timer runs out. Every chicken
 * drops to Wander once the event is inactive or has no leader. EndState unregisters from the
 * event, leaves the group, and restores the arrive speed, force and arrival distance.
 */
using UnityEngine;

public class CongaState : IState
{
    public string nameID = "Conga";
    public static CongaState instance = new CongaState();
    public string NameID
    {
        get
        {
            return nameID;
        }
    }
    public void EndState(ChickenAI ai)
    {
        CongaEvent.instance.UnRegisterAI(ai);
        ai.LeaveGroup();
        ai.Movement.ActivateSteeringBehaviour("Sepperation", true);
        ai.Movement.ActivateSteeringBehaviour("Allignment", true);
        ai.Movement.ActivateSteeringBehaviour("MatchVelocity", false);
        ai.Movement.SetMinArriveSpeed(2);
        ai.Movement.Stats.maxForce = 4;
        ai.Movement.Stats.maxDstToBeAtLocation = 0.15f;
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {

    }

    public void StartState(ChickenAI ai)
    {
        ai.BeginAction(null);
        ai.ResumeMovement();
        ai.Movement.ActivateSteeringBehaviour("Cohesion", false);
        ai.Movement.ActivateSteeringBehaviour("Sepperation", true);
        ai.Movement.ActivateSteeringBehaviour("Allignment", true);
        ai.Movement.ActivateSteeringBehaviour("MatchVelocity", true);
        // Followers get a lower minimum arrive speed of 1; EndState restores 2.
        if (!ai.Movement.Group.isLeader)
        {
            ai.Movement.SetMinArriveSpeed(1);
        }
        ai.Movement.Stats.maxDstToBeAtLocation = 0.25f;
        ai.buddyChicken = CongaEvent.instance.GetBuddy(ai);
        // A kinematic rigidbody skips the first follow target and path request.
        if (!ai.Movement.myRigidbody.isKinematic)
        {
            ai.UpdateFollowPosition(ai.buddyChicken);
            ai.RequestPath();


        }

        ai.changeState = false;
        if (ai.MyGroup.isLeader)
        {
            ai.ReachActionTarget();
        }
    }

    public void TickState(ChickenAI ai)
    {
        // The event alone decides when the line breaks up.
        if (!CongaEvent.instance.IsActive() || CongaEvent.instance.leader == null)
        {
            ai.ChangeState(Wander.instance);
            return;
        }

        if (ai.MyGroup.isLeader)
        {
            if (ai.AtWantedLocation())
            {
                // The leader picks a new random point as soon as it reaches one, so the line keeps
                // moving.
                ai.StopMovement();


                ai.Movement.MoveWanderTargetToRandomLocation();
                ai.BeginAction(null);
                ai.ReachActionTarget();
            }
            else
            {
                ai.ResumeMovement();
                // If the leader cannot reach its point before the timer runs out, it gives up on
                // that point and picks another.
                if (ai.WaitedLongEnough())
                {

                    ai.Movement.MoveWanderTargetToRandomLocation();
                    ai.BeginAction(null);
                    ai.ReachActionTarget();
                }
            }
        }
        else
        {
            ai.UpdateFollowPosition(ai.buddyChicken);
            if (ai.AtWantedLocation())
            {


                // When a follower reaches its spot, it resumes its buddy's movement, passing
                // motion along the line.
                if (ai.ReachActionTarget())
                {
                    ai.buddyChicken.ResumeMovement();
                }
            }
            else
            {
                // Away from its spot, a follower requests a path on every tick, because the buddy
                // it follows keeps moving.
                ai.RequestPath();
                ai.ResumeMovement();
            }
        }
    }
}
