/*
 * Holds one resource a building gives, with an optional drain that lowers UsedAmount by one every
 * DrainTime seconds. UpdateDrainTimer is polled and recomputes the remaining countdown against
 * Time.time, draining when it reaches zero. The countdown is what gets saved, and LoadDrainTime
 * turns it back into an absolute deadline.
 */
using System;
using Sirenix.OdinInspector;
using UnityEngine;

[System.Serializable]
public class GiveClass
{
    public Building.GiveType Type;
    public int GiveAmount;
    [System.Runtime.Serialization.OptionalField(VersionAdded = 3)]
    public float FloatGiveAmount;
    public int UsedAmount;
    public int LevelAmount;
    [System.Runtime.Serialization.OptionalField(VersionAdded = 3)]
    public int MaxLevel;

    [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
    public bool DoesDrain;
    [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
    [ShowIf("DoesDrain")]
    public int RefillCost;

    [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
    [ShowIf("DoesDrain")]
    public float DrainTime;

    [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
    public float NextDrainTime;
    [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
    public float DrainTimeCountdown;

    public GiveClass()
    {

    }

    /// <summary>
    /// The runtime timer fields NextDrainTime and DrainTimeCountdown are not copied, so they start
    /// at zero.
    /// </summary>
    public GiveClass(GiveClass fromVals)
    {
        Type = fromVals.Type;
        GiveAmount = fromVals.GiveAmount;
        FloatGiveAmount = fromVals.FloatGiveAmount;
        MaxLevel = fromVals.MaxLevel;
        UsedAmount = fromVals.UsedAmount;
        LevelAmount = fromVals.LevelAmount;
        RefillCost = fromVals.RefillCost;
        DoesDrain = fromVals.DoesDrain;
        DrainTime = fromVals.DrainTime;
    }


    public void CalculateNextDrainTime()
    {
        NextDrainTime = Time.time + DrainTime;
    }

    public void UpdateDrainTimer()
    {
        // With nothing left to drain, the countdown stops updating and keeps its last value.
        if (UsedAmount <= 0)
        {
            return;
        }

        DrainTimeCountdown = NextDrainTime - Time.time;
        if (DrainTimeCountdown <= 0)
        {
            // At most one unit drains per call, however late the call is. For example, with
            // DrainTime 10 and a 25 second gap, only one unit drains, and the next deadline is set
            // 10 seconds after now.
            PerformDrain();
        }
    }

    public void PerformDrain()
    {
        UsedAmount -= 1;
        CalculateNextDrainTime();
    }

    /// <summary>
    /// Rebuilds the deadline from the saved remaining seconds. For example, a countdown of 4 loaded
    /// at time 100 gives a deadline of 104.
    /// </summary>
    public void LoadDrainTime()
    {
        NextDrainTime = Time.time + DrainTimeCountdown;
    }


}
