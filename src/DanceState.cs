/*
 * Gathers a group of chickens at positions given by ChickenDance, turns them toward the group
 * leader, and starts dancing once everyone is ready. Each tick re-reads the dance position while
 * the event has one and moves the chicken there. On arrival the chicken stops. The leader then
 * starts the dance, and each chicken picks a dance number and plays emotes. When the timer runs
 * out and the box layout is not used, the leader hands leadership to a random member. A chicken
 * drops to Wander if its group, its leader or the event is gone, and a leader leaving ends the
 * whole event.
 */
using UnityEngine;

public class DanceState : IState
{
    public string NameID { get; } = "DanceState";
    public static DanceState instance = new DanceState();
    public void EndState(ChickenAI ai)
    {
        // Only the leader ends an active event; other chickens just unregister.
        if (ai.MyGroup.isLeader)
        {
            if (ChickenDance.instance.IsActive())
            {
                ChickenDance.instance.EndEvent();
            }
        }
        ai.DisableAnimation("Dance");
        ai.LeaveGroup();
        ai.StopTargeting();
        ChickenDance.instance.UnRegisterAI(ai);
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {
        // Any trigger contact turns off cohesion and alignment and widens the slow-down distance
        // to 5.
        ai.Movement.ActivateSteeringBehaviour("Cohesion",false);
        ai.Movement.ActivateSteeringBehaviour("Allignment", false);
        ai.Movement.Stats.slowDownDistance = 5;
    }

    public void StartState(ChickenAI ai)
    {
        ai.Movement.MoveWanderTargetToLocation(ChickenDance.instance.GetDancePosition(ai), false);
        // The old path is cleared so that RequestPath plans toward the dance position.
        ai.Movement.aStar.RemovePath();
        ai.Movement.ActivateSteeringBehaviour("Cohesion", true);
        ai.Movement.ActivateSteeringBehaviour("Allignment", true);
        ai._timeReachTarget = 5;
        ai.RequestPath();

        ai.BeginAction(null);

    }

    public void TickState(ChickenAI ai)
    {
        if(ai.MyGroup.ThisAIsGroup() == null || ai.MyGroup.ThisAIsGroup().info.leader == null || !ChickenDance.instance.IsActive())
        {
            ai.ChangeState(Wander.instance);
            return;
        }

        if (ChickenDance.instance.hasLocation)
            ai.Movement.MoveWanderTargetToLocation(ChickenDance.instance.GetDancePosition(ai), false);
        if (!ai.AtWantedLocation())
        {
           
            
            ai.ResumeMovement();

            // A new path is requested only when there is none or the current one has arrived.
            if(!ai.Movement.HasPath() || ai.Movement.aStar.atLocation)
            ai.RequestPath();
        }
        if (ai.AtWantedLocation())
        {
            
            ai.StopMovement();
            ai.TargetObject(ai.MyGroup.ThisAIsGroup().info.leader.gameObject);
            ai.changeState = false;
            if (ChickenDance.instance.EveryoneReady())
            {
                

                if (ai.ReachActionTarget())
                {
                    if (!ChickenDance.instance.dancing)
                    {
                        if (ai.MyGroup.isLeader)
                        {
                            ChickenDance.instance.BeginDance();
                        }
                    }
                    // Integer Random.Range(0, 2) gives 0 or 1 for the DanceNum animator float.
                    ai.MyAnim.SetAnimatorFloat("DanceNum", Random.Range(0, 2));
                }
                // The Dance animation turns on only after ChickenDance confirms this chicken is in
                // sync.
                if(ChickenDance.instance.CheckDanceSync(ai))
                {
                    ai.EnableAnimation("Dance");

                }
                if (ai.CheckDanceEmote())
                {
                    ai.PlayDanceEmote();
                }
            }
            if (ai.WaitedLongEnough())
            {
                if (ai.MyGroup.isLeader)
                {
                    if (!ChickenDance.instance.useBox)
                    {
                        // After leadership moves, this chicken's target is re-read, because its
                        // dance position is worked out again.
                        GroupManagement.ChangeLeader(ai.MyGroup.ThisAIsGroup(), ai.MyGroup.ThisAIsGroup().info.inGroup[Random.Range(0, ai.MyGroup.ThisAIsGroup().info.inGroup.Count - 1)]);
                        ai.Movement.MoveWanderTargetToLocation(ChickenDance.instance.GetDancePosition(ai),false);

                        ai.DisableAnimation("Dance");
                    }

                }

                ai.BeginAction(null);
            }
        }
    }
}
