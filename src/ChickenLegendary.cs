using System;
using UnityEngine;

/// <summary>
/// A legendary chicken: unlocked through PlayerPrefs (UnlockString), it lives outside the Chickens
/// slots with its own prefab and gives the farm its legend effect. Its ID is its index in
/// ChickenHandler.LegendaryChooks.
/// </summary>
[System.Serializable]
public class ChickenLegendary : Chicken
{
    public enum eventType { None, Halloween }

    [System.Serializable]
    public class legendEffect
    {
        public enum effectType { ChookSpeed, LaySpeedCap, HappinessCap, OfflineEarningCap, BuildingUnlock }

        public effectType EffectType;
        public float EffectAmount;
        public bool Passive;
        public int BuildingToUnlockID;
        public string BuildingToUnlockName;
    }

    public legendEffect LegendEffect;
    public string UnlockString;
    public bool Unlocked;
    public bool IsAvailable;

    public GameObject Prefab;
    public GameObject InScene;
    public Sprite RenderSprite;

    public void OnStart()
    {
        Rarity = ChickenRarity.Legendary;
    }
}
