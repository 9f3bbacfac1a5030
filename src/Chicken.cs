using System;
using UnityEngine;

/// <summary>
/// One chicken slot of the farm; it counts for food, water, happiness and eggs only while
/// isAssigned.
/// </summary>
[System.Serializable]
public class Chicken
{
    public enum ChickenRarity { Normal, Rare, Golden, Legendary, Common }

    public bool isAssigned;
    public int ID;
    public ChickenRarity Rarity;
    public string Name;
    public ChickenBio myBio;

    public int AssignedCoopID;
    public int AssignedMaterialID;
    public bool isInCoop;
    public Vector3Class SavePosition;

    public int FoodNeeded;
    public int WaterNeeded;
    public int HappinessAffector;
    public float EggQuality;

    public float EggLayCountdown;
    public bool LayedEgg;
    // Time.time of the next egg, so only valid within one session (see LoadLayTime).
    private float nextLayTime;

    public Chicken()
    {

    }

    public Chicken(string name, int id, int coopID, ChickenRarity rarity, int foodNeeded, int waterNeeded, int happinessAffector, float eggQuality)
    {
        Name = name;
        ID = id;
        AssignedCoopID = coopID;
        Rarity = rarity;
        FoodNeeded = foodNeeded;
        WaterNeeded = waterNeeded;
        HappinessAffector = happinessAffector;
        EggQuality = eggQuality;
    }

    public void CalculateLayTime(float secondsPerEgg)
    {
        EggLayCountdown = secondsPerEgg;
        nextLayTime = Time.time + secondsPerEgg;
    }

    public void UpdateLayTime()
    {
        EggLayCountdown = nextLayTime - Time.time;
        if (EggLayCountdown <= 0)
        {
            LayedEgg = true;
        }
    }

    /// <summary>
    /// Resumes the saved countdown; a countdown that is used up or longer than a whole egg starts
    /// a new egg instead.
    /// </summary>
    public void LoadLayTime(float secondsPerEgg)
    {
        if (EggLayCountdown <= 0 || EggLayCountdown > secondsPerEgg)
        {
            EggLayCountdown = secondsPerEgg;
        }
        nextLayTime = Time.time + EggLayCountdown;
    }

    /// <summary>
    /// The inverse of ChickenSave.GrabChickenData.
    /// </summary>
    public void FromSave(ChickenSave save)
    {
        isAssigned = save.IsAssigned;
        ID = save.ID;
        Rarity = save.Rarity;
        Name = save.Name;
        myBio = save.Bio;
        AssignedCoopID = save.CoopID;
        AssignedMaterialID = save.MatID;
        isInCoop = save.InCoop;
        EggLayCountdown = save.EggLayC;
        SavePosition = save.SavePos;
        FoodNeeded = save.FoodNeeded;
        WaterNeeded = save.WaterNeeded;
        HappinessAffector = save.HappAffector;
        EggQuality = save.Quality;
    }
}
