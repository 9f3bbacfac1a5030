/*
 * Flies one drone from its station to a draining building, refills it, and flies back. Update runs
 * a state machine on flags. With no target, it searches again every timeBetweenChecks. BeginFlyUp
 * sets flyTrigger so the drone climbs to yLevelToFlyTo. It then cruises over the target, descends,
 * hovers, refills after 5 seconds and returns to dock, and a cooldown runs before the next trip.
 * The object that actually moves is parent, which is attached to the station while docked and
 * detached in flight.
 */
using UnityEngine;
using System.Collections.Generic;

public class DroneScript : MonoBehaviour {

    /// <summary>
    /// Null while idle. On the return leg it is set to the drone's own station, which is how later
    /// steps tell the two legs apart.
    /// </summary>
    public BuildingInScene currentTarget;
    BuildingInScene mybuilding;

    public List<Building> farmBuildings;
    float lastCheck;
    public float timeBetweenChecks = 0.2f;
    int minAmount;
    public bool flyTrigger = false;
    public float yLevelToFlyTo = 0;
    Animator myanim;
    public Transform parent;
    public Vector3 flyTo;
    public float dstToFlyPos;
    /// <summary>
    /// True while docked; cleared when the climb finishes.
    /// </summary>
    public bool atStation = true;

    public float flySpeed = 5;
    public float rotSpeed = 3;
    /// <summary>
    /// Set on arrival above the target or back at the station, with timeReach recording the time.
    /// </summary>
    bool reachTarget = false;
    float timeReach;
    public bool onWayBack;
    bool coolDown = false;
    public float coolDownTime = 3;

	void Start () {
        DroneManager.RegisterDrone(this);
        myanim = GetComponent<Animator>();
        mybuilding = GetComponentInParent<BuildingInScene>();
    }

    void OnDestroy() {
        // Leaving the shared list frees the building this drone had claimed.
        DroneManager.drones.Remove(this);
    }

    public void BeginFlyUp() {
        if (currentTarget == null) {
            return;
        }
        myanim.SetBool("WakeUp", true);
        flyTrigger = true;
        flyTo = transform.position;
        flyTo.y = 0;
        
        flyTo += Vector3.up * yLevelToFlyTo;
        reachTarget = false;
        onWayBack = false;
    }
    
	void Update () {
        if (mybuilding == null) {
            Destroy(gameObject);
            return;
        }
        // The drone stays idle for the first 10 seconds of game time and while its station's
        // building ID is -1.
        if (TimeOfDay.TotalTimeInSeconds < 10 || mybuilding.thisBuilding.ID == -1) {
            return;
        }
        if (coolDown) {
            // The cooldown counts from timeReach, which docking sets.
            if (TimeOfDay.TotalTimeInSeconds - timeReach < coolDownTime) {
                return;
            }
            onWayBack = false;
            reachTarget = false;
            coolDown = false;
        }
        farmBuildings = DroneManager.instance.farmBuildings;
        

        if (currentTarget == null ) {
            // A lastCheck of 0 means no search has run yet, so the first search happens at once.
            if (lastCheck == 0 || TimeOfDay.TotalTimeInSeconds - lastCheck > timeBetweenChecks)
            {
                GetNewTarget();
                lastCheck = TimeOfDay.TotalTimeInSeconds;
            }
            return;
        }
        // After hovering for more than 5 seconds, the drone refills the target through
        // GameController. The target then becomes the station whether or not the refill succeeded.
        if (reachTarget && TimeOfDay.TotalTimeInSeconds - timeReach > 5 && !onWayBack) {
            myanim.SetBool("WakeUp", false);
            if (GameController.instance.RefillBuilding(GameController.instance.Buildings[currentTarget.thisBuilding.ID]))
            {
                currentTarget.HideResourceAlert();
                DroneManager.instance.DroneCompleteRefil();
                
            }
            currentTarget = mybuilding;

            onWayBack = true;
        }

        dstToFlyPos = (flyTo - parent.position).magnitude;
        if (!atStation && !flyTrigger)
        {
            bool newFlyTarget = false;
            // Within 0.15 of a cruise-height point, the drone retargets to a spot above
            // currentTarget. The height is the collider's size y × 1.25, so a size of 4 gives 5.
            if (dstToFlyPos < 0.15)
            {
                if (parent.position.y >= yLevelToFlyTo - 0.15f)
                {
                    flyTo = currentTarget.thisBuilding.buildingPosition.Value();
                    flyTo.y = currentTarget.thisCollider.size.y + (currentTarget.thisCollider.size.y / 4);
                    newFlyTarget = true;
                }
            }
            // Arrival counts only when the block above set no new point, that is, when the drone
            // is below cruise height. reachTarget then blocks repeat arrivals.
            if (!newFlyTarget && dstToFlyPos < 0.15f && !reachTarget)
            {
                if (currentTarget == mybuilding)
                {
                    // Docking attaches the drone to the station, clears its target and starts the
                    // cooldown. reachTarget and timeReach here feed that cooldown.
                    atStation = true;
                    parent.parent = mybuilding.transform;
                    currentTarget = null;
                    myanim.SetBool("WakeUp", false);
                    coolDown = true;

                   reachTarget = true;
                   timeReach = TimeOfDay.TotalTimeInSeconds;
                    return;

                }
                else
                {
                    reachTarget = true;
                    timeReach = TimeOfDay.TotalTimeInSeconds;
                }
            }
        }
        if (flyTrigger) {
            // The climb ends 0.15 below cruise height. The drone then detaches and heads level
            // toward the target's position.
            if (parent.position.y > yLevelToFlyTo - 0.15f) {
                flyTrigger = false;
                atStation = false;
                reachTarget = false;
                
                parent.parent = null;
                flyTo = currentTarget.thisBuilding.buildingPosition.Value();
                flyTo.y = parent.position.y;

                myanim.SetFloat("IdleNum", UnityEngine.Random.Range(0f, 1f));
                myanim.SetBool("Idle", true);
            }
            
        }

        // A flyTo of zero is treated as having no destination, so the position is left alone.
        if (flyTo != Vector3.zero ) {

            // Each frame covers flySpeed × deltaTime of the remaining gap, so 5 × 0.02 = 0.1 of
            // it. Motion therefore eases in rather than running at a fixed speed.
            parent.position = Vector3.LerpUnclamped(parent.position, flyTo, flySpeed * Time.deltaTime);
        }

        // Only yaw is kept, so the drone stays level while it turns.
        Vector3 lookDir = flyTo - parent.position;
        lookDir.y = 0;
        Quaternion lookRot = Quaternion.LookRotation(lookDir, Vector3.up);
        parent.rotation = Quaternion.SlerpUnclamped(parent.rotation, lookRot, rotSpeed * Time.deltaTime);

    }

    void GetNewTarget() {
        int i = 0;
        currentTarget = null;
        while (currentTarget == null && i < farmBuildings.Count)
        {
            // Takes the first building in the sorted list that drains, has used less than half its
            // give amount, and is not claimed by another drone. The loop stops at that match.
            if (farmBuildings[i].DoesDrain() &&  farmBuildings[i].DrainingClass().UsedAmount < farmBuildings[i].DrainingClass().GiveAmount / 2
                && DroneManager.CanRefilObject(GameController.instance.GetBuildingInScene(farmBuildings[i]))
                )
            {
                
                currentTarget = GameController.instance.GetBuildingInScene(farmBuildings[i]);

            }

            i++;
        }
    }
    
}
