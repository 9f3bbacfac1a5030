/// <summary>
/// LeaveFarm for a group: each member books its own gate point, and cohesion and alignment keep
/// the group together on the way. A member still waiting for a free gate point trails the one
/// ahead of it.
/// </summary>
public class GroupLeaveFarm : LeaveFarm
{
	public static GroupLeaveFarm instance = new GroupLeaveFarm();

	public GroupLeaveFarm() : base()
	{
		nameId = "GroupLeaveFarm";
	}

	public override void StartState(ChickenAI ai)
	{
		base.StartState(ai);
		ai.ToggleSteeringBehaviour("Cohesion", true);
		ai.ToggleSteeringBehaviour("Allignment", true);
	}

	public override void TickState(ChickenAI ai)
	{
		base.TickState(ai);
		// A member holding its gate point walks straight out, no longer held back by the group.
		if (ai.CurrentInteractionPoint != null)
		{
			ai.ToggleSteeringBehaviour("Cohesion", false);
			ai.ToggleSteeringBehaviour("Allignment", false);
		}
		else if (!ai.MyGroup.isLeader)
		{
			ai.UpdateFollowPosition();
		}
	}

	public override void EndState(ChickenAI ai)
	{
		ai.ToggleSteeringBehaviour("Cohesion", false);
		base.EndState(ai);
	}
}
