using System;
using UnityEngine;

/// <summary>
/// A training-centre racer slot (ChickenID -1 when no chicken is assigned) with its stats and
/// stamina. Stats level up to MaxLevel; the XP a level needs grows with the level.
/// </summary>
[Serializable]
public class ChickenRacer
{
    public enum Stat { Running, Jumping, Swimming, Flapping }

    public const int MaxLevel = 50;
    const int XPPerLevel = 20;
    const int StartingStamina = 100;

    public int ID = -1;
    public int ChickenID = -1;
    public int Stamina;

    public RacerStat Running = NewStat();
    public RacerStat Jumping = NewStat();
    public RacerStat Swimming = NewStat();
    public RacerStat Flapping = NewStat();

    public ChickenRacer()
    {
    }

    public ChickenRacer(ChickenRacer fromRacer)
    {
        ID = fromRacer.ID;
        ChickenID = fromRacer.ChickenID;
        Stamina = fromRacer.Stamina;
        Running = new RacerStat(fromRacer.Running);
        Jumping = new RacerStat(fromRacer.Jumping);
        Swimming = new RacerStat(fromRacer.Swimming);
        Flapping = new RacerStat(fromRacer.Flapping);
    }

    /// <summary>
    /// Makes this slot a fresh level 1 racer for the chicken.
    /// </summary>
    public void AssignToChicken(int chickenID, int racerSlot)
    {
        ChickenID = chickenID;
        ID = racerSlot;
        Stamina = StartingStamina;
        Running = NewStat();
        Jumping = NewStat();
        Swimming = NewStat();
        Flapping = NewStat();
    }

    static RacerStat NewStat()
    {
        RacerStat stat = new RacerStat();
        stat.NeededXP = XPPerLevel;
        return stat;
    }

    RacerStat GetStat(Stat stat)
    {
        switch (stat)
        {
            case Stat.Running:
                return Running;
            case Stat.Jumping:
                return Jumping;
            case Stat.Swimming:
                return Swimming;
            default:
                return Flapping;
        }
    }

    /// <summary>
    /// XP needed to go from this level to the next: XPPerLevel times the level.
    /// </summary>
    public uint HowMuchXPNeededAtLevel(RacerStat stat, int level)
    {
        return (uint)(XPPerLevel * level);
    }

    /// <summary>
    /// Total XP needed to gain that many levels from the stat's current level.
    /// </summary>
    public uint HowMuchXPNeededForLevels(RacerStat stat, int levels)
    {
        uint total = 0;
        for (int i = 0; i < levels; i++)
        {
            total += HowMuchXPNeededAtLevel(stat, stat.Level + i);
        }
        return total;
    }

    /// <summary>
    /// How many levels the stat would gain from the XP (never past MaxLevel), and the XP left
    /// over after the last level-up.
    /// </summary>
    public int HowManyLevels(RacerStat stat, uint gainedXP, out uint leftOverXP)
    {
        int level = stat.Level;
        uint needed = stat.NeededXP;
        leftOverXP = stat.CurrentXP + gainedXP;
        while (level < MaxLevel && leftOverXP >= needed)
        {
            leftOverXP -= needed;
            level++;
            needed = HowMuchXPNeededAtLevel(stat, level);
        }
        return level - stat.Level;
    }

    /// <summary>
    /// Adds the XP and levels the stat up; a stat at MaxLevel keeps a full bar.
    /// </summary>
    public void UpdateXP(Stat stat, uint amount)
    {
        RacerStat racerStat = GetStat(stat);
        uint leftOverXP;
        racerStat.Level += HowManyLevels(racerStat, amount, out leftOverXP);
        racerStat.NeededXP = HowMuchXPNeededAtLevel(racerStat, racerStat.Level);
        racerStat.CurrentXP = racerStat.Level >= MaxLevel ? racerStat.NeededXP : leftOverXP;
    }
}
