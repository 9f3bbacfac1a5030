/*
 * Holds a serializable snapshot of one chicken's state, filled by GrabChickenData copying each
 * field from a live Chicken, so it can be saved without the Chicken object.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class ChickenSave
{
    public bool IsAssigned;

    public int ID;
    public Chicken.ChickenRarity Rarity;

    public string Name;

    public ChickenBio Bio;

    public int CoopID;
    public int MatID;

    public bool InCoop;

    public float EggLayC;

    public Vector3Class SavePos;

    /// <summary>
    /// These fields are marked optional so data saved before they existed still deserializes,
    /// leaving them at 0.
    /// </summary>
    [OptionalField(VersionAdded = 2)] public int FoodNeeded;
    [OptionalField(VersionAdded = 2)] public int WaterNeeded;

[OptionalField(VersionAdded = 2)]
    public int HappAffector;
    [OptionalField(VersionAdded = 2)] public float Quality;

    /// <summary>
    /// Overwrites every field from the given chicken; passing null throws on the first read.
    /// </summary>
    public void GrabChickenData(Chicken fromChicken)
    {
        IsAssigned = fromChicken.isAssigned;
        ID = fromChicken.ID;
        Rarity = fromChicken.Rarity;
        Name = fromChicken.Name;
        Bio = fromChicken.myBio;
        CoopID = fromChicken.AssignedCoopID;
        MatID = fromChicken.AssignedMaterialID;
        InCoop = fromChicken.isInCoop;
        EggLayC = fromChicken.EggLayCountdown;
        SavePos = fromChicken.SavePosition;

        FoodNeeded = fromChicken.FoodNeeded;
        WaterNeeded = fromChicken.WaterNeeded;
        HappAffector = fromChicken.HappinessAffector;
        Quality = fromChicken.EggQuality;
    }
}
