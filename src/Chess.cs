/*
 * Pairs two chickens to play chess at a building, taking turns. The pair's leader picks the
 * building, hands it to its buddy and pulls the buddy into this state. Both then walk to their
 * interaction points, perch and face each other. While both are perched, the current leader waits
 * out its timer and then either ends the game or plays a turn with a peck and emotes. It then
 * passes leadership to the buddy, so the turns alternate. EndState reparents the chicken under the
 * AI manager and clears talk, buddy, animations, peck and perch.
 */
using UnityEngine;

public class Chess : IState
{
    public static Chess instance = new Chess();

    public string NameID { get; } = "Chess";
    public void EndState(ChickenAI ai)
    {
        ai.myTransform.parent = AIManager.AIManagerTransform();
        ai.HasAgreedToTalk = false;

        ai.buddyChicken = null;
        ai.DisableAnimation("IsFlapping");
        ai.MyAnim.DisableAnimation("Talk");
        ai.DeRegisterAIToHelper();
        ai.StopPeck();
        ai.EndPerch();
    }

    public void OnTrigger(ChickenAI ai, Collider other, bool enter)
    {

    }

    public void StartState(ChickenAI ai)
    {


        // Only a chicken with no buddy searches for one; if the search fails it goes back to
        // Wander.
        if (!ai.HasBuddy())
        {
            if (!ai.FindBuddyToTalkTo())
            {
                ai.ChangeState(Wander.instance);
                return;
            }
            else
            {
                ai.HasAgreedToTalk = true;
            }
        }
        BuildingInScene building = null;
        if (ai.MyGroup.isLeader)
        {
            // The leader sets the buddy's building before the buddy enters this state, so the
            // buddy's StartState reads it from toGoTo.
            building = ai.GetBuilding(AIInteractionEnum.Chess);
            ai.buddyChicken.SetTeamBuilding(building);
            ai.buddyChicken.ChangeState(instance);
            
        }
        else
        {
            building = ai.toGoTo;
        }

        if (!ai.BeginAction(building))
        {
            ai.ChangeState(Wander.instance);
            return;
        }

        ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
        ai.RequestPath();
        ai.ResumeMovement();
        // Each turn lasts a random 3 to 4.5 seconds.
        ai._timeToWait = UnityEngine.Random.Range(3, 4.5f);

        ai.NewChess();
        ai.changeState = true;
    }

    public void TickState(ChickenAI ai)
    {
        ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(),false);
        // If there is no buddy or the buddy has left this state, this chicken leaves too.
        if (ai.buddyChicken?.currentState != NameID)
        {
            ai.ChangeState(Wander.instance);
            return;
        }
        if (ai.AtWantedLocation() && ai.isPerching)
        {
            ai.TargetBuddy();


            if (ai.ReachActionTarget())
            {
                ai.DisableAnimation("IsFlapping");
                ai.StopMovement();
            }
        }
        if (ai.AtWantedLocation() && !ai.isPerching)
        {
            // On arrival before perching, the chicken perches and switches to the point's parent
            // only if the point is present and not moving back; otherwise it gives up.
            if (ai.CurrentInteractionPoint?.movingBack == false)
            {
                ai.BeginPerch();
                ai.CurrentInteractionPoint = ai.CurrentInteractionPoint.myTransform.parent.GetComponent<AIInteractionPoint>();

            }
            else
            {
                ai.ChangeState(Wander.instance);
                return;
            }
            if (ai.buddyChicken.AtWantedLocation())
            {
                ai.changeState = false;
            }
        }
        
        if(ai.isPerching && ai.buddyChicken.isPerching)
        {
            if (ai.MyGroup.isLeader && ai.WaitedLongEnough())
            {
                // && binds tighter than ||, so the game ends when either a 30 percent roll
                // succeeds with more than five moves played, or ForceStopChess returns true.
                // Ending both perches stops this turn block, because the block needs both chickens
                // perched.
                if(ai.DiceRoll(30) && ai.chessCount > 5 || ai.ForceStopChess())
                {
                    ai.buddyChicken.EndPerch();

                    ai.EndPerch();
                    return;
                }
                ai.Peck();
                ai.PlayEmote(EmoteType.Exclaim, 0f);
                // Integer Random.Range excludes its upper bound, so the roll is 0 to 4, and the
                // values 0 and 1 make the buddy look annoyed.
                int emoteResult = Random.Range(0, 5);

                if(emoteResult < 2)
                {
                    ai.buddyChicken.PlayEmote(EmoteType.Annoyed,Random.Range(0,1.25f));

                }else if (emoteResult <6)
                {
                    ai.buddyChicken.PlayEmote(EmoteType.Happy, Random.Range(0, 1.25f));
                }
                else
                {
                    ai.buddyChicken.PlayEmote(EmoteType.Swears, Random.Range(0, 1.25f));
                }

                // Leadership passes to the buddy, so the buddy's tick runs the next turn. Both
                // chickens then begin the action again at the shared building.
                GroupManagement.ChangeLeader(ai.MyGroup.ThisAIsGroup(), ai.buddyChicken.MyGroup);
                ai.NewChessTurn();
                ai.buddyChicken.NewChessTurn();
                ai.BeginAction(ai.toGoTo);
                ai.buddyChicken.BeginAction( ai.toGoTo);
                ai._timeToWait = UnityEngine.Random.Range(3, 4.5f);
            }


            // The waiting non-leader plays the Talk animation.
            if (!ai.MyGroup.isLeader)
            {
                ai.MyAnim.EnableAnimation("Talk");
            }
            else
            {
                ai.MyAnim.DisableAnimation("Talk");
            }
        }
    }
}
