global using BuildingCategory = Building.BCategory;
using System;
using UnityEngine;

/// <summary>
/// One building: a base definition in GameController.BaseBuildings, or a placed copy of it in a
/// GameController.Buildings slot (ID -1 marks an empty slot).
/// </summary>
[System.Serializable]
public class Building
{
    public enum GiveType { Nothing, Space, Food, Water, Happiness, EggStorage, EggQuality, Incubation, Drones }
    public enum BCategory { Production, Fun, Decoration, Path }

    public string Name;
    public string PublicFacingName;
    public int ID = -1;
    public int BaseBuildingID;
    public int PrefabPointID;
    public BCategory Category;
    public AIInteractionEnum aiHelperTyper;
    public string[] chickenBios;

    public bool Unlocked;
    public int RequiredFarmLevel;
    public bool OneOf;
    public int Amount;
    public int BaseCost;
    public float CostIncreaser;
    public int CurrCost;

    public int CurrLevel = 1;
    public int MaxLevel = 1;
    public int LevelBaseCost;
    public float LevelCostIncreaser;
    public int LevelCurrCost;

    public GiveClass[] Gives;
    public bool GiveMaxLevelBonus;
    public GiveClass MaxLevelBonus;
    public MultiClass Multiplier = new MultiClass();

    public bool ShouldUpdate;
    public int IncEggID = -1;
    public Vector3Class buildingPosition;
    public Vector3Class buildingRotation;

    public bool AtMaxLevel { get { return CurrLevel >= MaxLevel; } }

    public Building()
    {

    }

    /// <summary>
    /// Fills this slot from a base definition; gives and multiplier are copied, so the base is
    /// never changed by the placed building.
    /// </summary>
    public void SetToDefault(Building baseBuilding)
    {
        Name = baseBuilding.Name;
        PublicFacingName = baseBuilding.PublicFacingName;
        BaseBuildingID = baseBuilding.ID;
        PrefabPointID = baseBuilding.PrefabPointID;
        Category = baseBuilding.Category;
        aiHelperTyper = baseBuilding.aiHelperTyper;
        chickenBios = baseBuilding.chickenBios;
        Unlocked = baseBuilding.Unlocked;
        RequiredFarmLevel = baseBuilding.RequiredFarmLevel;
        OneOf = baseBuilding.OneOf;
        BaseCost = baseBuilding.BaseCost;
        CostIncreaser = baseBuilding.CostIncreaser;
        CurrCost = baseBuilding.CurrCost;
        MaxLevel = baseBuilding.MaxLevel;
        LevelBaseCost = baseBuilding.LevelBaseCost;
        LevelCostIncreaser = baseBuilding.LevelCostIncreaser;
        GiveMaxLevelBonus = baseBuilding.GiveMaxLevelBonus;
        MaxLevelBonus = baseBuilding.MaxLevelBonus;

        Gives = new GiveClass[baseBuilding.Gives == null ? 0 : baseBuilding.Gives.Length];
        for (int i = 0; i < Gives.Length; i++)
        {
            Gives[i] = new GiveClass(baseBuilding.Gives[i]);
        }
        Multiplier = new MultiClass(baseBuilding.Multiplier);
        Multiplier.MultiAmount = 0;
        Multiplier.MultiCurrCost = Multiplier.MultiBaseCost;

        CurrLevel = 1;
        IncEggID = -1;
        // Only draining buildings and egg stores are watched (refill and collect alerts).
        ShouldUpdate = DoesDrain() || DoesGive(GiveType.EggStorage);
        CalcLevelCost();
    }

    /// <summary>
    /// The inverse of BuildingSave.GrabBuildingData: the base definition brought back to the saved
    /// level and multiplier, with the saved stock, drain countdowns, name and placement.
    /// </summary>
    public void FromSave(BuildingSave save, Building baseBuilding)
    {
        SetToDefault(baseBuilding);
        ID = save.ID;
        BaseBuildingID = save.BaseBuildingID;
        PublicFacingName = save.Name;

        for (int i = 1; i < save.Level; i++)
        {
            LevelUp();
        }
        CalcLevelCost();

        for (int i = 0; i < save.MultiAmount; i++)
        {
            IncreaseMulti();
        }

        for (int i = 0; i < save.Gives.Length; i++)
        {
            Gives[i].UsedAmount = save.Gives[i].UsedAmount;
            Gives[i].DrainTimeCountdown = save.Gives[i].DrainCountDown;
            if (Gives[i].DoesDrain)
                Gives[i].LoadDrainTime();
        }

        buildingPosition = save.Position;
        buildingRotation = save.Rotation;
    }

    /// <summary>
    /// Turns the slot back into an empty one, as a new Building is.
    /// </summary>
    public void ResetEverything()
    {
        SetToDefault(new Building());
        ID = -1;
        Gives = null;
        ShouldUpdate = false;
        PublicFacingName = null;
        buildingPosition = null;
        buildingRotation = null;
    }

