using System.Collections.Generic;

/// <summary>
/// The player is told a chicken's name and must tap that chicken before the event time runs out.
/// </summary>
public class ChickenFind : ChickenEventBase
{
    public static ChickenFind instance = new ChickenFind();

    private ChickenAI toFind;
    private bool found;
    private float timeStart;

    public ChickenFind()
    {
        nameID = "ChickenFind";
    }

    public override void DisplayEventInfo()
    {
        ChooseChicken();
        if (toFind == null)
        {
            return;
        }
        base.DisplayEventInfo();
    }

    /// <summary>
    /// The prompt text takes the chicken's name in place of {0}.
    /// </summary>
    protected override string Description()
    {
        return string.Format(data.description, toFind.ThisChicken.Name);
    }

    protected override bool StartEvent()
    {
        // Started without an offer (the event director's button), or the offered chicken is gone.
        if (toFind == null || !toFind.gameObject.activeInHierarchy)
        {
            ChooseChicken();
        }
        if (toFind == null)
        {
            return false;
        }
        found = false;
        timeStart = TimeOfDay.TotalTimeInSeconds;
        return base.StartEvent();
    }

    public override void TickEvent()
    {
        if (TimeOfDay.TotalTimeInSeconds - timeStart > data.eventTime)
        {
            EndEvent();
        }
    }

    public void ChickenSelected(ChickenAI ai)
    {
        if (ai != toFind)
        {
            return;
        }
        found = true;
        ai.PlayEmote(EmoteType.Happy, 0);
        EndEvent();
    }

    protected override void FinishEvent()
    {
        // Score 1 when the chicken was found in time, else 0.
        _results = new EventResults(found ? 1 : 0);
        toFind = null;
        base.FinishEvent();
    }

    private void ChooseChicken()
    {
        List<ChickenAI> chosen = GetFreeChickens(1);
        toFind = chosen.Count > 0 ? chosen[0] : null;
    }
}
