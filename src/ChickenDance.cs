using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of chickens finds a free spot and dances there, in a ring around their leader or in a
/// box of rows behind it.
/// </summary>
public class ChickenDance : ChickenEventBase
{
    public static ChickenDance instance = new ChickenDance();

    public bool hasLocation;
    public bool dancing;
    public bool useBox;

    private List<ChickenAI> dancers = new List<ChickenAI>();
    private Transform finder;
    private Vector3 centre;
    private float lastMove;
    private float timeStart;
    private float danceStart;

    private float ringRadius = 1.5f;
    private float boxSpacing = 1f;
    private int boxColumns = 3;
    // Each dancer in turn starts this many seconds after the one before it.
    private float syncDelay = 0.2f;
    // The finder needs a physics step at its new spot before its overlap count can be read.
    private float checkDelay = 0.1f;

    public ChickenDance()
    {
        nameID = "ChickenDance";
    }

    protected override bool StartEvent()
    {
        List<ChickenAI> chosen = GetFreeChickens(Random.Range(3, 9));
        if (chosen.Count < 2)
        {
            return false;
        }
        useBox = Random.Range(0, 2) == 1;

        // GlobalEventManager.CanDance reads the sphere finder for the ring and the box finder for
        // the box, so the matching one is moved over each spot tried.
        DanceLocationFinder[] finders = Object.FindObjectsOfType<DanceLocationFinder>();
        for (int i = 0; i < finders.Length; i++)
        {
            if ((finders[i].GetComponent<BoxCollider>() != null) == useBox)
            {
                finder = finders[i].transform;
            }
        }

        dancers = chosen;
        MakeGroup(dancers);
        hasLocation = false;
        dancing = false;
        MoveFinder(dancers[0].myTransform.position);
        timeStart = TimeOfDay.TotalTimeInSeconds;
        base.StartEvent();

        for (int i = 0; i < dancers.Count; i++)
        {
            dancers[i].ChangeState(DanceState.instance);
        }
        return true;
    }

    public override void TickEvent()
    {
        if (TimeOfDay.TotalTimeInSeconds - timeStart > data.eventTime)
        {
            EndEvent();
            return;
        }
        if (hasLocation || TimeOfDay.TotalTimeInSeconds - lastMove < checkDelay)
        {
            return;
        }
        if (GlobalEventManager.instance.CanDance(useBox ? 1 : 0))
        {
            hasLocation = true;
            return;
        }

        // The spot overlaps a building, so a random walkable farm point is tried next.
        Node n = Grid.instance.NodeFromWorldPoint(FarmBoundsHandler.instance.CurrentFarmBounds.center + Random.insideUnitSphere * (FarmBoundsHandler.instance.CurrentFarmBounds.extents.magnitude / 2));
        if (!n.walkable)
        {
            n = Grid.instance.GetClosestWalkableNode(n);
        }
        MoveFinder(new Vector3(n.PosX, 0, n.PosZ));
    }

    /// <summary>
    /// The leader stands in the middle of the ring, or in front of the box; the others are spread
    /// round the ring, or in rows of boxColumns behind it.
    /// </summary>
    public Vector3 GetDancePosition(ChickenAI ai)
    {
        if (ai.MyGroup.isLeader)
        {
            return useBox ? centre + new Vector3(0, 0, boxSpacing) : centre;
        }
        List<ChickenAI> others = dancers.FindAll(x => !x.MyGroup.isLeader);
        int slot = others.IndexOf(ai);
        if (useBox)
        {
            return centre + new Vector3((slot % boxColumns - 1) * boxSpacing, 0, -(slot / boxColumns) * boxSpacing);
        }
        float angle = slot * Mathf.PI * 2 / others.Count;
        return centre + new Vector3(Mathf.Cos(angle), 0, Mathf.Sin(angle)) * ringRadius;
    }

    public override bool EveryoneReady()
    {
        return hasLocation && dancers.TrueForAll(x => x.AtWantedLocation());
    }

    public void BeginDance()
    {
        dancing = true;
        danceStart = TimeOfDay.TotalTimeInSeconds;
    }

    public bool CheckDanceSync(ChickenAI ai)
    {
        return dancing && TimeOfDay.TotalTimeInSeconds - danceStart >= dancers.IndexOf(ai) * syncDelay;
    }

    /// <summary>
    /// A dancer leaving its dance; fewer than two dancers end the event.
    /// </summary>
    public void UnRegisterAI(ChickenAI ai)
    {
        dancers.Remove(ai);
        if (isActive && dancers.Count < 2)
        {
            EndEvent();
        }
    }

    protected override void FinishEvent()
    {
        // The dancers see the event is over in their own DanceState tick and go back to wandering.
        hasLocation = false;
        dancing = false;
        dancers.Clear();
        base.FinishEvent();
    }

    private void MoveFinder(Vector3 position)
    {
        centre = position;
        finder.position = position;
        lastMove = TimeOfDay.TotalTimeInSeconds;
    }
}
