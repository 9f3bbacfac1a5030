/*
 * Runs a pest event that keeps spawning pests at random walkable farm points through
 * PestController until the event's configured time has passed. Bats are spawned by day and ghosts
 * at night, picked by name from PestController's pest list, and spawning stops while more than 10
 * pests are in pestsInScene.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PestEvent : ChickenEventBase
{
    public static PestEvent instance = new PestEvent();

    private SimpleTimer timer;

    private GameObject pest;
    private GameObject currentPest;
    private GameObject currentPestTarget;
    private List<GameObject> pestsToIns = new List<GameObject>();
    private float lastSpawn;
    private float timeToWait;
    private float timeStart;

    public List<GameObject> pestsInScene = new List<GameObject>();

    // Spawn a wave after interval
    private float maxTimeToSpawn = 10f;

    public PestEvent()
    {
        //Init the event name
        nameID = "PestEvent";

        // The static instance is built when PestEvent is first used, so PestController.instance
        // must already exist at that moment.
        pestsToIns = PestController.instance.pests;
    }

    protected override bool StartEvent()
    {
        if(pestsInScene.Count > 10)
        {
            return false;
        }

        if(!GlobalEventManager.instance.isNight)
        {
            currentPest = pestsToIns.Find(x => x.name.Contains("Bat"));
        }
        else
        {
            currentPest = pestsToIns.Find(x => x.name.Contains("Ghost"));
        }

        currentPestTarget = new GameObject("PestTarget");
        // A random point inside a sphere with radius half the farm bounds' diagonal around their
        // centre, snapped to the nearest walkable node; only the node's X and Z are kept and Y is
        // set to 0.
        Node n = Grid.instance.NodeFromWorldPoint(FarmBoundsHandler.instance.CurrentFarmBounds.center + UnityEngine.Random.insideUnitSphere * (FarmBoundsHandler.instance.CurrentFarmBounds.size.magnitude / 2));
        if (!n.walkable)
        {
            n = Grid.instance.GetClosestWalkableNode(n);
        }
        currentPestTarget.transform.position = new Vector3(n.PosX, 0, n.PosZ);
        pestsInScene.Add(PestController.instance.BeginPestEvent(currentPestTarget, currentPest));

        lastSpawn = TimeOfDay.TotalTimeInSeconds;
        // With the default maxTimeToSpawn of 10, the first follow-up spawn comes after 5 to 10
        // seconds.
        timeToWait = UnityEngine.Random.Range(maxTimeToSpawn / 2, maxTimeToSpawn);
        timeStart = TimeOfDay.TotalTimeInSeconds;

        return base.StartEvent();
    }

    protected override void FinishEvent()
    {
        Debug.Log("EVENT END");
        base.FinishEvent();
    }

    public override void TickEvent()
    {
        // Because this return comes first, the end-time check at the bottom is also skipped while
        // more than 10 pests exist.
        if (pestsInScene.Count > 10)
        {
            return;
        }

        if (TimeOfDay.TotalTimeInSeconds - lastSpawn > timeToWait)
        {
            if (!GlobalEventManager.instance.isNight)
            {
                currentPest = pestsToIns.Find(x => x.name.Contains("Bat"));
            }
            else
            {
                currentPest = pestsToIns.Find(x => x.name.Contains("Ghost"));
            }

            currentPestTarget = new GameObject("PestTarget");
            Node n = Grid.instance.NodeFromWorldPoint(FarmBoundsHandler.instance.CurrentFarmBounds.center + UnityEngine.Random.insideUnitSphere * (FarmBoundsHandler.instance.CurrentFarmBounds.size.magnitude / 2));
            if(!n.walkable)
            {
                n = Grid.instance.GetClosestWalkableNode(n);
            }
            currentPestTarget.transform.position = new Vector3(n.PosX, 0, n.PosZ);
            pestsInScene.Add(PestController.instance.BeginPestEvent(currentPestTarget, currentPest));

            lastSpawn = TimeOfDay.TotalTimeInSeconds;
            // The integer overload of Random.Range gives whole seconds from 5 to 9.
            timeToWait = UnityEngine.Random.Range(5, 10);
        }
        if (TimeOfDay.TotalTimeInSeconds - timeStart > data.eventTime)
        {
            EndEvent();
            Debug.Log("EVENT END");
        }
    }
}
