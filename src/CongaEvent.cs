using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A conga line: the leader wanders and every other chicken follows the one ahead of it.
/// </summary>
public class CongaEvent : ChickenEventBase
{
    public static CongaEvent instance = new CongaEvent();

    public ChickenAI leader;

    private List<ChickenAI> line = new List<ChickenAI>();
    private float timeStart;

    public CongaEvent()
    {
        nameID = "CongaEvent";
    }

    protected override bool StartEvent()
    {
        List<ChickenAI> chosen = GetFreeChickens(Random.Range(3, 9));
        if (chosen.Count < 2)
        {
            return false;
        }
        line = chosen;
        leader = line[0];
        MakeGroup(line);
        timeStart = TimeOfDay.TotalTimeInSeconds;
        base.StartEvent();

        // The group and the line must be set before CongaState starts, as it asks for each buddy.
        for (int i = 0; i < line.Count; i++)
        {
            line[i].ChangeState(CongaState.instance);
        }
        return true;
    }

    public override void TickEvent()
    {
        if (TimeOfDay.TotalTimeInSeconds - timeStart > data.eventTime)
        {
            EndEvent();
        }
    }

    /// <summary>
    /// The chicken directly ahead in the line; null for the leader.
    /// </summary>
    public ChickenAI GetBuddy(ChickenAI ai)
    {
        int i = line.IndexOf(ai);
        return i > 0 ? line[i - 1] : null;
    }

    /// <summary>
    /// The chicken behind a leaver closes the gap. Losing the leader, or all but one, ends the
    /// line.
    /// </summary>
    public void UnRegisterAI(ChickenAI ai)
    {
        int i = line.IndexOf(ai);
        if (i < 0)
        {
            return;
        }
        line.RemoveAt(i);
        if (ai == leader)
        {
            leader = null;
        }
        else if (i < line.Count)
        {
            line[i].buddyChicken = GetBuddy(line[i]);
        }
        if (isActive && (leader == null || line.Count < 2))
        {
            EndEvent();
        }
    }

    protected override void FinishEvent()
    {
        leader = null;
        line.Clear();
        base.FinishEvent();
    }
}
