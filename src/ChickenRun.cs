using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The race: builds the track, spawns every team's chickens in their lanes, runs the relay legs,
/// takes the player's lane taps and, once the player's teams are done, hands the result back to
/// the training centre as experience.
/// </summary>
public class ChickenRun : ChickenEventBase
{
    public static ChickenRun instance = new ChickenRun();

    public RaceWave currentRace;
    public bool raceStarted;
    // The three race 0 tutorial prompts: destroy, tap the chook, tap the lane.
    public bool[] tutDone = new bool[3];
    public List<ChickenAI> playerChooks = new List<ChickenAI>();

    private List<ChickenAI> finished = new List<ChickenAI>();
    private List<RaceTeam> doneTeams = new List<RaceTeam>();
    private List<RaceTeam> placings = new List<RaceTeam>();
    private int racers;
    private int ready;
    private float raceOver;
    // Seconds the podium shows before the training centre comes back.
    private float resultsTime = 5;

    public ChickenRun()
    {
        nameID = "ChickenRun";
    }

    protected override bool StartEvent()
    {
        // Started away from the race scene (the event director's button), the loader loads it and
        // begins this event again once it is there; with no race chosen yet that is race 0. The
        // loader is in the training centre, so away from it the race cannot start.
        if (RaceController.instance == null)
        {
            if (ChickenRaceLoader.instance == null)
            {
                Debug.Log("No race loader: the race starts from the training centre");
                return false;
            }
            ChickenRaceLoader.instance.LoadRace(currentRace == null ? 0 : currentRace.raceId, null, currentRace != null && currentRace.isTrainigRace);
            return false;
        }
        if (GlobalEventManager.instance.playerRaceChookTeams == null)
        {
            GlobalEventManager.instance.playerRaceChookTeams = new RaceTeam[0];
        }

        RaceController.instance.MakeTrack(currentRace);
        raceStarted = false;
        playerChooks.Clear();
        finished.Clear();
        doneTeams.Clear();
        placings.Clear();
        racers = 0;
        ready = 0;
        raceOver = 0;

        // Player teams take the first lanes and the race's opponents the rest, so a team's lane is
        // also its index in RacingTrack.teams.
        for (int i = 0; i < GlobalEventManager.instance.playerRaceChookTeams.Length; i++)
        {
            SpawnTeam(GlobalEventManager.instance.playerRaceChookTeams[i], true);
        }
        for (int i = 0; i < currentRace.numOpponents; i++)
        {
            SpawnTeam(currentRace.raceTeams[i], false);
        }
        return base.StartEvent();
    }

    /// <summary>
    /// One chicken per relay leg, each placed at the start of its own lap of the team's lane.
    /// </summary>
    private void SpawnTeam(RaceTeam team, bool isPlayer)
    {
        RacingTrack track = RacingTrack.instance;
        int lane = track.teams.Count;
        // Opponent teams are the race asset's own objects, used again every race, so the last
        // race's chickens and stats go first.
        team.insChicken.Clear();
        team.chookStats.Clear();
        team.myTeamNumber = lane;
        for (int leg = 0; leg < currentRace.relayLaps; leg++)
        {
            int slot = lane * currentRace.relayLaps + leg;
            ChickenAI ai = Object.Instantiate(GlobalEventManager.instance.chickenPrefab, track.startPoints[slot].position, Quaternion.LookRotation(track.transform.right), track.transform);
            // Set before the chicken's Start, which makes RaceState its first state.
            ai.racingChook = true;
            if (leg < team.chooksMats.Count && team.chooksMats[leg] != null)
            {
                ai.myRenderer.material = team.chooksMats[leg];
            }
            if (leg < team.stamina.Count)
            {
                ai.stamina = team.stamina[leg];
            }
            track.names[slot].text = team.levels[leg].chookName;
            team.insChicken.Add(ai);
            if (isPlayer)
            {
                playerChooks.Add(ai);
            }
            racers++;
        }
        team.InitializeTeam(!isPlayer, isPlayer);
        track.RegisterTeam(team);
    }

    public override void TickEvent()
    {
        if (raceOver > 0 && TimeOfDay.TotalTimeInSeconds - raceOver > resultsTime)
        {
            EndEvent();
        }
    }

    public Transform GetStartPoint(ChickenAI ai)
    {
        return LegPoint(RacingTrack.instance.startPoints, ai);
    }

    public Transform GetEndPoint(ChickenAI ai)
    {
        return LegPoint(RacingTrack.instance.endPoints, ai);
    }

    /// <summary>
    /// Points are stored lane by lane with the laps inside, so lane l, leg k is at
    /// l * relayLaps + k. Null for a chicken in no team.
    /// </summary>
    private Transform LegPoint(List<Transform> points, ChickenAI ai)
    {
        RaceTeam team = RacingTrack.instance.GetTeam(ai);
        if (team == null)
        {
            return null;
        }
        return points[RacingTrack.instance.teams.IndexOf(team) * currentRace.relayLaps + team.insChicken.IndexOf(ai)];
    }

    public bool HasChookFinished(ChickenAI ai)
    {
        return finished.Contains(ai);
    }

