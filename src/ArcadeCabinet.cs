/*
 * Drives a chicken to an arcade cabinet building and keeps it there talking for a while.
 * StartState claims the building or falls back to Wander. TickState re-aims at the interaction
 * point each frame, stops and faces the target on arrival, and returns to Wander once
 * WaitedLongEnough reports the wait is over.
 */
using UnityEngine;

public class ArcadeCabinet : IState
{
    public static ArcadeCabinet instance = new ArcadeCabinet();
    string nameID = "ArcadeCabinet";
    public string NameID
    {
        get
        {
            return nameID;
        }
    }

    public void EndState(ChickenAI ai)
    {
        ai.ToggleTalkAnimation(false);
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {
      
    }

    public void StartState(ChickenAI ai)
    {
        BuildingInScene building = ai.GetBuilding(AIInteractionEnum.ArcadeCabinet);

        // If BeginAction refuses the building, the chicken goes to Wander and the rest of the
        // setup is skipped.
        if (!ai.BeginAction(building))
        {
            ai.ChangeState(Wander.instance);
            return;
        }
        // This is the wait that WaitedLongEnough later checks.
        ai._timeToWait = 8;
        ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(),false);
        ai.changeState = true;
        ai.ResumeMovement();
        ai.RequestPath();
    }

    public void TickState(ChickenAI ai)
    {
        // The point is re-read on every tick, so the wander target follows it if it moves.
        ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
        if (ai.AtWantedLocation())
        {


            if (ai.ReachActionTarget())
            {
                ai.StopMovement();
                ai.changeState = false;
                ai.TargetObject();

            }
            ai.ToggleTalkAnimation(true);
        }
        else
        {
            // Away from the point with no path, a new path is requested so the chicken does not
            // stall.
            if (!ai.Movement.HasPath())
            {
                ai.RequestPath();
            }

        }
        if (ai.WaitedLongEnough())
        {
            ai.ChangeState(Wander.instance);
        }
    }
}
