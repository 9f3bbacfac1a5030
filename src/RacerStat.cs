/*
 * Serializable level and XP record for a racer, starting at level 1; the copy constructor
 * duplicates all three values.
 */
using System;

[Serializable]
public class RacerStat
{
    public RacerStat()
    {
    }

    public RacerStat(RacerStat _racerStat)
    {
        Level = _racerStat.Level;
        CurrentXP = _racerStat.CurrentXP;
        NeededXP = _racerStat.NeededXP;
    }

    public int Level = 1;

    public uint CurrentXP;
    public uint NeededXP;
}
