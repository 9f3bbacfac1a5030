/*
 * Builds the race wave lists from the RaceSO assets in the Races resources folder. MakeMagic
 * clears the three lists and copies each asset's settings into a new RaceWave. It sorts each wave
 * into jump training, run training or the main waves, then orders the main waves by race id.
 * MakeMagic runs on enable and from an inspector button. GetAllRacesOfTier filters the main waves
 * by tier.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "RacePresets", menuName = "CheekyChooks/Races/RacePresets")]
public class RaceWavePresets : ScriptableObject
{
    private static RaceWavePresets instance;

    public static RaceWavePresets Instance
    {
        get
        {
            // Each access searches the loaded objects and uses the first match. If there is none,
            // a new instance is created, and its OnEnable fills the lists.
            var presets = Resources.FindObjectsOfTypeAll<RaceWavePresets>();

            if (presets.Length > 0)
            {
                instance = presets[0];
            }
            else
            {
                instance = CreateInstance<RaceWavePresets>();
            }

            return instance;
        }
    }
    void Start()
    {
        MakeMagic();
    }

    private void OnEnable()
    {
        MakeMagic();
    }

    [Button]
    public void MakeMagic()
    {
        // The lists are cleared first, so repeated calls do not add the same waves twice.
        waves.Clear();
        jumpTraining.Clear();
        runTraining.Clear();
        RaceSO[] wavePresets = Resources.LoadAll("Races", typeof(RaceSO)).Cast<RaceSO>().ToArray();

        for (int i = 0; i < wavePresets.Length; i++)
        {
            RaceWave wave = new RaceWave();
            wave.raceId = wavePresets[i].RaceID;
            wave.raceTier = wavePresets[i].RaceTier;
            wave.isRelay = wavePresets[i].isRelay;
            wave.numberOfObsticles = wavePresets[i].numberOfObsticles;
            wave.numOpponents = wavePresets[i].numberOfOpponents;
            wave.numberOfPlayerLanes = wavePresets[i].minimumPlayerLanes;
            wave.obsticlesToDestroy = wavePresets[i].obsticlesToDestroy;
            wave.obsticlesToJump = wavePresets[i].obsticlesToJump;
            wave.relayLaps = wavePresets[i].minimumRelayLengths;
            wave.raceTeams= wavePresets[i].opponentTeams;
            wave.trackLength = wavePresets[i].trackLength;
            wave.isTrainigRace = wavePresets[i].isTrainingRace;
            // Training races go only to their training list, and any training type other than
            // Jumping counts as running.
            if (wave.isTrainigRace)
            {
                if (wavePresets[i].trainingType == TrainingType.Jumping)
                {
                    jumpTraining.Add(wave);

                }
                else
                {
                    runTraining.Add(wave);
                }
            }
            else
            {
                waves.Add(wave);
            }

        }

        // Only the main list is sorted; the training lists keep the order the assets loaded in.
        waves = waves.OrderBy(x => x.raceId).ToList();
    }
    public List<RaceWave> waves = new List<RaceWave>();
    public List<RaceWave> jumpTraining = new List<RaceWave>();
    public List<RaceWave> runTraining = new List<RaceWave>();

    public RaceWave[] GetAllRacesOfTier(int tier)
    {
        // Returns an empty array when no wave has that tier.
        return waves.FindAll(x => x.raceTier == tier).ToArray();
    }
}