    /// <summary>
    /// The shop price rises by CostIncreaser times the base cost for every one already bought, so
    /// it depends only on Amount.
    /// </summary>
    public void CalcBaseCurrCost()
    {
        CurrCost = Mathf.RoundToInt(BaseCost * (1 + CostIncreaser * Amount));
    }

    /// <summary>
    /// Price of the next level: LevelBaseCost times LevelCostIncreaser for each level reached.
    /// </summary>
    public void CalcLevelCost()
    {
        LevelCurrCost = Mathf.RoundToInt(LevelBaseCost * LevelCostIncreaser * CurrLevel);
    }

    /// <summary>
    /// Every give grows by its LevelAmount until its own MaxLevel (0 follows the building's), and
    /// the max-level bonus is added when the building reaches its last level.
    /// </summary>
    public void LevelUp()
    {
        if (AtMaxLevel)
            return;

        CurrLevel++;
        for (int i = 0; i < Gives.Length; i++)
        {
            if (Gives[i].MaxLevel != 0 && CurrLevel > Gives[i].MaxLevel)
                continue;

            // Gives with only a float amount (such as egg quality) grow in their float amount.
            if (Gives[i].GiveAmount == 0 && Gives[i].FloatGiveAmount > 0)
                Gives[i].FloatGiveAmount += Gives[i].LevelAmount;
            else
                Gives[i].GiveAmount += Gives[i].LevelAmount;
        }

        if (AtMaxLevel && GiveMaxLevelBonus)
        {
            GiveClass bonusTo = GrabGiveClass(MaxLevelBonus.Type);
            if (bonusTo == null)
            {
                Array.Resize(ref Gives, Gives.Length + 1);
                Gives[Gives.Length - 1] = new GiveClass(MaxLevelBonus);
            }
            else
            {
                bonusTo.GiveAmount += MaxLevelBonus.GiveAmount;
                bonusTo.FloatGiveAmount += MaxLevelBonus.FloatGiveAmount;
            }
        }
    }

    public void IncreaseMulti()
    {
        Multiplier.MultiAmount++;
        Multiplier.Multi += Multiplier.MultiIncreaseAmount;
        Multiplier.MultiCurrCost = Multiplier.MultiBaseCost * (Multiplier.MultiAmount + 1);
    }

    public GiveClass GrabGiveClass(GiveType type)
    {
        if (Gives == null)
            return null;

        for (int i = 0; i < Gives.Length; i++)
        {
            if (Gives[i].Type == type)
                return Gives[i];
        }
        return null;
    }

    public bool DoesGive(GiveType type)
    {
        return GrabGiveClass(type) != null;
    }

    public int GiveAmountOf(GiveType type)
    {
        GiveClass give = GrabGiveClass(type);
        return give == null ? 0 : give.GiveAmount;
    }

    public float GiveAmountOfFloat(GiveType type)
    {
        GiveClass give = GrabGiveClass(type);
        return give == null ? 0 : give.FloatGiveAmount;
    }

    public int LevelAmountOf(GiveType type)
    {
        GiveClass give = GrabGiveClass(type);
        return give == null ? 0 : give.LevelAmount;
    }

    public int UsedAmountOf(GiveType type)
    {
        GiveClass give = GrabGiveClass(type);
        return give == null ? 0 : give.UsedAmount;
    }

    public int FreeAmountOf(GiveType type)
    {
        return GiveAmountOf(type) - UsedAmountOf(type);
    }

    public bool CompletelyFilled(GiveType type)
    {
        return UsedAmountOf(type) >= GiveAmountOf(type);
    }

    public void UpdateUsedAmount(int amount, GiveType type)
    {
        GrabGiveClass(type).UsedAmount += amount;
    }

    public void ResetUsedAmount(GiveType type)
    {
        GrabGiveClass(type).UsedAmount = 0;
    }

    /// <summary>
    /// Fills the give up to its amount; a draining give starts a fresh drain interval.
    /// </summary>
    public void RefillUsedAmount(GiveType type)
    {
        GiveClass give = GrabGiveClass(type);
        give.UsedAmount = give.GiveAmount;
        if (give.DoesDrain)
            give.CalculateNextDrainTime();
    }

    public GiveClass DrainingClass()
    {
        if (Gives == null)
            return null;

        for (int i = 0; i < Gives.Length; i++)
        {
            if (Gives[i].DoesDrain)
                return Gives[i];
        }
        return null;
    }

    public bool DoesDrain()
    {
        return DrainingClass() != null;
    }

    public bool CompletelyDrained()
    {
        return DrainingClass().UsedAmount <= 0;
    }

    /// <summary>
    /// A new draining building starts full, with its first drain one DrainTime away.
    /// </summary>
    public void StartDrains()
    {
        for (int i = 0; i < Gives.Length; i++)
        {
            if (!Gives[i].DoesDrain)
                continue;
            Gives[i].UsedAmount = Gives[i].GiveAmount;
            Gives[i].CalculateNextDrainTime();
        }
    }

    public void UpdateDrains()
    {
        for (int i = 0; i < Gives.Length; i++)
        {
            if (Gives[i].DoesDrain)
                Gives[i].UpdateDrainTimer();
        }
    }
}
