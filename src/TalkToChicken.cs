/*
 * Pairs two chickens for a conversation. StartState finds a buddy if needed and pulls the buddy
 * into the same state. The group leader wanders to a random spot, and the follower paths after it.
 * Both use Arrive and Cohesion. TickState sends both back to Wander if the buddy leaves the state.
 * At the spot, it starts the talk animation once both have arrived. When the wait ends, the leader
 * either ends the chat or swaps leadership and changes topic. EndState restores alignment and
 * leaves the group.
 */
using UnityEngine;

public class TalkToChicken : IState
{
	public static TalkToChicken instance = new TalkToChicken();
	public string NameID { get; } = "TalkTo";

	public TalkToChicken() { }

	public void StartState(ChickenAI ai)
	{
		ai.hasSpot = false;
		
		if (!ai.HasBuddy())
		{
			// If no buddy can be found, the chicken goes straight back to Wander and the setup is
			// skipped.
			if (!ai.FindBuddyToTalkTo())
			{
				ai.ChangeState(Wander.instance);
				return;
			}

			ai.HasAgreedToTalk = true;
			// Switching the buddy into this state runs its StartState, where it already has a
			// buddy and so does not search again.
			ai.buddyChicken.ChangeState(TalkToChicken.instance);
		}
		ai.BeginAction(null);

		ai.changeState = true;

		if (!ai.MyGroup.isLeader)
			ai.UpdateFollowPosition();

		// The leader picks the meeting spot at random. Pathfinding and separation are switched off
		// so it can settle close to its buddy.
		if (ai.MyGroup.isLeader)
		{
			ai.Movement.MoveWanderTargetToRandomLocation();
			ai.ToggleSteeringBehaviour("Allignment", false);
			ai.ToggleSteeringBehaviour("AStar", false);
			ai.ToggleSteeringBehaviour("Sepperation", false);
		}
		else
		{
			ai.ToggleSteeringBehaviour("AStar", true);
			ai.RequestPath();
		}
		ai.ToggleSteeringBehaviour("Arrive", true);
		ai.ToggleSteeringBehaviour("Allignment", false);
		ai.ToggleSteeringBehaviour("Cohesion", true);
		ai.ResumeMovement();
		ai._timeToWait = 3f;
	}
	public void TickState(ChickenAI ai)
	{
		if (!ai.MyGroup.isLeader && !ai.IsTalking())
			ai.ChooseTalkPos();

		// The conversation ends for this chicken as soon as its buddy is in any other state.
		if(ai.buddyChicken.currentState != NameID)
		{
			ai.ChangeState(Wander.instance);
			return;
		}

		if (ai.AtWantedLocation())
		{
			ai.StopMovement();
			ai.TargetBuddy();
			// The talk animation starts only when both chickens are at their spots and
			// ReachActionTarget reports true.
			if (ai.buddyChicken.AtWantedLocation() && ai.ReachActionTarget())
			{
				ai.changeState = false;
				ai.StopMovement();
				ai.TargetBuddy();
				ai.ToggleTalkAnimation(true);
			}

		}
		else
		{
			ai.ResumeMovement();
			ai.StopTargeting();
		}

		if(ai.WaitedLongEnough() && ai.MyGroup.isLeader)
		{
			// A successful DiceRoll(30f) ends the conversation for both chickens.
			if (ai.DiceRoll(30f))
			{
				ai.buddyChicken.ChangeState(Wander.instance);
				ai.ChangeState(Wander.instance);
				return;
			}


			// Otherwise leadership passes to the buddy's group, both chickens change topic, and
			// both restart their actions.
			GroupManagement.ChangeLeader(ai.MyGroup.ThisAIsGroup(), ai.buddyChicken.MyGroup);
			ai.ChangeTalk();
			ai.buddyChicken.ChangeTalk();
			ai.BeginAction(null);
			ai.buddyChicken.BeginAction(null);
		}
		
	}
	public void EndState(ChickenAI ai)
	{
		ai.HasAgreedToTalk = false;
		ai.StopTargeting();
		ai.ToggleTalkAnimation(false);
		ai.buddyChicken = null;
		ai.ToggleSteeringBehaviour("Cohesion", false);
		ai.ToggleSteeringBehaviour("Allignment", true);
		ai.LeaveGroup();
	}
	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{

	}
}
