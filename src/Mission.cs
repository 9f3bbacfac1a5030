/*
 * Serializable definition of one mission, laid out as a table in the inspector. It holds the
 * mission's identity and tier, its unlock, ready and completed flags, the requirements to meet,
 * optional secondary requirements, the rewards and an optional achievement ID.
 */
using System;
using Sirenix.OdinInspector;

[Serializable]
public class Mission
{
	[PropertyTooltip("The ID of the Mission, set automatically.")]
	[TableColumnWidth(25, true)]
	public int ID;

	[PropertyTooltip("The Name of the Mission, this should state how to complete it.")]
	[TableColumnWidth(300, true)]
	public string Name;

	[PropertyTooltip("The tier of this Mission")]
	[TableColumnWidth(25, true)]
	public int Tier;

	[PropertyTooltip("Is this Mission unlocked(visible to the player)?")]
	[TableColumnWidth(75, true)]
	public bool Unlocked;

	/// <summary>
	/// Shown only when the mission starts locked. It names the mission whose completion unlocks
	/// this one.
	/// </summary>
	[PropertyTooltip("The ID of the Mission the player must complete to unlock this Mission.")]
	[TableColumnWidth(75, true)]
	[HideIf("Unlocked", true)]
	public int UnlockID;

	[PropertyTooltip("Is this Mission ready for the player to turn in?")]
	[TableColumnWidth(50, true)]
	public bool Ready;

	[PropertyTooltip("Has this Mission been completed?")]
	[TableColumnWidth(75, true)]
	public bool Completed;

	public bool HasSteamAchievement;

	[ShowIf("HasSteamAchievement", true)]
	public string SteamAchievementID;

	[TableColumnWidth(300, true)]
	public MissionRequirements Requirements;

	public bool HasSecondaryRequirements;

	/// <summary>
	/// Shown only when HasSecondaryRequirements is set.
	/// </summary>
	[ShowIf("HasSecondaryRequirements", true)]
	public MissionRequirements SecondaryRequirements;

	[TableColumnWidth(350, true)]
	public MissionRewards Rewards;
}
