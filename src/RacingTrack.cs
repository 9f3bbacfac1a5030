/*
 * Lays out a race track for a race wave and slides a camera tracker along with the leading team.
 * SetTrack creates a Tracker object for the Cinemachine camera to follow. For each relay lap it
 * builds a foreground row before the first lane, track pieces and name labels for each racing
 * lane, and a background row after the last lane, along with start and end points. It then adds a
 * finish line and podium sized for at least three lanes. Teams register themselves. Once the race
 * has started, Update finds the counted team closest to its lane end and moves the tracker to its
 * active chicken's x. SetTrack has to run before a race starts, because it creates the tracker and
 * sets currentRace.
 */
using Cinemachine;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class RacingTrack : MonoBehaviour
{

    /// <summary>
    /// Set in Awake, so it points at the last track to wake.
    /// </summary>
    public static RacingTrack instance;
    public List<UnityEngine.Transform> startPoints = new List<UnityEngine.Transform>();
    public List<UnityEngine.Transform> endPoints = new List<UnityEngine.Transform>();
    /// <summary>
    /// Lanes sit this far apart along local z; trackLength is the x length of one relay lap.
    /// </summary>
    public float laneWidth = 1.5f;
    public float trackLength = 30;
    public List<RaceTeam> teams = new List<RaceTeam>();
    public GameObject trackPiece;
    public List<GameObject> backgrounds = new List<GameObject>();
    public List<GameObject> foregrounds = new List<GameObject>();
    public List<GameObject> endBackgrounds = new List<GameObject>();
    public List<GameObject> endForegrounds = new List<GameObject>();
    public List<RaceFinishObject> finishLines = new List<RaceFinishObject>();
    public List<RaceFinishObject> Podiums = new List<RaceFinishObject>();
    public List<Transform> placement = new List<Transform>();
    public List<TextMeshProUGUI> names = new List<TextMeshProUGUI>();
    public RaceWave currentRace;
    public CinemachineVirtualCamera cam;
    Transform tracker;
    public GameObject nameOBJ;
    public PodiumInteractionHelper podium;
    private void Awake()
    {
        instance = this;
    }

    public void RegisterTeam(RaceTeam team)
    {
        teams.Add(team);
    }
    private void Update()
    {
        if (!ChickenRun.instance.raceStarted)
        {
            return;
        }
        // _distToEnd and teamIndex hold the closest valid team found so far; -1 means no team has
        // been found yet.
        float _distToEnd = 0;
        int teamIndex = -1;
        int totalGroupCount = currentRace.numberOfPlayerLanes + currentRace.numOpponents;
        for (int i = 0; i < teams.Count; i++)
        {
            // The lane's end, centred as SetTrack lays the lanes when there are fewer than three.
            Vector3 endPosition = new Vector3(trackLength * currentRace.relayLaps, 0, i * laneWidth + (totalGroupCount < 3 ? 0.5f * (3 - (currentRace.numberOfPlayerLanes + currentRace.numOpponents)) : 0));

            // When the current race id is not 0, only player teams steer the camera.
            if (!teams[i].isPlayerRaceTeam && ChickenRun.instance.currentRace.raceId != 0)
            {
                continue;

            }

            // DstFromEnd returning -1 counts as having no distance, and such teams are skipped.
            float dstToEnd = teams[i].DstFromEnd(endPosition);

            // The first team with a valid distance sets the minimum. Later teams replace it only
            // if strictly closer, so a tie keeps the lower index.
            if (teamIndex == -1)
            {
                if (dstToEnd == -1)
                {
                    continue;
                }
                _distToEnd = teams[i].DstFromEnd(endPosition);
                teamIndex = i;
            }
            else
            {
                if (dstToEnd!= -1 && dstToEnd < _distToEnd)
                {
                    _distToEnd = teams[i].DstFromEnd(endPosition);
                    teamIndex = i;
                }
            }

        }

        if (teamIndex != -1)
        {
            // Only x changes, so the camera moves forward with the race and keeps its height and
            // side offset.
            tracker.localPosition = new Vector3(teams[teamIndex].GetActiveChook().transform.localPosition.x, tracker.localPosition.y, tracker.localPosition.z);
        }

    }
    public void SetTrack(RaceWave wave)
    {
        int startPointsNumber = 0;
        Vector3 position = Vector3.zero;
        GameObject newPiece = null;
        tracker = new GameObject("Tracker").transform;

        tracker.parent = this.transform;
        // The tracker starts 3.5 units ahead of the track origin.
        tracker.position = transform.position + transform.forward * 3.5f;
        cam.Follow = tracker;
        cam.LookAt = tracker;
        int groupCount = wave.numberOfPlayerLanes + wave.numOpponents;
        // Fewer than three lanes are shifted to sit centred in a three-lane width. With 2 lanes,
        // lineupPos is 0.5 * (3 - 2) = 0.5; with 1 lane it is 1; with three or more it is 0.
        float lineupPos = groupCount < 3 ? 0.5f * (3 - (wave.numberOfPlayerLanes + wave.numOpponents)) : 0;
        // i runs from -1 to the lane count. -1 is the foreground row, 0 to count-1 are the racing
        // lanes, and the final value is the background row; for 2 lanes that is -1, 0, 1, 2.
        for (int i = -1; i < wave.numberOfPlayerLanes + wave.numOpponents + 1; i++)
        {
            for (int j = 0; j < wave.relayLaps; j++)
            {
                if (i >= 0 && i < wave.numberOfPlayerLanes + wave.numOpponents)
                {
                    // Each lane gets a label 2 units into every lap, set half a lane to the side.
                    Vector3 namePosition = new Vector3(j * trackLength + 2, 0.01f, (i) * laneWidth - (laneWidth / 2) + lineupPos);
                    TextMeshProUGUI newName = Instantiate(nameOBJ, namePosition, Quaternion.Euler(90, 0, 0), transform).GetComponentInChildren<TextMeshProUGUI>();
                    newName.transform.parent.localPosition = namePosition;
                    names.Add(newName);
                }
                // Pieces are 10 units long, so a 30-unit lap uses x = 0, 1, 2 and places pieces at
                // 0, 10 and 20 plus j * trackLength.
                for (int x = 0; x < trackLength / 10; x++)
                {

                    if (i == -1)
                    {
                        // The roll is 0 to 9, and 0 to 2 skip the piece, so about 30 percent of
                        // foreground slots stay empty.
                        int percentChance = Random.Range(0, 10);


                        if (percentChance < 3)
                        {

                            continue;
                        }

                        int pieceNum = Random.Range(0, foregrounds.Count);
                        position = new Vector3(10 * x + j * trackLength, 0.01f, laneWidth * (i) - lineupPos);
                        newPiece = Instantiate(foregrounds[pieceNum], position, Quaternion.identity, transform);
                        newPiece.transform.localPosition = position;
                    }
                    else if (i < wave.numberOfPlayerLanes + wave.numOpponents)
                    {
                        position = new Vector3(10 * x + j * trackLength, 0.01f, laneWidth * (i) + lineupPos);
                        newPiece = Instantiate(trackPiece, position, Quaternion.Euler(0, 90, 0), transform);
                        newPiece.transform.localPosition = position;
                    }
                    else
                    {
                        int pieceNum = Random.Range(0, backgrounds.Count);
                        position = new Vector3(10 * x + j * trackLength, 0.01f, laneWidth * (i) + lineupPos);
                        newPiece = Instantiate(backgrounds[pieceNum], position, Quaternion.identity, transform);
                        newPiece.transform.localPosition = position;
                    }
                }

                // The foreground row gets no start or end points, but the background row does,
                // because only i == -1 is skipped.
                if (i == -1)
                {
                    continue;
                }
                // Start and end points are numbered in the order they are created; each end point
                // is one lap length past its start point.
                Transform startPoint = new GameObject("Start" + startPointsNumber).transform;

                startPoint.parent = this.transform;
                startPoint.transform.localPosition = new Vector3(j * trackLength, 0, i * laneWidth + lineupPos);
                startPoints.Add(startPoint);

                Transform endPoint = new GameObject("End " + startPointsNumber).transform;
                endPoint.parent = this.transform;
                endPoint.transform.localPosition = new Vector3((j + 1) * trackLength, 0, i * laneWidth + lineupPos);
                endPoints.Add(endPoint);

                startPointsNumber++;

            }
        }
        currentRace = wave;
        float width = laneWidth * (wave.numberOfPlayerLanes + wave.numOpponents) + lineupPos;

        // The finish line and podium sit 10 units before the end of the last lap; for two laps of
        // 30 that is 30 * 2 - 10 = 50.
        Vector3 finishPosition = new Vector3(trackLength * wave.relayLaps - 10, 0, 0);

        int numLanes = (wave.numberOfPlayerLanes + wave.numOpponents);
        // The prefabs are matched by lane count, and fewer than three lanes use the three-lane
        // prefab, matching the centring above.
        if (numLanes < 3)
        {
            numLanes = 3;
        }
        newPiece = Instantiate(finishLines.Find(z => z.numLanes == numLanes).gameObject, finishPosition, Quaternion.identity, transform);
        // The position is set again as the world-space version of the local point, because the
        // Instantiate call placed it at that point in world space.
        newPiece.transform.position = transform.TransformPoint(finishPosition);
        newPiece = Instantiate(Podiums.Find(z => z.numLanes == numLanes).gameObject, finishPosition, Quaternion.identity, transform);
        newPiece.transform.position = transform.TransformPoint(finishPosition);
        podium = FindObjectOfType<PodiumInteractionHelper>();
    }

    /// <summary>
    /// Returns the first team whose chicken list contains the AI, or null if none does.
    /// </summary>
    public RaceTeam GetTeam(ChickenAI myAI)
    {
        for (int i = 0; i < teams.Count; i++)
        {
            if(teams[i].insChicken.Contains(myAI))
            {
                 return teams[i];
            }
        }
        return null;
    }
}
