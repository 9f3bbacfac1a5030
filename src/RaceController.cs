/*
 * Lays out the obstacles for a race and runs the tutorial prompts. MakeTrack walks each lane and
 * relay lap along x, asking PlaceObject for objects until the lap runs out or the per-lap limit is
 * met. PlaceObject picks a list and a weighted entry and rejects it if it would run past the end
 * of the lap. Otherwise it instantiates a copy on the track and records it for GetObj. DisplayText
 * sets slowDownActive while showing a prompt; DisableCanvas clears it and marks tutorial steps
 * done.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class RaceController : MonoBehaviour
{
    public static RaceController instance;
    RacingTrack racingTrack;
    RaceObject prevOBJ;

    public ChickenAI tutChook;
    public GameObject canvas;
    public bool slowDownActive = false;

    public float dstToCheck = 2.5f;
    public List<RaceObject> obsticlesToJump = new List<RaceObject>();
    public List<RaceObject> obsticlesToDestroy = new List<RaceObject>();

    public float maxRandomDistance = 5f;
    public float startDistanceAway = 2f;

    /// <summary>
    /// The wave MakeTrack last received; DisableCanvas reads its raceId.
    /// </summary>
    RaceWave currentLevel;
    /// <summary>
    /// Scratch list of weighted indices, rebuilt by each PlaceObject call.
    /// </summary>
    public List<int> chancees = new List<int>();
    public List<RaceObject> insObjects = new List<RaceObject>();

    void Start()
    {
        instance = this;
        racingTrack = FindObjectOfType<RacingTrack>();
    }

    public void MakeTrack(RaceWave currentLevel){
        this.currentLevel = currentLevel;
        RacingTrack.instance.trackLength = currentLevel.trackLength;
        RacingTrack.instance.SetTrack(currentLevel);
        obsticlesToJump = currentLevel.obsticlesToJump;
        obsticlesToDestroy = currentLevel.obsticlesToDestroy;

        int numOfObsticles = currentLevel.numberOfObsticles;
        int numLanes = currentLevel.numberOfPlayerLanes + currentLevel.numOpponents;
        Vector3 pos = Vector3.zero;

        // The step taken before each try is a third of an even spacing: a 24-long track with 4
        // obstacles steps 2.
        dstToCheck = racingTrack.trackLength / numOfObsticles / 3;

            for (int i = 0; i < numLanes; i++)
            {

                for (int x = 0;x < currentLevel.relayLaps; x++)
                {
                    int n = 0;
                    pos.x = x * racingTrack.trackLength;
                    // Lanes run along z; with fewer than three lanes the row shifts half a unit
                    // per missing lane, 0.5 for two lanes and 1 for one.
                    pos.z = i * racingTrack.laneWidth + (numLanes < 3 ? 0.5f * (3 - numLanes) : 0);
                    pos.x += startDistanceAway;
                    // The limit scales with the lap number, so with trackLength 10 lap 0 stops
                    // below 7.5 and lap 1 below 15.
                    while (pos.x < (racingTrack.trackLength - 2.5f) * (x + 1))
                    {

                        // At most numberOfObsticles are placed per lap.
                        if (n >= currentLevel.numberOfObsticles) { break; }
                        pos.x += dstToCheck;

                        RaceObject r = null;
                        r = PlaceObject(ref pos, x);
                        // A rejected pick is not counted, but pos.x has already moved on by
                        // dstToCheck, so the next try starts further along.
                        if (r == null) continue;

                        n += 1;
                        // PlaceObject has already added the collider extents and a random gap; the
                        // template width comes on top.
                        pos.x += r.width;
                        prevOBJ = r;
                    }
                }



            }

        }
    /// <summary>
    /// Shows the destroy prompt, or the first unfinished of the two jump steps; once both jump
    /// steps are done, a jump request shows nothing.
    /// </summary>
    public void DisplayText(bool jump){
        if(!jump){
            canvas.SetActive(true);
            TextMeshProUGUI f = tutChook.GetComponentInChildren<TextMeshProUGUI>();
            f.text = "Tap the objects to destroy!";
            slowDownActive = true;
        }else{
            if(!ChickenRun.instance.tutDone[1]){
                canvas.SetActive(true);
                TextMeshProUGUI f = tutChook.GetComponentInChildren<TextMeshProUGUI>();
                f.text = "Tap the Chook to jump!";
                slowDownActive = true;
            }else if(!ChickenRun.instance.tutDone[2]){
                canvas.SetActive(true);
                TextMeshProUGUI f = tutChook.GetComponentInChildren<TextMeshProUGUI>();
                f.text = "Tap the lane to jump!";
                slowDownActive = true;
            }

        }
    }
    public void DisableCanvas(bool jump){
        // Only race id 0 runs the tutorial; other races leave the canvas as it is.
        if(currentLevel.raceId != 0) { return; }
        
           canvas.SetActive(false);
        // Marks the same step DisplayText chose, so the two calls must come in matching pairs.
        if(jump){
            if(!ChickenRun.instance.tutDone[1]){
                ChickenRun.instance.tutDone[1] = true;
            }else if(!ChickenRun.instance.tutDone[2]){
                ChickenRun.instance.tutDone[2] = true;
            }

        }else{
            ChickenRun.instance.tutDone[0] = true;
        }
        slowDownActive = false;
    }

    RaceObject PlaceObject(ref Vector3 pos, int lap){
        
        chancees.Clear();

        // Outside training races, a roll of 7, 8 or 9 picks the destroy list, a 30% chance.
        int ran = Random.Range(0, 10);
        int picked = 0;

        List<RaceObject> obstacles;

        if(currentLevel.isTrainigRace){
            if(obsticlesToJump.Count > 0)
                obstacles = obsticlesToJump;
            else
                obstacles = obsticlesToDestroy;
            
        }else{
            if (ran > 6)
                obstacles = obsticlesToDestroy;
            else
                obstacles = obsticlesToJump;
        }

            
            // Each object is entered in chancees once per 10 of its chance, and the pick below
            // draws from those entries.
            for (int i = 0; i < obstacles.Count; i++){
                // chanceToSpawn is an int, so the division truncates first: 35 gives 3 entries and
                // 70 gives 7, a 30/70 split.
                for (int c = 0; c < Mathf.RoundToInt((obstacles[i].chanceToSpawn / 10)); c++)
                {
                    chancees.Add(i);
                }
            }


        // If no entry reaches 10, chancees is empty and this index throws.
        picked = chancees[Random.Range(0, chancees.Count)];

        // Leaves room for the width and the largest random gap, plus 5 units before the end of the
        // lap; with trackLength 10, lap 0 needs that sum at most 5.
        if ((pos.x + obstacles[picked].width + maxRandomDistance) > (racingTrack.trackLength * (lap + 1)) - 5f)
            return null;
        

        // A fresh copy per placement, so tap counts drop on the instance and not on the shared
        // template.
        RaceObject r = new RaceObject();

        r.toIns = obstacles[picked].toIns;
        r.numberOfTapsToDestroy = obstacles[picked].numberOfTapsToDestroy;
        r.width = obstacles[picked].width;
        r.widthCheck = obstacles[picked].widthCheck;
        r.chanceToSpawn = obstacles[picked].chanceToSpawn;
        r.destructible = obstacles[picked].destructible;
        r.rotation = obstacles[picked].rotation;

        GameObject thisOBJ = Instantiate(r.toIns, racingTrack.transform);

        r.Spawn(thisOBJ);

        Vector3 s = thisOBJ.GetComponent<Collider>().bounds.extents;

        // The collider half-extents are scaled per axis, and both the x and z parts push pos along
        // x.
        s.x *= r.widthCheck.x;
        s.z *= r.widthCheck.z;

        pos.x += s.x;
        pos.x += s.z;


        pos.x += Random.Range(0, maxRandomDistance);

        // pos is track-local, so it is converted to world space.
        thisOBJ.transform.position = racingTrack.transform.TransformPoint(pos);
        insObjects.Add(r);
        return r;
    }

    public RaceObject GetObj(GameObject obj){
        // Returns null when obj was not placed by PlaceObject.
        return insObjects.Find(x => x.instantiated == obj);
    }
}
