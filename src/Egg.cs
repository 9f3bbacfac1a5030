using System;
using UnityEngine;

/// <summary>
/// An egg: the base eggs of ChickenHandler hold each rarity's settings and price, and an
/// IncubatingEggs slot holds a bought egg and its hatch timer.
/// </summary>
[System.Serializable]
public class Egg
{
    public Chicken.ChickenRarity EggRarity;

    public int BaseCost;
    public int CostPerRarityChicken;
    public int CostPerChicken;
    public int currentCost;

    public int FoodNeeded;
    public int WaterNeeded;
    public int HappinessNeeded;
    public int HappinessAffector;
    public float EggQuality;

    public float BaseHatchTime;
    public float HatchTimePerChicken;
    public float HatchTime;
    public float SavedHatchTime;

    public bool IsActive;
    public bool Hatched;
    public int EggID = -1;
    public int IncubatorID = -1;

    // Time.time the egg hatches at, so only valid within one session (see LoadHatchTime).
    private float hatchEndTime;

    public Egg()
    {

    }

    /// <summary>
    /// Copies the base egg's settings and makes this a new, active and unhatched egg.
    /// </summary>
    public void SetToDefault(Egg baseEgg)
    {
        EggRarity = baseEgg.EggRarity;
        BaseCost = baseEgg.BaseCost;
        CostPerRarityChicken = baseEgg.CostPerRarityChicken;
        CostPerChicken = baseEgg.CostPerChicken;
        currentCost = baseEgg.currentCost;
        FoodNeeded = baseEgg.FoodNeeded;
        WaterNeeded = baseEgg.WaterNeeded;
        HappinessNeeded = baseEgg.HappinessNeeded;
        HappinessAffector = baseEgg.HappinessAffector;
        EggQuality = baseEgg.EggQuality;
        BaseHatchTime = baseEgg.BaseHatchTime;
        HatchTimePerChicken = baseEgg.HatchTimePerChicken;

        IsActive = true;
        Hatched = false;
    }

    public void SetVariance(int food, int water, int happiness, float quality)
    {
        FoodNeeded += food;
        WaterNeeded += water;
        HappinessAffector += happiness;
        EggQuality += quality;
    }

    /// <summary>
    /// Every chicken of this rarity adds HatchTimePerChicken seconds, and the incubator multiplier
    /// divides the whole. For example 60 s base, 10 s per chicken, 3 chickens and a multiplier of 2
    /// hatch in 45 s.
    /// </summary>
    public void CalculateHatchTime(int chickensOfRarity, float incubatorMulti)
    {
        HatchTime = (BaseHatchTime + HatchTimePerChicken * chickensOfRarity) / incubatorMulti;
        hatchEndTime = Time.time + HatchTime;
    }

    /// <summary>
    /// Recalculates the hatch time (after an incubator upgrade) and keeps the share already
    /// incubated: an egg half way through stays half way through.
    /// </summary>
    public void UpdateCalculatedHatchTime(int chickensOfRarity, float incubatorMulti)
    {
        float remainingShare = (hatchEndTime - Time.time) / HatchTime;
        HatchTime = (BaseHatchTime + HatchTimePerChicken * chickensOfRarity) / incubatorMulti;
        hatchEndTime = Time.time + HatchTime * remainingShare;
    }

    public void UpdateHatchTimer()
    {
        if (Time.time >= hatchEndTime)
        {
            Hatched = true;
        }
    }

    public float RemainingHatchTime()
    {
        return Mathf.Max(0, hatchEndTime - Time.time);
    }

    public void SaveHatchTime()
    {
        SavedHatchTime = RemainingHatchTime();
    }

    public void LoadHatchTime()
    {
        hatchEndTime = Time.time + SavedHatchTime;
    }

    /// <summary>
    /// The price rises with the chickens (and eggs) of this rarity and with all of them.
    /// </summary>
    public void CalculateCurrentCost(int chickensOfRarity, int chickensTotal)
    {
        currentCost = BaseCost + CostPerRarityChicken * chickensOfRarity + CostPerChicken * chickensTotal;
    }
}
