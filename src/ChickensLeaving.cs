using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of chickens walks out through the farm gate together and is gone for good.
/// </summary>
public class ChickensLeaving : ChickenEventBase
{
    public static ChickensLeaving instance = new ChickensLeaving();

    private List<ChickenAI> leaving = new List<ChickenAI>();

    public ChickenAI[] Leaving
    {
        set
        {
            leaving = new List<ChickenAI>(value);
        }
    }

    public ChickensLeaving()
    {
        nameID = "ChickensLeaving";
    }

    protected override bool StartEvent()
    {
        // Without chickens handed over through Leaving, two to four wandering ones go.
        if (leaving.Count == 0)
        {
            leaving = GetFreeChickens(Random.Range(2, 5));
        }
        if (leaving.Count == 0)
        {
            return false;
        }

        MakeGroup(leaving);
        for (int i = 0; i < leaving.Count; i++)
        {
            // Locked like a single leaving chicken, so bounds checks and time-outs cannot turn it
            // back.
            leaving[i].ChangeState(GroupLeaveFarm.instance);
            leaving[i].canChangeState = false;
            AIManager.RemoveChickenFromFarm(leaving[i]);
        }
        return base.StartEvent();
    }

    public override void TickEvent()
    {
        // A chicken that has gone through the gate is inactive; the event ends with the last one.
        for (int i = leaving.Count - 1; i >= 0; i--)
        {
            if (leaving[i] == null)
            {
                leaving.RemoveAt(i);
            }
            else if (!leaving[i].gameObject.activeSelf)
            {
                LoseChicken(leaving[i]);
                leaving.RemoveAt(i);
            }
        }
        if (leaving.Count == 0)
        {
            EndEvent();
        }
    }
}
