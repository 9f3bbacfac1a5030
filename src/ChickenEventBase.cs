using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared start, tick and finish of the farm events; each event is a static singleton of a
/// subclass.
/// </summary>
public abstract class ChickenEventBase : IChickenEvent
{
    public string nameID { get; protected set; }

    // Events without a matching EventData entry keep the default, whose Chance of 0 never wins a
    // roll.
    public EventData data { get; set; }

    protected bool isActive;
    protected float timeEnd;
    protected EventResults _results;

    public event System.Action<EventData> EventStarted;
    public event System.Action<EventResults> EventEnded;

    public bool BeginEvent()
    {
        return StartEvent();
    }

    public bool IsActive()
    {
        return isActive;
    }

    /// <summary>
    /// The cooldown runs from the last finish; an event that never ran is not cooling down.
    /// </summary>
    public bool InCooldown()
    {
        return timeEnd > 0 && TimeOfDay.TotalTimeInSeconds - timeEnd < data.coolDown;
    }

    public void UpdateEvent()
    {
        TickEvent();
    }

    public virtual bool EveryoneReady()
    {
        return true;
    }

    /// <summary>
    /// Offers the event. An event with its own prompt listening to EventStarted (the pumpkin smash
    /// alert) gets only that; the others use the farm's event prompt, whose Begin button starts
    /// GlobalEventManager's current event.
    /// </summary>
    public virtual void DisplayEventInfo()
    {
        if (EventStarted != null)
        {
            EventStarted(data);
            return;
        }
        GameController.instance.eventTitle.text = data.name;
        GameController.instance.eventDescription.text = Description();
        GameController.instance.buttonText.text = "Begin";
        GameController.instance.eventUIParent.SetActive(true);
    }

    protected virtual string Description()
    {
        return data.description;
    }

    public void EndEvent()
    {
        FinishEvent();
    }

    protected virtual bool StartEvent()
    {
        isActive = true;
        return true;
    }

    public abstract void TickEvent();

    protected virtual void FinishEvent()
    {
        isActive = false;
        timeEnd = TimeOfDay.TotalTimeInSeconds;
        GlobalEventManager.instance.EndEvent(this);
        EventEnded?.Invoke(_results);
    }

    /// <summary>
    /// Up to count wandering farm chickens in random order. Legendary chickens and chickens locked
    /// into an action are left out.
    /// </summary>
    protected static List<ChickenAI> GetFreeChickens(int count)
    {
        List<ChickenAI> free = AIManager.activeOnFarm.FindAll(x => x.gameObject.activeInHierarchy && x.canChangeState && !x.IsBusy() && !(x is LegendaryChickenAI));
        List<ChickenAI> chosen = new List<ChickenAI>();
        while (chosen.Count < count && free.Count > 0)
        {
            int i = Random.Range(0, free.Count);
            chosen.Add(free[i]);
            free.RemoveAt(i);
        }
        return chosen;
    }

    /// <summary>
    /// Puts the chickens in one closed group led by the first of them.
    /// </summary>
    protected static void MakeGroup(List<ChickenAI> chickens)
    {
        GroupManagement.StartNewGroup(chickens.ConvertAll(x => x.MyGroup), false);
        GroupManagement.ChangeLeader(chickens[0].MyGroup.ThisAIsGroup(), chickens[0].MyGroup);
    }

    /// <summary>
    /// A chicken gone from the farm for good: off the farm lists, its Chicken slot freed and its
    /// object destroyed.
    /// </summary>
    protected static void LoseChicken(ChickenAI ai)
    {
        if (ai.gameObject.activeSelf)
        {
            ai.LeftFarm();
        }
        ChickenHandler.instance.RemoveChicken(ai.ThisChicken.ID);
        Object.Destroy(ai.gameObject);
    }
}