    /// <summary>
    /// Once every racer stands at its start, the first leg of each team sets off.
    /// </summary>
    public void ChookReady()
    {
        ready++;
        if (ready < racers)
        {
            return;
        }
        raceStarted = true;
        for (int i = 0; i < RacingTrack.instance.teams.Count; i++)
        {
            RacingTrack.instance.teams[i].insChicken[0].Race();
        }
    }

    /// <summary>
    /// A leg that reaches its end hands over to the team's next leg; the last leg places the
    /// team. A chicken out of stamina ends its team's race without a place.
    /// </summary>
    public void ChooKFinished(ChickenAI ai, bool outOfStamina)
    {
        if (finished.Contains(ai))
        {
            return;
        }
        finished.Add(ai);
        RaceTeam team = RacingTrack.instance.GetTeam(ai);
        if (doneTeams.Contains(team))
        {
            return;
        }
        int leg = team.insChicken.IndexOf(ai);
        if (!outOfStamina && leg + 1 < team.insChicken.Count)
        {
            team.insChicken[leg + 1].Race();
            return;
        }
        doneTeams.Add(team);
        if (!outOfStamina)
        {
            placings.Add(team);
        }

        // The result is known when the player's teams are done, or every team if there are none.
        int playerDone = doneTeams.FindAll(x => x.isPlayerRaceTeam).Count;
        if (doneTeams.Count == RacingTrack.instance.teams.Count || (playerDone > 0 && playerDone == GlobalEventManager.instance.playerRaceChookTeams.Length))
        {
            raceOver = TimeOfDay.TotalTimeInSeconds;
        }
    }

    /// <summary>
    /// A tap anywhere in a lane makes the player's chicken running in it jump.
    /// </summary>
    public void LaneTapped(int slot)
    {
        ChickenAI ai = RunnerInLane(slot);
        if (ai == null)
        {
            return;
        }
        ai.ApplyRaceStats(0);
        ai.Jump();
    }

    /// <summary>
    /// A tap on a breakable obstacle hits it for the lane's runner instead of jumping.
    /// </summary>
    public void LaneTapped(int slot, RaycastHit hit)
    {
        RaceObject obstacle = RaceController.instance.GetObj(hit.transform.gameObject);
        if (obstacle == null || !obstacle.destructible)
        {
            LaneTapped(slot);
            return;
        }
        ChickenAI ai = RunnerInLane(slot);
        if (ai != null)
        {
            ai.TapDestructible(obstacle);
        }
    }

    /// <summary>
    /// The player's unfinished leg of the slot's lane, which is the one running; the slot's lap
    /// does not matter. Null before the start or for another lane.
    /// </summary>
    private ChickenAI RunnerInLane(int slot)
    {
        if (!raceStarted || slot < 0 || slot / currentRace.relayLaps >= RacingTrack.instance.teams.Count)
        {
            return null;
        }
        return RacingTrack.instance.teams[slot / currentRace.relayLaps].insChicken.Find(x => playerChooks.Contains(x) && !finished.Contains(x));
    }

    protected override void FinishEvent()
    {
        raceStarted = false;
        // A win scores 20, as a training session does, and each place lower scores less; no
        // finish scores 0.
        int teams = RacingTrack.instance.teams.Count;
        int place = placings.FindIndex(x => x.isPlayerRaceTeam);
        int score = place < 0 ? 0 : 20 * (teams - place) / teams;
        _results = new EventResults(score);

        List<string> racerNames = new List<string>();
        for (int i = 0; i < GlobalEventManager.instance.playerRaceChookTeams.Length; i++)
        {
            racerNames.AddRange(GlobalEventManager.instance.playerRaceChookTeams[i].levels.ConvertAll(x => x.chookName));
        }
        GlobalEventManager.instance.StartCoroutine(ReturnToTrainingCentre(racerNames, score));
        base.FinishEvent();
    }

    /// <summary>
    /// The way back mirrors ChickenRaceLoader: the training centre is loaded before the race scene
    /// goes. Its racers are found by their chickens' names, and the experience panel shows what
    /// they gained: jumping from a training race, running from a race.
    /// </summary>
    IEnumerator ReturnToTrainingCentre(List<string> racerNames, int score)
    {
        AsyncOperation o = SceneManager.LoadSceneAsync("TrainingCenterScene", LoadSceneMode.Additive);
        yield return new WaitUntil(() => o.isDone);

        o = SceneManager.UnloadSceneAsync("Race_Default");
        yield return new WaitUntil(() => o.isDone);

        TrainingCenter trainingCenter = Object.FindObjectOfType<TrainingCenter>();
        List<int> racerIDs = new List<int>();
        for (int i = 0; i < trainingCenter.Racers.Length; i++)
        {
            ChickenRacer racer = trainingCenter.Racers[i];
            if (racer.ChickenID != -1 && racerNames.Contains(trainingCenter.Chickens[racer.ChickenID].Name))
            {
                racerIDs.Add(racer.ID);
            }
        }
        if (racerIDs.Count > 0)
        {
            trainingCenter.ApplyTrainingEXP(currentRace.isTrainigRace ? ChickenRacer.Stat.Jumping : ChickenRacer.Stat.Running, currentRace.raceTier + 1, racerIDs, score);
        }
    }
}
