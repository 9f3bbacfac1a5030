/*
 * Serializable definition of a mission's reward. Type decides which of the cash, building or
 * legendary chook fields the inspector shows, through the private bool properties at the end. The
 * fields marked OnValueChanged call SetDescription when they are edited in the inspector.
 */
using System;
using Sirenix.OdinInspector;

[Serializable]
public class MissionRewards
{
	public enum RewardType
	{
		Cash,
		BuildingUnlock,
		LegendaryChook
	}

	[PropertyTooltip("What this Mission should reward the player.")]
	[OnValueChanged("SetDescription")]
	public RewardType Type;

	[PropertyTooltip("The Building this Mission should unlock.")]
	[ShowIf("RewardBuilding", true)]
	[OnValueChanged("SetDescription")]
	[ValueDropdown("BaseBuildings")]
	public int BuildingID;

	[PropertyTooltip("The amount of cash this Mission should reward.")]
	[ShowIf("RewardCash", true)]
	[OnValueChanged("SetDescription")]
	public int CashReward;

	[PropertyTooltip("The Legendary Chook this Mission should unlock.")]
	[ShowIf("RewardLegendChook", true)]
	[OnValueChanged("SetDescription")]
	[ValueDropdown("LegendaryChooks")]
	public int LegendaryChookID;

	[PropertyTooltip("Is this legendary chook an event only chook?")]
	[ShowIf("RewardLegendChook", true)]
	public bool IsEventChook;

	/// <summary>
	/// Clear this to write RewardDescription by hand.
	/// </summary>
	[PropertyTooltip("Should this Mission automatically describe the rewards? Only uncheck this if the description needs formatting")]
	[OnValueChanged("SetDescription")]
	public bool AutoDescription = true;

	[PropertyTooltip("A brief description of the Reward.")]
	public string RewardDescription;

	[PropertyTooltip("The actual steps the player had to do to unlock the legendary chook")]
	[ShowIf("RewardLegendChook", true)]
	public string ActualAchievementName;

	private void SetDescription()
	{
	}

	/// <summary>
	/// The empty setters ignore assignments. Each value comes from Type alone.
	/// </summary>
	private bool RewardCash
	{
		get
		{
			return Type == RewardType.Cash;
		}
		set
		{
		}
	}

	private bool RewardBuilding
	{
		get
		{
			return Type == RewardType.BuildingUnlock;
		}
		set
		{
		}
	}

	private bool RewardLegendChook
	{
		get
		{
			return Type == RewardType.LegendaryChook;
		}
		set
		{
		}
	}
}
