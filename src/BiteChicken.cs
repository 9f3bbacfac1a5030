/*
 * Pairs two chickens so that one chases and pecks the other, then runs away. StartState finds or
 * reuses a buddy, pulls an idle buddy into this same state, and forces the pair into a group. The
 * group leader wanders to random spots, and the follower chases it with cohesion and alignment on.
 * TickState ends the leader's part when the group drops to one member, and handles the follower's
 * timer, peck and flight. EndState leaves the group and clears the buddy, targeting, nip and peck.
 */
using UnityEngine;

public class BiteChicken : IState
{
    public static BiteChicken instance = new BiteChicken();

    public string NameID { get; } = "BiteChicken";
    public void EndState(ChickenAI ai)
    {
        ai.LeaveGroup();
        ai.SetBuddy(null);
        ai.StopTargeting();
        ai.Movement.ActivateSteeringBehaviour("Cohesion", false);
        ai.Movement.ActivateSteeringBehaviour("Allignment", false);
        ai.StopNip();
        ai.StopPeck();
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {

    }

    public void StartState(ChickenAI ai)
    {
        // A chicken that already has a buddy, such as one pulled in by its partner, skips the
        // search.
        if (!ai.HasBuddy())
        {
            ai.FindBuddy();
            if (!ai.HasBuddy())
            {
                ai.ChangeState(Wander.instance);
                return;
            }

            // A busy buddy cancels the bite, and only this chicken goes to Wander.
            if (!ai.buddyChicken.IsBusy())
            {
                // The buddy link is set in both directions before the buddy enters this state, so
                // the buddy's own StartState finds a buddy and skips the search.
                ai.buddyChicken.buddyChicken = ai;

                ai.buddyChicken.ChangeState(instance);

                GroupManagement.ForceMakeGroup(new ChickenAI[] { ai, ai.buddyChicken });

            }
            else
            {
                ai.ChangeState(Wander.instance);
                return;
            }
        }

        // Roles come from the group: the non-leader chases and the leader wanders away.
        if (!ai.MyGroup.isLeader)
        {
            ai.Movement.ActivateSteeringBehaviour("Cohesion", true);
            ai.Movement.ActivateSteeringBehaviour("Allignment", true);
            ai.UpdateFollowPosition(ai.buddyChicken);
            ai.ResumeMovement();
        }
        else
        {
            ai.Movement.MoveWanderTargetToRandomLocation();
            ai.ResumeMovement();
        }
        ai._timeToWait = 8;
        ai.BeginAction(null);
        ai.RequestPath();
    }

    public void TickState(ChickenAI ai)
    {
        if (ai.MyGroup.isLeader)
        {
            // The leader quits if its group is gone or has one member or fewer.
            if (ai.MyGroup.ThisAIsGroup() == null || ai.MyGroup.ThisAIsGroup().info.inGroup.Count <= 1)
            {
                ai.ChangeState(Wander.instance);
                return;
            }
            // Once nipped, the leader's target is set to the follower's current position.
            if (ai.nipped)
            {
                ai.Movement.MoveWanderTargetToLocation(ai.buddyChicken.myTransform.position, false);
            }
            if (ai.AtWantedLocation())
            {
                if (ai.ReachActionTarget())
                {
                    ai.StopMovement();
                }

            }
            else
            {
                ai.ResumeMovement();
            }

        }
        else
        {
            if (!ai.buddyChicken.nipped)
            {
                ai.UpdateFollowPosition(ai.buddyChicken);
            }
            // The follower's timer ends the bite for both chickens.
            if (ai.WaitedLongEnough())
            {
                ai.buddyChicken.ChangeState(Wander.instance);
                ai.ChangeState(Wander.instance);
                return;
            }

            if (ai.AtWantedLocation())
            {
                ai.TargetBuddy();
                if (ai.ReachActionTarget())
                {
                    ai.Movement.aStar.RemovePath();
                    ai.Peck();
                    ai.StopMovement();

                    // The buddy is marked nipped before this chicken runs away, and that flag
                    // changes the leader's target in its own tick.
                    ai.buddyChicken.GotNipped();
                    
                    ai.RunAway();

                }

                if (ai.buddyChicken.nipped)
                {
                    ai.Movement.MoveWanderTargetToRandomLocation();

                }
            }
            else
            {
                if (!ai.Movement.HasPath())
                {
                    ai.RequestPath();

                }
                ai.StopTargeting();
                ai.ResumeMovement();
            }
        }
    }
}
