/*
 * Describes what a mission measures. Type picks the metric, NeededAmount is the target and
 * CurrentProgress is the progress so far. Fields that only apply to some types are shown or hidden
 * in the inspector through ShowIf, which is tied to the private bool properties further down.
 * CurrentProgressPercentage turns progress into a fraction for display.
 */
using System;
using Sirenix.OdinInspector;

[Serializable]
public class MissionRequirements
{
	public enum MissionType
	{
		ChickenAmount,
		FarmLevel,
		BuildingAmount,
		EggsSold,
		HappinessAmount,
		ResourceAmount,
		MaxUpgradeAmount,
		RaceWonSpecific,
		RaceWonAmount,
		PumpkinSmashScore,
		OtherMissionsCompleted,
		HalloweenGhosts
	}

	[Serializable]
	public struct BuildingIDMutlis
	{
		/// <summary>
		/// Hidden list of the choices offered by the BuildingID dropdown.
		/// </summary>
		[UnityEngine.HideInInspector]
		public ValueDropdownList<int> BaseBuildings;

		[ValueDropdown("BaseBuildings")]
		public int BuildingID;

		public int NeededAmount;

		[ReadOnly]
		public int CurrentAmount;

		public bool Completed;
	}

	[PropertyTooltip("What this Mission needs to monitor for completion.")]
	public MissionType Type;

	/// <summary>
	/// When this is set, ChickenRarity is hidden, because TypeChickenAmountSpecificRarity becomes
	/// false.
	/// </summary>
	[PropertyTooltip("Should this Mission count all Chickens, regardless of Rarity?")]
	[ShowIf("TypeChickenAmount", true)]
	public bool AllChickenRarities;

	[PropertyTooltip("The Chicken Rarity this Mission will count.")]
	[ShowIf("TypeChickenAmountSpecificRarity", true)]
	public Chicken.ChickenRarity ChickenRarity;

	/// <summary>
	/// Chooses between one BuildingID and the BuildingIDs array. Only one of the two is shown at a
	/// time.
	/// </summary>
	[ShowIf("TypeBuildingAmount", true)]
	public bool MultipleBuildings;

	[PropertyTooltip("The Building this Mission will count.")]
	[ShowIf("TypeBuildingAmountSolo", true)]
	[ValueDropdown("BaseBuildings")]
	public int BuildingID;

	[ShowIf("TypeBuildingAmountMultiple", true)]
	public BuildingIDMutlis[] BuildingIDs;

	[ShowIf("TypeResourceAmount", true)]
	public bool AllResources;

	[ShowIf("TypeResourceAmountSpecificResource", true)]
	public Building.GiveType ResourceType;

	[ShowIf("TypeRaceWonSpecific", true)]
	public int RaceID;

	[ShowIf("TypePumpkinSmashScore", true)]
	public bool AllTimeScore;

	[ShowIf("TypeOtherMissionsCompleted", true)]
	public int[] OtherMissionIDs;

	[PropertyTooltip("How much of the selected varaible the player needs to complete this Mission.")]
	public int NeededAmount;

	[PropertyTooltip("The player's current progress.")]
	[ReadOnly]
	public int CurrentProgress;

	/// <summary>
	/// The empty setters make assignments do nothing. The value always comes from Type and the
	/// related flags.
	/// </summary>
	private bool TypeChickenAmount
	{
		get
		{
			return Type == MissionType.ChickenAmount;
		}
		set
		{
		}
	}

	/// <summary>
	/// True only for chicken-count missions that do not count all rarities. Unlike the other type
	/// checks, it is public.
	/// </summary>
	public bool TypeChickenAmountSpecificRarity
	{
		get
		{
			if (TypeChickenAmount && !AllChickenRarities)
			{
				return true;
			}
			return false;
		}
		set
		{
		}
	}

	private bool TypeFarmLevel
	{
		get
		{
			return Type == MissionType.FarmLevel;
		}
		set
		{
		}
	}

	private bool TypeBuildingAmount
	{
		get
		{
			return Type == MissionType.BuildingAmount;
		}
		set
		{
		}
	}

	private bool TypeBuildingAmountSolo
	{
		get
		{
			return Type == MissionType.BuildingAmount && !MultipleBuildings;
		}
		set
		{
		}
	}

	private bool TypeBuildingAmountMultiple
	{
		get
		{
			return Type == MissionType.BuildingAmount && MultipleBuildings;
		}
		set
		{
		}
	}

	private bool TypeEggsSold
	{
		get
		{
			return Type == MissionType.EggsSold;
		}
		set
		{
		}
	}

	private bool TypeHappinessAmount
	{
		get
		{
			return Type == MissionType.HappinessAmount;
		}
		set
		{
		}
	}

	private bool TypeResourceAmount
	{
		get
		{
			return Type == MissionType.ResourceAmount;
		}
		set
		{
		}
	}

	private bool TypeResourceAmountSpecificResource
	{
		get
		{
			if (TypeResourceAmount && !AllResources)
			{
				return true;
			}
			return false;
		}
		set
		{
		}
	}

	private bool TypeMaxUpgradeAmount
	{
		get
		{
			return Type == MissionType.MaxUpgradeAmount;
		}
		set
		{
		}
	}

	private bool TypeRaceWonSpecific
	{
		get
		{
			return Type == MissionType.RaceWonSpecific;
		}
		set
		{
		}
	}

	/// <summary>
	/// Get-only forms of the same type checks.
	/// </summary>
	private bool TypeRaceWonAmount => Type == MissionType.RaceWonAmount;

	private bool TypePumpkinSmashScore => Type == MissionType.PumpkinSmashScore;

	private bool TypeOtherMissionsCompleted => Type == MissionType.OtherMissionsCompleted;

	/// <summary>
	/// Returns progress as a fraction. For example, needed 10 and progress 4 gives 0.4, and
	/// progress 12 is capped at 1. Progress of 0 or less is returned unchanged, so -3 gives -3.
	/// With NeededAmount of 0, any positive progress gives 1, so there is no division by zero.
	/// </summary>
	public float CurrentProgressPercentage()
	{
		float neededAmount = NeededAmount;
		float currentProgress = CurrentProgress;
		if (currentProgress <= 0f)
		{
			return currentProgress;
		}
		if (currentProgress >= neededAmount)
		{
			return 1f;
		}
		return currentProgress / neededAmount;
	}
}
