/*
 * Runs random chicken events through a single persistent manager. Every 15 seconds of game time
 * CheckEvents rolls each idle event's chance and shows the info for one winner, which becomes
 * currentEvent. The event only runs once a PlayerBegunEvent or StartEvent call makes BeginEvent
 * succeed and puts it in currentEvents, and Update then ticks every active entry until EndEvent
 * removes it. The class also spawns pumpkins, routes chicken and fox taps to running events,
 * tracks night and training-centre state, and answers dance-area queries through two instantiated
 * trigger colliders.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

public class GlobalEventManager : MonoBehaviour
{
    public static GlobalEventManager instance;

    public IChickenEvent[] randomEvents;
    private IChickenEvent currentEvent;
    /// <summary>
    /// Private and not assigned here, so it stays 0 and running events update on any frame where
    /// TotalTimeInSeconds has moved past lastCheck.
    /// </summary>
    private float eventTickRate;
    private float lastCheck;
    public string eventName;
    public int maxGlobalEventsAtOnce = 2;
    [SerializeField]
    public List<IChickenEvent> currentEvents = new List<IChickenEvent>();
    public List<EventData> eventData = new List<EventData>();
    public GameObject pumpkinPrefab;
    private float eventCheckRate = 15;
    private float lastEventCheck;

    public GameObject foxInScene;

    public SphereCollider sphereTriggerCollider;
    private DanceLocationFinder sphereFinder;
    public BoxCollider boxTriggerCollider;
    private DanceLocationFinder boxFinder;
    public bool isNight;

    public RaceTeam[] playerRaceChookTeams;

    public AnimationCurve raceChookAffecterCurve;

    public ChickenAI chickenPrefab;

    public Canvas raceTutChookCanvas;

    public bool[] tutes;

    public List<ChickenAI> chickenAI = new List<ChickenAI>();

    private bool inTraining;

    private void Start()
    {
        //Destry if another GlobalEvents already exists
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }
        //Else assign this as the GlobalEvent
        instance = this;
        DontDestroyOnLoad(this.gameObject);

        // AddEvents must run first, because SetEvents matches the inspector eventData against the
        // instances it puts in randomEvents.
        AddEvents();
        SetEvents();

        // Copies of both collider prefabs are parented under the AI manager, and only their
        // DanceLocationFinder components are kept for CanDance.
        sphereFinder = Instantiate(sphereTriggerCollider, AIManager.AIManagerTransform()).gameObject.GetComponent<DanceLocationFinder>();
        boxFinder = Instantiate(boxTriggerCollider, AIManager.AIManagerTransform()).gameObject.GetComponent<DanceLocationFinder>();

        DontDestroyOnLoad(this);
    }

    private void AddEvents()
    {
        randomEvents = new IChickenEvent[7];
        randomEvents[0] = PumpkinAttackEvent.instance;
        randomEvents[1] = ChickensLeaving.instance;
        randomEvents[2] = ChickenFind.instance;
        randomEvents[3] = FoxAttack.instance;
        randomEvents[4] = ChickenDance.instance;
        randomEvents[5] = CongaEvent.instance;
        randomEvents[6] = PestEvent.instance;
    }

    private void SetEvents()
    {
        // Each EventData is matched to the event whose nameID equals its name; an event with no
        // match keeps its previous data, and a later duplicate name overwrites an earlier one.
        for (int i = 0; i < eventData.Count; i++)
        {
            for (int j = 0; j < randomEvents.Length; j++)
            {
                if (randomEvents[j].nameID == eventData[i].name)
                {
                    randomEvents[j].data = eventData[i];
                }
            }
        }
    }

    /// <summary>
    /// Unlike the parameterless overload, this neither changes currentEvent nor removes the event
    /// from currentEvents when BeginEvent fails.
    /// </summary>
    public bool StartEvent(IChickenEvent globalEvent, LegendaryChickenAI ai)
    {
        if (globalEvent.BeginEvent())
        {
            if (!currentEvents.Contains(globalEvent))
            {
                currentEvents.Add(globalEvent);
            }
            return true;
        }
        return false;
    }

    public RaceTeam GetPlayerRaceTeam(ChickenAI myAI)
    {
        // Player teams are searched first, then only the first numOpponents teams of the current
        // race; null means the chicken is on none of them.
        for (int i = 0; i < this.playerRaceChookTeams.Length; i++)
        {
            if (playerRaceChookTeams[i].insChicken.Contains(myAI))
            {
                return playerRaceChookTeams[i];
            }
        }

        for (int i = 0; i < ChickenRun.instance.currentRace.numOpponents; i++)
        {
            if (ChickenRun.instance.currentRace.raceTeams[i].insChicken.Contains(myAI))
            {
                return ChickenRun.instance.currentRace.raceTeams[i];
            }
        }
        return null;
    }

    public bool StartEvent()
    {
        if (currentEvent == null)
        {
            return false;
        }
        if (currentEvent.BeginEvent())
        {
            if (!currentEvents.Contains(currentEvent))
            {
                currentEvents.Add(currentEvent);
            }
            return true;
        }
        // A failed start also drops the event from currentEvents, undoing the early Add in
        // PlayerBegunEvent.
        if (currentEvents.Contains(currentEvent))
        {
            currentEvents.Remove(currentEvent);
        }
        return false;
    }

    public void EndEvent(IChickenEvent theEvent)
    {
        if (currentEvents.Contains(theEvent))
        {
            currentEvents.Remove(theEvent);
        }
        if (theEvent == currentEvent)
        {
            currentEvent = null;
        }
    }

    public void EnterTrainingCentre()
    {
        inTraining = true;
    }

    public void ExitTrainingCentre()
    {
        inTraining = false;
    }

    private void Update()
    {
        if(TutorialHandler.instance?.InTutorial == true)
        {
            return;
        }

        // Rolling for new events pauses in the training centre, but running events keep updating
        // below.
        if (TimeOfDay.TotalTimeInSeconds - lastEventCheck > eventCheckRate && !inTraining)
        {
            CheckEvents();
            lastEventCheck = TimeOfDay.TotalTimeInSeconds;
        }

        if (lastCheck == 0 || (TimeOfDay.TotalTimeInSeconds - lastCheck > eventTickRate))
        {
            for (int i = 0; i < currentEvents.Count; i++)
            {
                if (!currentEvents[i].IsActive())
                {
                    continue;
                }
                currentEvents[i].UpdateEvent();
            }
            lastCheck = TimeOfDay.TotalTimeInSeconds;
        }

        tutes = ChickenRun.instance.tutDone;

    }

    private void CheckEvents()
    {
        // No new event is offered while maxGlobalEventsAtOnce (2 by default) are already in
        // currentEvents.
        if (currentEvents.Count >= maxGlobalEventsAtOnce)
        {
            return;
        }

        List<IChickenEvent> eventToChoose = new List<IChickenEvent>();

        for (int i = 0; i < randomEvents.Length; i++)
        {
            if (randomEvents[i].IsActive() || randomEvents[i].InCooldown())
            {
                continue;
            }
            if (DiceRoll(randomEvents[i].data.Chance))
            {
                eventToChoose.Add(randomEvents[i]);
            }
        }

        // Only the info is shown here; DisplayEventInfo stores the pick as currentEvent so a later
        // PlayerBegunEvent call can start it.
        if (eventToChoose.Count > 0)
        {
            int random = Random.Range(0, eventToChoose.Count);
            DisplayEventInfo(eventToChoose[random]);
        }

    }

    public void TutorialFinished()
    {
        PumpkinAttackEvent.instance.TutorialFinished();
    }

    private bool DiceRoll(int chance)
    {
        // -1 disables the event. Random.Range(0, 100) gives 0 to 99, so chance 30 succeeds on 70
        // to 99, 30 of 100 values; chance 0 never succeeds and 100 always does.
        if (chance == -1)
        {
            return false;
        }
        int random = Random.Range(0, 100);

        if (random >= (100 - chance))
        {
            return true;
        }
        return false;
    }

    public GameObject SpawnPumpkin(Vector3 pos, Quaternion rot)
    {
        return Instantiate(pumpkinPrefab, pos, rot, transform);
    }

    public void DestroyPumpkin(GameObject pumpkin)
    {
        Destroy(pumpkin);
    }

    public GameObject GetClosestPumpkin(Vector3 pos)
    {
        return PumpkinAttackEvent.instance.GetClosestPumpkin(pos);
    }

    public void DisplayEventInfo(IChickenEvent theEvent)
    {
        currentEvent = theEvent;
        theEvent.DisplayEventInfo();
    }

    public void PlayerBegunEvent()
    {
        // Added before starting; if BeginEvent fails StartEvent removes it again, and on success
        // its Contains check avoids a second entry.
        currentEvents.Add(currentEvent);
        StartEvent();
    }

    public void PlayerBegunEvent(IChickenEvent theEvent)
    {
        // An event that is already running is left alone; a failed start goes through EndEvent,
        // which also clears currentEvent.
        if (currentEvents.Contains(theEvent))
        {
            return;
        }

        currentEvent = theEvent;

        if (!StartEvent())
        {
            EndEvent(theEvent);
        }
    }

    public void NightTime()
    {
        isNight = true;
    }

    public void StopNight()
    {
        isNight = false;
    }


    /// <summary>
    /// The Odin Button attribute exposes these triggers in the inspector; each sets currentEvent
    /// and starts it through PlayerBegunEvent.
    /// </summary>
    [Button]
    public void DoPumpkinSmash()
    {
        currentEvent = PumpkinAttackEvent.instance;
        PlayerBegunEvent();
    }

    [Button]
    public void SpawnPest()
    {
        currentEvent = PestEvent.instance;
        PlayerBegunEvent();
    }

    [Button]
    public void DoChookRun()
    {
        currentEvent = ChickenRun.instance;
        PlayerBegunEvent();
    }

    [Button]
    public void DoChickenFind()
    {
        currentEvent = ChickenFind.instance;
        PlayerBegunEvent();
    }

    [Button]
    public void DoFoxattack()
    {
        currentEvent = FoxAttack.instance;
        PlayerBegunEvent();
    }

    public void ChickenGroupLeave(ChickenAI[] chickensToLeave)
    {
        ChickensLeaving.instance.Leaving = chickensToLeave;
        // The chickens are handed to the event before it starts, and currentEvent is set
        // afterwards, so it is assigned even when the start fails.
        StartEvent(ChickensLeaving.instance, null);
        currentEvent = ChickensLeaving.instance;
    }

    [Button]
    public void ChickenGroupLeave()
    {
        currentEvent = ChickensLeaving.instance;
        StartEvent(ChickensLeaving.instance, null);
        Debug.Log("GROUP LEAVE");
    }

    [Button]
    public void Dance()
    {
        currentEvent = ChickenDance.instance;
        StartEvent(ChickenDance.instance, null);
    }

    public void ChickenSelected(ChickenAI ai)
    {
        // At night a tap only puts an ordinary chicken to sleep; racing chickens and those whose
        // exact runtime type is LegendaryChickenAI are skipped, and no event sees the tap.
        if (isNight)
        {
            if (!ai.racingChook && ai.GetType() != typeof(LegendaryChickenAI))
            {
                ai.ChangeState(Sleep.instance);
            }
            return;
        }
        ai.ChickenTappedInScreen(false);
        // The two checks are independent, so the tap reaches each of these events that is active.
        if (ChickenFind.instance.IsActive())
        {
            ChickenFind.instance.ChickenSelected(ai);
        }
        if (FoxAttack.instance.IsActive())
        {
            FoxAttack.instance.ChickenSelected(ai);
        }
    }

    public void FoxSelected(FoxScript fox)
    {
        FoxAttack.instance.FoxSelected(fox);
    }


    public bool CanDance(int colIndex)
    {
        // Index 0 uses the sphere area; any other value falls through to the box area.
        if (colIndex == 0)
        {
            return sphereFinder.CanDance();
        }
        return boxFinder.CanDance();
    }


}
