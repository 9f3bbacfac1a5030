/*
 * Moves the player from the training centre into a race scene. A single instance is kept alive
 * across scene loads. LoadRace stores the player's teams, picks the race preset and starts a
 * coroutine. The coroutine loads the race scene additively, then unloads the training centre, then
 * announces that the event has begun.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class ChickenRaceLoader : MonoBehaviour
{
    public static ChickenRaceLoader instance;
    bool racing = false;
    public string sceneToLoad;
    public string[] toUnload;

    private void Start()
    {
        // A second loader (the training centre loaded again) destroys its object and leaves the
        // first, kept across scenes, as instance.
        if (ChickenRaceLoader.instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this);
    }

    private void Update()
    {
        
    }

    public void LoadRace(int raceID, RaceTeam[] playerChookTeams, bool isTraining)
    {
        // A null argument leaves whatever teams the event manager already holds.
        if (playerChookTeams != null)
            GlobalEventManager.instance.playerRaceChookTeams = playerChookTeams;

        // Training races are looked up with raceID - 1, so their IDs start at 1. Normal waves are
        // looked up with raceID as it is.
        ChickenRun.instance.currentRace = isTraining ? RaceWavePresets.Instance.jumpTraining[raceID - 1] : RaceWavePresets.Instance.waves[raceID];
        StartCoroutine(LoadRace());
    }


    IEnumerator LoadRace()
    {
        // The race scene is fully loaded before the training scene is unloaded, and
        // PlayerBegunEvent fires only after both operations finish.
        AsyncOperation o = SceneManager.LoadSceneAsync("Race_Default", LoadSceneMode.Additive);
        yield return new WaitUntil(() => o.isDone);
        
        o = SceneManager.UnloadSceneAsync("TrainingCenterScene");

        yield return new WaitUntil(() => o.isDone);

        GlobalEventManager.instance.PlayerBegunEvent(ChickenRun.instance);
    }
}
