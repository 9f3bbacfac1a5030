/*
 * Polls the farm's counters every CheckRate seconds and marks each unlocked, unfinished mission of
 * an open tier as ready once its requirements reach their needed amounts. CompleteMission is the
 * only path from ready to completed: it pays the reward, sets any Steam achievement, unlocks the
 * missions whose UnlockID names it, then checks again. FirstPlaySetUp and LoadData both end in
 * UnlockTier, which checks every mission, so each set-up or load is followed by a recount of the
 * tier badges and a redraw of the panel text for SelectedTier. Each change to a mission's flags is
 * copied to the same index of MissionSaves through SaveMission.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

/// <summary>
/// Keeps every mission's progress from the farm's counters. A mission of an unlocked tier whose
/// requirements are met becomes ready; turning it in pays its reward once and unlocks the missions
/// that wait for it. MissionSaves mirrors the missions' flags in the same order, for the save.
/// </summary>
public class MissionsHandler : MonoBehaviour
{
    public GameController gameController;
    public ChickenHandler chickenHandler;
    public FarmBoundsHandler farmBoundsHandler;

    public List<Mission> AllMissions;
    public Tier[] Tiers;
    /// <summary>
    /// SaveMission uses one index for both this array and AllMissions, so the array must be at
    /// least as long as AllMissions.
    /// </summary>
    public MissionSave[] MissionSaves;
    /// <summary>
    /// CompleteMission adds one to this. LoadData recounts it from the loaded flags, and
    /// FirstPlaySetUp sets it to zero.
    /// </summary>
    public int CompletedMissionAmount;

    /// <summary>
    /// These are seconds between polls. At 0.5, a requirement met just after a check shows as ready
    /// up to half a second later.
    /// </summary>
    public float CheckRate = 0.5f;
    /// <summary>
    /// This starts at 0, so the first Update checks at once.
    /// </summary>
    float nextCheck;

    [Header("Missions UI")]
    public GameObject MissionsPanel;
    public TextMeshProUGUI MissionsText;
    /// <summary>
    /// SelectTier only accepts unlocked tiers. The panel lists only the missions of this tier.
    /// </summary>
    public int SelectedTier;

    [Header("Legendary Arrival")]
    public GameObject LegendUIObject;
    public Animator LegendUIAnimator;
    public Vector3 LegendCameraOffset;
    public float LegendArrivalTime = 4f;

    void Awake()
    {
        // Made here so the loader can pad an older save to this length.
        MissionSaves = new MissionSave[AllMissions.Count];
        for (int i = 0; i < AllMissions.Count; i++)
        {
            MissionSaves[i] = new MissionSave();
            // At this point the flags are the ones set in the inspector.
            SaveMission(i);
        }
    }

    void Update()
    {
        if (Time.time < nextCheck)
            return;

        nextCheck = Time.time + CheckRate;
        CheckMissions();
    }

    public void CheckMissions()
    {
        for (int i = 0; i < AllMissions.Count; i++)
        {
            Mission mission = AllMissions[i];
            // Missions skipped here get no refresh of CurrentProgress, so their panel figures stay
            // as they were.
            if (!mission.Unlocked || mission.Completed || !TierUnlocked(mission.Tier))
                continue;

            bool met = RequirementMet(mission.Requirements);
            if (mission.HasSecondaryRequirements)
                met = RequirementMet(mission.SecondaryRequirements) && met;

            // This is the only place that sets Ready. A mission whose progress later falls back
            // below the amount stays ready until it is turned in or its flags are reset by
            // FirstPlaySetUp or LoadData.
            if (met && !mission.Ready)
            {
                mission.Ready = true;
                SaveMission(i);
            }
        }

        // This runs on every poll, even when no flag changed, so tier lists and panel text are
        // rebuilt each time.
        UpdateTiers();
    }

    bool RequirementMet(MissionRequirements requirements)
    {
        // Storing the progress is a side effect the panel relies on for its "x/y" figure. For
        // example, progress 12 against NeededAmount 10 is met.
        requirements.CurrentProgress = CurrentProgress(requirements);
        return requirements.CurrentProgress >= requirements.NeededAmount;
    }

    /// <summary>
    /// Races are run in the training centre and their wins are not kept on the farm, so race
    /// missions keep the progress they have.
    /// </summary>
    int CurrentProgress(MissionRequirements requirements)
    {
        switch (requirements.Type)
        {
            case MissionRequirements.MissionType.ChickenAmount:
                if (requirements.AllChickenRarities)
                    return chickenHandler.ChickenAmountTotal;
                return chickenHandler.RetrieveChickenAmount(requirements.ChickenRarity);
            case MissionRequirements.MissionType.FarmLevel:
                return farmBoundsHandler.CurrentFarmLevel;
            case MissionRequirements.MissionType.BuildingAmount:
                if (!requirements.MultipleBuildings)
                    return gameController.BaseBuildings[requirements.BuildingID].Amount;

                // With several buildings the progress is how many of them have their amount.
                int buildingsDone = 0;
                // Each entry also gets its own CurrentAmount and Completed for display. For
                // example, needs of 2, 1 and 5 against amounts 3, 1 and 0 give 2, so the
                // requirement's NeededAmount counts buildings, and here 3 means all of them.
                for (int i = 0; i < requirements.BuildingIDs.Length; i++)
                {
                    requirements.BuildingIDs[i].CurrentAmount = gameController.BaseBuildings[requirements.BuildingIDs[i].BuildingID].Amount;
                    requirements.BuildingIDs[i].Completed = requirements.BuildingIDs[i].CurrentAmount >= requirements.BuildingIDs[i].NeededAmount;
                    if (requirements.BuildingIDs[i].Completed)
                        buildingsDone++;
                }
                return buildingsDone;
            case MissionRequirements.MissionType.EggsSold:
                return gameController.TotalEggsSold;
            case MissionRequirements.MissionType.HappinessAmount:
                return gameController.CurrentOverallHappiness;
            case MissionRequirements.MissionType.ResourceAmount:
                if (requirements.AllResources)
                    return gameController.AvaliableSpace + gameController.CurrentFoodAvaliable + gameController.CurrentWaterAvaliable;
                if (requirements.ResourceType == Building.GiveType.Space)
                    return gameController.AvaliableSpace;
                if (requirements.ResourceType == Building.GiveType.Food)
                    return gameController.CurrentFoodAvaliable;
                // Any resource type other than Space or Food is read as water.
                return gameController.CurrentWaterAvaliable;
            case MissionRequirements.MissionType.MaxUpgradeAmount:
                return gameController.TotalMaxUpgrades;
            case MissionRequirements.MissionType.PumpkinSmashScore:
                return requirements.AllTimeScore ? gameController.TotalPumpkinSmashScore : gameController.LastPumpkinSmashScore;
            case MissionRequirements.MissionType.OtherMissionsCompleted:
                int missionsDone = 0;
                for (int i = 0; i < AllMissions.Count; i++)
                {
                    // The loop runs over missions, so an ID listed twice in OtherMissionIDs still
                    // counts once. A null OtherMissionIDs makes Array.IndexOf throw.
                    if (AllMissions[i].Completed && System.Array.IndexOf(requirements.OtherMissionIDs, AllMissions[i].ID) >= 0)
                        missionsDone++;
                }
                return missionsDone;
            case MissionRequirements.MissionType.HalloweenGhosts:
                return gameController.Halloween_GhostsDestroyed;
        }
        return requirements.CurrentProgress;
    }

    /// <summary>
    /// Turns in a ready mission (the mission's button in the missions panel).
    /// </summary>
    public void CompleteMission(int missionID)
    {
        // Missions are found by ID, not by position. An unknown ID, a mission that is not ready or
        // one already done returns here, so extra clicks pay nothing.
        int index = AllMissions.FindIndex(m => m.ID == missionID);
        if (index < 0 || !AllMissions[index].Ready || AllMissions[index].Completed)
            return;

        Mission mission = AllMissions[index];
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);

        // The flags are flipped and saved before the reward is paid.
        mission.Ready = false;
        mission.Completed = true;
        CompletedMissionAmount++;
        SaveMission(index);

        GiveReward(mission.Rewards);

        if (mission.HasSteamAchievement)
            SteamAchievementHelper.Instance.SetAchievement(mission.SteamAchievementID);

        // Every locked mission whose UnlockID matches is opened, so one mission can unlock
        // several. A chain opens one step per completion.
        for (int i = 0; i < AllMissions.Count; i++)
        {
            if (!AllMissions[i].Unlocked && AllMissions[i].UnlockID == mission.ID)
            {
                AllMissions[i].Unlocked = true;
                SaveMission(i);
            }
        }

        // This lets a newly unlocked mission whose requirements are already met turn ready at
        // once, without waiting for the next poll.
        CheckMissions();
    }

    void GiveReward(MissionRewards rewards)
    {
        // Reward types not handled here pay nothing.
        switch (rewards.Type)
        {
            case MissionRewards.RewardType.Cash:
                gameController.AddCash(rewards.CashReward);
                break;
            case MissionRewards.RewardType.BuildingUnlock:
                gameController.UnlockBuilding(rewards.BuildingID);
                break;
            case MissionRewards.RewardType.LegendaryChook:
                UnlockLegendary(rewards.LegendaryChookID);
                break;
        }
    }

    /// <summary>
    /// The legendary is kept unlocked in PlayerPrefs, joins the farm as a load would place it, and
    /// arrives with the legendary camera and banner.
    /// </summary>
    void UnlockLegendary(int legendaryID)
    {
        ChickenLegendary legend = chickenHandler.LegendaryChooks[legendaryID];
        // An already unlocked legendary is neither spawned nor counted again.
        if (legend.Unlocked)
            return;

        legend.Unlocked = true;
        PlayerPrefs.SetInt(legend.UnlockString, 1);
        legend.OnStart();

        // The legendary spawns at the centre of the current farm bounds.
        legend.InScene = Instantiate(legend.Prefab, farmBoundsHandler.CurrentFarmBounds.center, Quaternion.identity);
        ChickenAI legendAI = legend.InScene.GetComponent<ChickenAI>();
        legendAI.startState = SpawnState.instance;
        legendAI.EndSpawnState();
        legendAI.ThisChicken = legend;
        legend.InScene.transform.parent = AIManager.AIManagerTransform();
        AIManager.AddChickenToFarm(legendAI);

        // The counter, the chicken menu and the legendary effects are updated before the camera is
        // switched.
        chickenHandler.ChickenAmountLegendary++;
        chickenHandler.chickenMenu.AddChicken(legend);
        gameController.CalcLegendaryEffects();

        gameController.SwitchLegendaryCamera(true, legend.InScene.transform, legend.InScene.transform.position + LegendCameraOffset, LegendArrivalTime, legendAI);
    }

    /// <summary>
    /// Tiers open with the farm level: a tier's number is the level it needs.
    /// </summary>
    public void UnlockTier(int farmLevel)
    {
        for (int i = 0; i < Tiers.Length; i++)
        {
            // For example, farm level 2 opens tiers numbered 0, 1 and 2. This method never closes
            // a tier; only FirstPlaySetUp clears them.
            if (Tiers[i].TierNumber <= farmLevel)
                Tiers[i].Unlocked = true;
        }

        CheckMissions();
    }

    bool TierUnlocked(int tierNumber)
    {
        for (int i = 0; i < Tiers.Length; i++)
        {
            if (Tiers[i].TierNumber == tierNumber)
                return Tiers[i].Unlocked;
        }
        // A tier number missing from Tiers counts as locked, so missions of that tier never
        // progress.
        return false;
    }

    void SaveMission(int index)
    {
        MissionSaves[index].ID = AllMissions[index].ID;
        MissionSaves[index].Unlocked = AllMissions[index].Unlocked;
        MissionSaves[index].Ready = AllMissions[index].Ready;
        MissionSaves[index].Completed = AllMissions[index].Completed;
    }

    /// <summary>
    /// A new farm: nothing ready or done, only the first tier open.
    /// </summary>
    public void FirstPlaySetUp()
    {
        for (int i = 0; i < AllMissions.Count; i++)
        {
            AllMissions[i].Ready = false;
            AllMissions[i].Completed = false;
            // Only the primary requirement's progress is zeroed. Unlocked is left as it is.
            AllMissions[i].Requirements.CurrentProgress = 0;
            SaveMission(i);
        }

        CompletedMissionAmount = 0;

        for (int i = 0; i < Tiers.Length; i++)
            Tiers[i].Unlocked = false;

        // This opens only the tiers numbered 0 or below.
        UnlockTier(0);
    }

    public void LoadData(UserData data)
    {
        MissionSave[] saves = data.iUser.missionSaves;
        CompletedMissionAmount = 0;

        for (int i = 0; i < AllMissions.Count; i++)
        {
            // Matching by ID lets saves from a reordered or older mission list still apply. A
            // mission with no save keeps its current flags, and with duplicate IDs the first save
            // wins.
            for (int s = 0; s < saves.Length; s++)
            {
                if (saves[s].ID != AllMissions[i].ID)
                    continue;

                AllMissions[i].Unlocked = saves[s].Unlocked;
                AllMissions[i].Ready = saves[s].Ready;
                AllMissions[i].Completed = saves[s].Completed;
                break;
            }

            if (AllMissions[i].Completed)
                CompletedMissionAmount++;

            SaveMission(i);
        }

        // This opens the tiers for the saved farm level, then checks every mission.
        UnlockTier(data.iUser.farmBoundsLevel);
    }

    /// <summary>
    /// Fills each tier's mission lists and ready count, then the missions panel.
    /// </summary>
    void UpdateTiers()
    {
        for (int t = 0; t < Tiers.Length; t++)
        {
            // The lists are replaced on every poll, so nothing should keep a reference to the old
            // ones.
            Tiers[t].InProgressMissionIDs = new List<int>();
            Tiers[t].CompletedMissionIDs = new List<int>();
            Tiers[t].ReadyAmount = 0;

            for (int i = 0; i < AllMissions.Count; i++)
            {
                // Locked missions appear in neither list.
                if (AllMissions[i].Tier != Tiers[t].TierNumber || !AllMissions[i].Unlocked)
                    continue;

                if (AllMissions[i].Completed)
                    Tiers[t].CompletedMissionIDs.Add(AllMissions[i].ID);
                else
                    Tiers[t].InProgressMissionIDs.Add(AllMissions[i].ID);

                if (AllMissions[i].Ready)
                    Tiers[t].ReadyAmount++;
            }

            // The badge shows only for an open tier that has at least one ready mission.
            Tiers[t].ReadyUI.SetActive(Tiers[t].Unlocked && Tiers[t].ReadyAmount > 0);
        }

        UpdateMissionsUI();
    }

    void UpdateMissionsUI()
    {
        System.Text.StringBuilder text = new System.Text.StringBuilder();

        for (int i = 0; i < AllMissions.Count; i++)
        {
            Mission mission = AllMissions[i];
            if (mission.Tier != SelectedTier || !mission.Unlocked)
                continue;

            // Completed takes precedence over ready, which takes precedence over progress. Only
            // the primary requirement's progress is shown, for example "3. Name - 4/10 - reward".
            string state = mission.Completed ? "Done" : mission.Ready ? "Ready!" : mission.Requirements.CurrentProgress + "/" + mission.Requirements.NeededAmount;
            text.AppendLine(mission.ID + ". " + mission.Name + " - " + state + " - " + mission.Rewards.RewardDescription);
        }

        MissionsText.text = text.ToString();
    }

    public void SelectTier(int tierNumber)
    {
        // A request for a locked tier leaves the selection and the text unchanged.
        if (!TierUnlocked(tierNumber))
            return;

        SelectedTier = tierNumber;
        UpdateMissionsUI();
    }

    public void ToggleMissionsPanel()
    {
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        MissionsPanel.SetActive(!MissionsPanel.activeSelf);
        // The check runs on both opening and closing, so the panel text is fresh when it appears.
        CheckMissions();
    }
}
