/*
 * Runs the pumpkin-smash event: pumpkins spawn at random walkable farm points at an interval that
 * shrinks over time, and the player scores by tapping or clicking them until the configured event
 * time ends. Each pumpkin blocks its grid node, faces the camera and grows from zero scale; at the
 * end the remaining pumpkins explode, chickens return to wandering, the grid is updated and the
 * score becomes the event results.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PumpkinAttackEvent : ChickenEventBase
{
    public static PumpkinAttackEvent instance = new PumpkinAttackEvent();

    private List<GameObject> currentPumpkinsOnScreen = new List<GameObject>();
    private float timeStart;
    private float lastSpawn;
    private float timeBetweenSpawns = 1;
    private float lastSpawnTimeChange;
    private bool usingTouch;
    private int score;
    private int maxOnScreen = 15;

    private LayerMask pumpkinLayer;

    public PumpkinAttackEvent()
    {
        //Init the event name
        nameID = "PumpkinSmash";
        // Mask with only layer 14 set, used by the screen sphere cast so only objects on that
        // layer register a hit.
        pumpkinLayer = 1 << 14;
    }

    public void SpawnPumpkin()
    {
        if (currentPumpkinsOnScreen.Count >= maxOnScreen)
        {
            return;
        }

        Node n = Grid.instance.NodeFromWorldPoint(GetPos());

        // Keeps drawing new positions until one maps to a grid node.
        while (n == null)
        {
            n = Grid.instance.NodeFromWorldPoint(GetPos());
        }

        if (!n.walkable)
        {
            n = Grid.instance.GetClosestWalkableNode(n);
        }

        if (n != null)
        {
            // The node is marked unwalkable while the pumpkin stands on it.
            n.walkable = false;
        }

        // The direction to the camera is flattened to the ground plane so the pumpkin only turns
        // about the vertical axis.
        Vector3 dir = Camera.main.transform.position - new Vector3(n.PosX, 0, n.PosZ);
        dir.y = 0;
        Quaternion targetRot = Quaternion.LookRotation(dir.normalized, Vector3.up);
        targetRot.x = 0;
        targetRot.z = 0;
        GameObject pumpkin = GlobalEventManager.instance.SpawnPumpkin(new Vector3(n.PosX, 0, n.PosZ), targetRot);
        pumpkin.transform.rotation = targetRot;
        pumpkin.transform.localScale = Vector3.zero;
        currentPumpkinsOnScreen.Add(pumpkin);

        pumpkin.GetComponent<PumpkinScript>().BeginScaling();
    }

    public void TutorialFinished()
    {
        timeEnd = TimeOfDay.TotalTimeInSeconds;
    }

    protected override void FinishEvent()
    {
        _results = new EventResults(score);
        for (int i = 0; i < currentPumpkinsOnScreen.Count; i++)
        {
            currentPumpkinsOnScreen[i].GetComponent<PumpkinScript>().Explode();
        }
        currentPumpkinsOnScreen.Clear();
        AIManager.ForceChickensToState(Wander.instance);
        // Called after the pumpkins are gone, since each spawn marked its node unwalkable.
        Grid.instance.UpdateGrid();
        base.FinishEvent();
    }

    protected override bool StartEvent()
    {
        if (TutorialHandler.instance?.InTutorial == true)
        {
            return false;
        }
        usingTouch = GameController.instance.useTouchControls;
        timeBetweenSpawns = 1;
        // base.StartEvent is not called; the event marks itself active and resets score and spawn
        // interval here.
        isActive = true;
        timeStart = TimeOfDay.TotalTimeInSeconds;
        AIManager.ForceChickensToState(PumpkinEvent.instance);
        score = 0;
        return true;
    }

    public override void TickEvent()
    {
        if (!isActive)
        {
            return;
        }

        // Every 5 seconds the interval drops by 0.1 second, so after 30 seconds it is 0.4; once it
        // reaches zero or below, a pumpkin is attempted on every tick.
        if (TimeOfDay.TotalTimeInSeconds - lastSpawnTimeChange > 5)
        {
            timeBetweenSpawns -= 0.1f;
            lastSpawnTimeChange = TimeOfDay.TotalTimeInSeconds;
        }

        if (lastSpawn == 0 || TimeOfDay.TotalTimeInSeconds - lastSpawn > timeBetweenSpawns)
        {
            //spawn pumpkin
            SpawnPumpkin();

            lastSpawn = TimeOfDay.TotalTimeInSeconds;
        }

        if(TimeOfDay.TotalTimeInSeconds - timeStart > data.eventTime)
        {
            EndEvent();
        }

        if (usingTouch)
        {
            // While exactly one finger is down, every tick casts from it, unlike the mouse path,
            // which reacts only on the press frame.
            if (Input.touchCount == 1)
            {
                Touch t = Input.GetTouch(0);
                CheckRaycast(RaycastFromScreen(t.position));
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                CheckRaycast(RaycastFromScreen(Input.mousePosition));
            }
        }
    }

    public GameObject GetClosestPumpkin(Vector3 pos)
    {
        float dist = 0;
        // -1 marks that no distance has been recorded yet; with no pumpkins the method returns
        // null.
        float minDist = -1;
        GameObject pumpkin = null;
        for (int i = 0; i < currentPumpkinsOnScreen.Count; i++)
        {
            dist = Vector3.Distance(pos, currentPumpkinsOnScreen[i].transform.position);
            if (minDist == -1 || dist < minDist)
            {
                pumpkin = currentPumpkinsOnScreen[i];
                minDist = dist;
            }
        }

        return pumpkin;
    }

    private Vector3 GetPos()
    {
        // Random point within a circle whose radius is half the length of the bounds' extents, on
        // the XZ plane around the bounds' centre.
        Vector2 newPos = UnityEngine.Random.insideUnitCircle * FarmBoundsHandler.instance.CurrentFarmBounds.extents.magnitude / 2;
        return FarmBoundsHandler.instance.CurrentFarmBounds.center + new Vector3(newPos.x, 0, newPos.y);
    }

    private RaycastHit RaycastFromScreen(Vector3 position)
    {
        RaycastHit hit;

        Ray ray = Camera.main.ScreenPointToRay(position);
        if (Physics.SphereCast(ray, 0.2f, out hit, 100, pumpkinLayer))
        {
            return hit;
        }

        // On a miss the default RaycastHit is returned, whose transform is null; CheckRaycast
        // relies on that.
        return hit;
    }

    public void RemovePumpkin(GameObject pumpkin)
    {
        score++;
        currentPumpkinsOnScreen.Remove(pumpkin);
    }

    private void CheckRaycast(RaycastHit hit)
    {
        if (hit.transform == null)
        {
            return;
        }
        score++;
        currentPumpkinsOnScreen.Remove(hit.transform.gameObject);
        hit.transform.GetComponent<PumpkinScript>().Explode();
    }
}
