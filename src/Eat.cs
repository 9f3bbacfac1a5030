using UnityEngine;

/// <summary>
/// Walks to a point of a building that gives food and pecks there for a while. Drink reuses it for
/// water.
/// </summary>
public class Eat : IState
{
	public static Eat instance = new Eat();
	protected string nameId = "Eat";
	protected Building.GiveType typeNeeded = Building.GiveType.Food;
	public string NameID { get { return nameId; } }

	public Eat() { }

	public void StartState(ChickenAI ai)
	{
		if (!ai.BeginAction(GameController.instance.GetBuildingOfType(typeNeeded)))
		{
			ai.ChangeState(Wander.instance);
			return;
		}
		ai.Movement.MoveWanderTargetToLocation(ai.GetPointPosition(), false);
		ai.RequestPath();
		ai.ResumeMovement();
		ai.changeState = true;
		ai._timeToWait = Random.Range(5f, 10f);
	}

	public void TickState(ChickenAI ai)
	{
		if (ai.AtWantedLocation())
		{
			if (ai.ReachActionTarget())
			{
				ai.StopMovement();
				ai.TargetObject();
			}
			ai.Peck();
		}
		else if (!ai.Movement.HasPath())
		{
			ai.RequestPath();
		}

		if (ai.WaitedLongEnough())
		{
			ai.ChangeState(Wander.instance);
		}
	}

	public void EndState(ChickenAI ai)
	{
		ai.StopPeck();
		ai.StopTargeting();
		ai.DeRegisterAIToHelper();
	}

	public void OnTrigger(ChickenAI ai, Collider other, bool enter)
	{
	}
}
