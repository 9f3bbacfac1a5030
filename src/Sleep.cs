/*
 * Takes a chicken to bed in its coop. StartState finds the coop and its coop interaction helper,
 * begins the action, and paths to the interaction point. TickState reacquires the point if it is
 * lost. On reaching a point, it either steps on to that point's first child point or enters the
 * coop. EndState puts the arrival tolerance back to 0.15.
 */
using UnityEngine;

public class Sleep : IState
{
	public static Sleep instance = new Sleep();
	public string NameID { get; } = "Sleep";

	public Sleep() { }

	public void EndState(ChickenAI ai)
	{
		ai.Movement.Stats.maxDstToBeAtLocation = .15f;
	}
	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
		
	}
	public void StartState(ChickenAI ai)
	{
		BuildingInScene coop = ai.GetCoop();

		// A missing coop or helper is only logged, and the state carries on with the null value.
		if (coop == null)
		{
			Debug.Log("Coop Null");
		}

		ai.CurrentInteractionHelper = GetHelper(coop);

		if (ai.CurrentInteractionHelper == null)
		{
			Debug.Log("Interaction helper null");
		}

		if (!ai.BeginAction(coop))
		{
			Debug.Log("AI Couldnt Start");
		}

		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.RequestPath();
		ai.ResumeMovement();
		ai.Movement.Stats.slowDownDistance = 4f;
		// A 1-unit arrival tolerance and a 4-unit slowing radius let the chicken settle near the
		// coop point.
		ai.Movement.Stats.maxDstToBeAtLocation = 1f;

		ai.changeState = false;
	}

	/// <summary>
	/// Returns the first helper whose exact runtime type is CoopInteractionHelper, so subclasses do
	/// not match. A null building, a null helper array or an empty helper array gives null.
	/// </summary>
	private IInteractionHelper GetHelper(BuildingInScene building)
	{
		if (building == null || building.myHelpers == null || building.myHelpers.Length <= 0)
		{
			return null;
		}

		for (int i = 0; i < building.myHelpers.Length; i++)
		{
			if (building.myHelpers[i].GetType() == typeof(CoopInteractionHelper))
				return building.myHelpers[i];
		}
		return null;
	}

	public void TickState(ChickenAI ai)
	{
		// A null interaction point, or a point position of exactly zero, makes the state fetch the
		// coop, the helper and the action again and repath.
		if(ai.CurrentInteractionPoint == null || ai.GetPointPosition() == Vector3.zero)
		{
			BuildingInScene coop = ai.GetCoop();
			ai.CurrentInteractionHelper = GetHelper(coop);
			ai.BeginAction(coop);

			ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
			ai.RequestPath();
		}

		if (ai.AtWantedLocation())
		{
			if (ai.ReachActionTarget())
			{
				// Interaction points can chain: the first child's AIInteractionPoint becomes the
				// next target.
				if(ai.CurrentInteractionPoint != null && ai.CurrentInteractionPoint.transform.childCount > 0)
					ai.CurrentInteractionPoint = ai.CurrentInteractionPoint.transform.GetChild(0).GetComponent<AIInteractionPoint>();

                ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
                ai.ToggleSteeringBehaviour("Sepperation", false);
                ai.ToggleSteeringBehaviour("Allignment", false);

                // Separation and alignment are turned off so neighbouring chickens do not push
                // this one off the point.
                ai.Movement.Stats.slowDownDistance = 5f;

            }
			else
			{
                // When ReachActionTarget reports false at the point, the chicken enters the coop.
                ai.EnterCoop();
            }		
		}
		else
		{
			if (!ai.Movement.HasPath())
			{
				ai.RequestPath();
			}
		}
	}
}
