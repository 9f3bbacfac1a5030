/*
 * Keeps shared static registries of the farm's chickens: every non-legendary chicken added, those
 * currently outside coops, those inside coops with their coop ID, and the active legendary ones.
 * Spawning and coop entry or exit move a chicken between these lists, and legendary arrivals and
 * departures are announced through static events. Each frame, Update refreshes the coop list when
 * it is empty and switches night on or off from the current weather's time of day. At night's
 * start it sends some chickens to sleep and calls BeginNight on one chicken per frame. It also
 * keeps the farm population near maxChooksOnFarm: it sends one chicken to sleep, or lets one out
 * of a coop, at most once every timeBetween seconds. The coop list is rebuilt whenever a building
 * is constructed or deleted.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

/// <summary>
/// Pairs a hidden chicken with the coop ID it had on entry, so Update can release chickens coop by
/// coop.
/// </summary>
public struct ChickenInCoop {
    public ChickenAI theChook;
    public int coopID;
    public ChickenInCoop(ChickenAI chook, int id) {
        theChook = chook;
        coopID = id;
    }
}

public class AIManager : MonoBehaviour {
    /// <summary>
    /// Set by the first AIManager to wake; a later one destroys its GameObject.
    /// </summary>
    public static AIManager instance;
    private static Transform managerTransform;
    /// <summary>
    /// Non-legendary chickens only; AddChickenToFarm skips legendary ones here.
    /// </summary>
    public static List<ChickenAI> allAIInScene = new List<ChickenAI>();
    /// <summary>
    /// Chickens outside coops, legendary ones included; ChickenEnterCoop removes entries and
    /// ChickenExitCoop adds them back.
    /// </summary>
    public static List<ChickenAI> activeOnFarm = new List<ChickenAI>();
    public static List<ChickenInCoop> inCoops = new List<ChickenInCoop>();
    public static List<LegendaryChickenAI> activeLegendary = new List<LegendaryChickenAI>();

    public bool isNight;
    /// <summary>
    /// Counts successful AddChickenToFarm calls; starting at -1 makes the first returned ID 0, the
    /// next 1, and so on.
    /// </summary>
    private static int currentIndex = -1;

    /// <summary>
    /// Inspector mirrors; Update assigns the static list objects themselves, not copies.
    /// </summary>
    public List<ChickenAI> onFarm = new List<ChickenAI>();
    public List<ChickenAI> all = new List<ChickenAI>();

    public int maxChooksOnFarm = 70;
    public float minimumSleepTime = 150f;
    /// <summary>
    /// Seconds of game time between one chicken being sent to sleep or released and the next.
    /// </summary>
    private float timeBetween = 2f;
    /// <summary>
    /// Zero is read as "no chicken has moved yet", so the first move is not delayed.
    /// </summary>
    private float lastChookExit;
    /// <summary>
    /// Chickens already ordered to sleep by the population cap; Update subtracts them so they are
    /// not counted twice while still walking to a coop.
    /// </summary>
    private static List<ChickenAI> goingToSleep = new List<ChickenAI>();

    public delegate void LegendaryLeft(LegendaryChickenAI ai);
    public static event LegendaryLeft LegendaryHasLeft;

    public delegate void NewLegendary(LegendaryChickenAI ai);
    public static event NewLegendary NewLegendaryChicken;

    /// <summary>
    /// Static lists outlive a scene in Unity, so they are emptied here to drop chickens from an
    /// earlier scene.
    /// </summary>
    void Awake() {
        if(instance == null) {
            instance = this;
        } else {
            Destroy(this.gameObject);
        }

        activeOnFarm.Clear();
        inCoops.Clear();
        allAIInScene.Clear();

        managerTransform = transform;

        coops.Clear();
    }

    /// <summary>
    /// Subscribes in Start rather than Awake, so ConstructionHandler.instance must exist by then.
    /// </summary>
    void Start() {
        ConstructionHandler.instance.OnConstruct += NewBuilding;
        ConstructionHandler.instance.BuildingDeleted += BuildingDeleted;
    }

    /// <summary>
    /// Stops path searching first, then disables every registered chicken; also run on application
    /// quit.
    /// </summary>
    public void OnDisable() {
        PathRequestManager.instance.OnDisable();
        for(int i = 0; i < allAIInScene.Count; i++) {
            allAIInScene[i].OnDisable();
        }

        ConstructionHandler.instance.OnConstruct -= NewBuilding;
        ConstructionHandler.instance.BuildingDeleted -= BuildingDeleted; ;
    }

    void OnApplicationQuit() {
        OnDisable();
    }

    private void BuildingDeleted(BuildingInScene building) {
        GetBuildings();
    }

    private void NewBuilding(int BuildingID) {
        GetBuildings();
    }

    /// <summary>
    /// Returns the new index, or -1 if the chicken is already active. Legendary status is tested by
    /// rarity for allAIInScene but by exact runtime type for activeLegendary, so a subclass of
    /// LegendaryChickenAI is not counted there.
    /// </summary>
    public static int AddChickenToFarm(ChickenAI chicken) {
        if(!activeOnFarm.Contains(chicken)) {
            activeOnFarm.Add(chicken);
            if(chicken.ThisChicken.Rarity != Chicken.ChickenRarity.Legendary) {
                allAIInScene.Add(chicken);
            }

            if(chicken.GetType() == typeof(LegendaryChickenAI)) {
                activeLegendary.Add(chicken as LegendaryChickenAI);
                if(NewLegendaryChicken != null) {
                    NewLegendaryChicken((chicken as LegendaryChickenAI));
                }
            } else {
                // A newly added ordinary chicken is told about each legendary already present,
                // since it missed their NewLegendaryChicken events.
                for(int i = 0; i < activeLegendary.Count; i++) {
                    chicken.eventManager.AIManager_NewLegendaryChicken(activeLegendary[i]);
                }
            }

            currentIndex++;
            return currentIndex;
        }
        return -1;
    }

    public static void RemoveChickenFromFarm(ChickenAI chicken) {
        // Legendary chickens are never added to allAIInScene, so they are found in activeLegendary.
        if(allAIInScene.Contains(chicken) || activeLegendary.Contains(chicken as LegendaryChickenAI)) {
            if(activeOnFarm.Contains(chicken)) {
                activeOnFarm.Remove(chicken);
            }


            // Any inCoops entry for the chicken is left as it is.
            allAIInScene.Remove(chicken);

            if(chicken.GetType() == typeof(LegendaryChickenAI) && activeLegendary.Contains(chicken as LegendaryChickenAI)) {
                activeLegendary.Remove(chicken as LegendaryChickenAI);
                if(LegendaryHasLeft != null) {
                    LegendaryHasLeft(chicken as LegendaryChickenAI);
                }
            }
        }
    }

    public static void ForceChickensToState(IState theState) {
        for(int i = 0; i < activeOnFarm.Count; i++) {
            // A visible chicken that is leaving the farm keeps that state.
            if(activeOnFarm[i].gameObject.activeInHierarchy && activeOnFarm[i].currentState == "LeaveFarm") continue;
            activeOnFarm[i].ForceState(theState);
        }
    }

    /// <summary>
    /// Called when a chicken reaches its coop; the chicken is hidden, and its AssignedCoopID is
    /// recorded so Update can later release it from the matching coop.
    /// </summary>
    public static void ChickenEnterCoop(ChickenAI ai) {
        activeOnFarm.Remove(ai);
        if(goingToSleep.Contains(ai)) {
            goingToSleep.Remove(ai);
        }
        inCoops.Add(new ChickenInCoop(ai, ai.ThisChicken.AssignedCoopID));
        ai.gameObject.SetActive(false);
    }

    /// <summary>
    /// Reactivates the GameObject before changing state, so the ExitCoop state runs on an active
    /// chicken.
    /// </summary>
    public static void ChickenExitCoop(ChickenAI ai) {
        activeOnFarm.Add(ai);
        inCoops.Remove(inCoops.Find(x => x.theChook == ai));
        ai.gameObject.SetActive(true);

        ai.ChangeState(ExitCoop.instance);
        ai.canChangeState = true;
    }

    /// <summary>
    /// Works on a copy, so removing the requester does not change the shared list; with one chicken
    /// or none there is nobody else to pick.
    /// </summary>
    public static ChickenAI FindBuddy(ChickenAI requesting) {
        if(activeOnFarm.Count <= 1) return null;

        List<ChickenAI> tempBuddyList = new List<ChickenAI>();
        tempBuddyList.AddRange(activeOnFarm);
        tempBuddyList.Remove(requesting);

        // The int overload of Random.Range excludes the upper bound, so every chicken in the list
        // can be picked.
        int rand = Random.Range(0, tempBuddyList.Count);

        return tempBuddyList[rand];
    }

    public static Transform AIManagerTransform() {
        return managerTransform;
    }

    /// <summary>
    /// State and chicken data are set right after instantiating, before AddChickenToFarm reads
    /// ThisChicken.Rarity.
    /// </summary>
    public static GameObject SpawnAI(Chicken thisChicken, ChickenAI chickenPrefab, BuildingInScene whatIncubator) {
        ChickenAI ai = Instantiate(chickenPrefab.gameObject, whatIncubator.chickenSpawnPoint.position, Quaternion.identity).GetComponent<ChickenAI>();
        ai.startState = SpawnState.instance;
        ai.ThisChicken = thisChicken;
        AddChickenToFarm(ai);

        return ai.gameObject;
    }

    public static Transform GetRandomChicken() {
        if(activeOnFarm.Count <= 0) return null;
        return activeOnFarm[Random.Range(0, activeOnFarm.Count)].transform;
    }

    public static void AchComplete() {
        for(int i = 0; i < activeOnFarm.Count; i++) {
            activeOnFarm[i].AchComplete();
        }
    }

    void Update() {
        // Does nothing on the main menu or during the first 5 seconds of game time.
        if(isMainMenu || TimeOfDay.TotalTimeInSeconds < 5f) return;

        all = allAIInScene;
        onFarm = activeOnFarm;

        // With no coops known, it rebuilds the list and skips the rest of this frame.
        if(coops.Count <= 0) {
            GetBuildings();
            return;
        }

        // Runs once when the weather turns to night: each chicken passing DiceRoll(65) goes to
        // sleep unless it is legendary, and tempIndex restarts the one-per-frame BeginNight pass.
        if(!isNight) {
            if(WeatherHandler.instance.AllWeather[WeatherHandler.instance.CurrentWeather].TimeOfDay == WeatherTimeOfDayProperties.Time.Night) {
                isNight = true;
                for(int i = 0; i < activeOnFarm.Count; i++) {
                    if(activeOnFarm[i].DiceRoll(65)) {
                        if(activeOnFarm[i].GetType() != typeof(LegendaryChickenAI)) {
                            activeOnFarm[i].ChangeState(Sleep.instance);
                        }

                    }
                }
                GlobalEventManager.instance.NightTime();
                tempIndex = 0;
            }
        } else {
            if(WeatherHandler.instance.AllWeather[WeatherHandler.instance.CurrentWeather].TimeOfDay == WeatherTimeOfDayProperties.Time.Day) {
                GlobalEventManager.instance.StopNight();
                isNight = false;
            }

            // Spreads BeginNight over frames, one chicken each, until every active chicken has had
            // it.
            if(tempIndex < activeOnFarm.Count) {
                activeOnFarm[tempIndex].BeginNight();
                tempIndex++;
            }
        }

        // Example with the cap of 70: 75 active and 3 already going to sleep gives 72 > 70, so a
        // random chicken is sent to sleep. If that pick is legendary, lastChookExit is not
        // updated, so another pick is tried next frame.
        if(activeOnFarm.Count - goingToSleep.Count > maxChooksOnFarm) {
            if(lastChookExit == 0 || TimeOfDay.TotalTimeInSeconds - lastChookExit > timeBetween) {
                int rand = Random.Range(0, activeOnFarm.Count);
                if(activeOnFarm[rand].GetType() != typeof(LegendaryChickenAI)) {
                    activeOnFarm[rand].ForceState(Sleep.instance);
                    lastChookExit = TimeOfDay.TotalTimeInSeconds;
                    goingToSleep.Add(activeOnFarm[rand]);
                }
            }
        } else if(inCoops.Count > 0 && !isNight) {
            if(lastChookExit == 0 || TimeOfDay.TotalTimeInSeconds - lastChookExit > timeBetween) {

                if(activeOnFarm.Count > maxChooksOnFarm)
                    return;

                for(int i = 0; i < coops.Count; i++) {
                    if(coops[i] == null) continue;

                    for(int x = 0; x < coops[i].availablePoints.Count; x++) {
                        // Uses ids[i], which GetBuildings keeps in step with coops[i]. One
                        // chicken is released each timeBetween seconds, even though the inner
                        // index is not used.
                        ChickenInCoop theChook = inCoops.Find(aChook => aChook.coopID == ids[i]);
                        if(theChook.theChook == null) continue;
                        ChickenExitCoop(theChook.theChook);
                        lastChookExit = TimeOfDay.TotalTimeInSeconds;
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds coops and ids as parallel lists from the Space buildings, so index i in one matches
    /// index i in the other.
    /// </summary>
    private void GetBuildings() {
        coops.Clear();
        ids.Clear();
        List<BuildingInScene> tempBuildingList = GameController.instance.GrabAllBuildingsOfType(Building.GiveType.Space);
        for(int i = 0; i < tempBuildingList.Count; i++) {
            if(tempBuildingList == null) continue;

            coops.Add(tempBuildingList[i].GetComponent<CoopInteractionHelper>());
            ids.Add(tempBuildingList[i].thisBuilding.ID);

        }
    }

    /// <summary>
    /// Position of the next chicken to receive BeginNight in the night-start pass.
    /// </summary>
    private int tempIndex = 0;

    public List<CoopInteractionHelper> coops = new List<CoopInteractionHelper>();
    public List<int> ids = new List<int>();

    public bool isMainMenu = false;

    /// <summary>
    /// Inspector button; setting isNight stops Update from running the night-start pass again, but
    /// the next day weather still clears it.
    /// </summary>
    [Button]
    public void EveryoneSleep() {
        ForceChickensToState(Sleep.instance);
        isNight = true;
    }

    /// <summary>
    /// Only clears the flag; if the weather is still night, the next Update runs the night-start
    /// pass again.
    /// </summary>
    [Button]
    public void WakeUp() {
        isNight = false;
    }
}
