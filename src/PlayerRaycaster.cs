/*
 * Turns player input into lane taps for the chicken run. On mobile only the Began phase of the
 * first touch counts; otherwise the Chook0 to Chook5 buttons and the left mouse button are read.
 * Taps are raycast against mask up to 200 units, ignoring triggers. The hit is converted to
 * track-local space to work out a lane index.
 */
using UnityEngine;

public class PlayerRaycaster : MonoBehaviour
{
    public bool onMobile = false;
    RaycastHit hit;
    Vector3 lastPos;
    public RacingTrack track;
    public LayerMask mask;
    void Start()
    {
        track = FindObjectOfType<RacingTrack>();
    }

    void Update()
    {
        if(onMobile)
        {
            if(Input.touchCount <= 0)
                return;
            if(Input.GetTouch(0).phase == TouchPhase.Began)
            {
                Ray r = Camera.main.ScreenPointToRay(Input.GetTouch(0).position);
                if (Physics.Raycast(r, out hit, 200f, mask,QueryTriggerInteraction.Ignore))
                {
                    // Track-local z picks the lane and local x picks the lap.
                    Vector3 localPoint = track.transform.InverseTransformPoint(hit.point);
                    float segmentWidth = track.laneWidth;
                    // Lane times relayLaps plus the lap along x, as for the mouse below.
                    int laneZ = Mathf.Abs(Mathf.FloorToInt((((segmentWidth / 2f) + Mathf.Clamp(localPoint.z, 0, (6 * track.laneWidth))) / segmentWidth)) * track.currentRace.relayLaps) + Mathf.FloorToInt(Mathf.Abs(localPoint.x) / track.trackLength);
                    Debug.Log(laneZ);
                    // Indices above 6 are dropped before reaching ChickenRun.
                    if (laneZ > 6)
                        return;

                    ChickenRun.instance.LaneTapped(laneZ, hit);
                }
            }

        }
        else
        {
            for (int i = 0; i < 6; i++)
            {
                if (Input.GetButtonDown("Chook" + i.ToString()))
                {
                    // A button always taps the first lap of lane i, as index i * relayLaps.
                    ChickenRun.instance.LaneTapped(i * track.currentRace.relayLaps);
                }
            }

            if (Input.GetMouseButtonDown(0))
            {
                Ray r = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(r, out hit, 200f, mask,QueryTriggerInteraction.Ignore))
                {
                    Vector3 localPoint = track.transform.InverseTransformPoint(hit.point);
                    float segmentWidth = track.laneWidth;

                        // Example: laneWidth 2, local z 3 and relayLaps 2 give floor((1 + 3) / 2)
                        // = 2, times 2 = 4; local x 15 with trackLength 10 adds lap 1, so the lane
                        // is 5. The added half width rounds z to the nearest lane, and z is
                        // clamped to six lanes.
                        int laneZ = Mathf.Abs(Mathf.FloorToInt((((segmentWidth / 2f) + Mathf.Clamp(localPoint.z, 0, (6 * track.laneWidth))) / segmentWidth)) * track.currentRace.relayLaps);
                        int laneX = Mathf.FloorToInt(Mathf.Abs(localPoint.x) / track.trackLength);
                    Debug.Log("Lane Z: " + laneZ);
                    Debug.Log("Lane x: " + laneX);
                    Debug.Log((laneX + laneZ));

                    ChickenRun.instance.LaneTapped(laneX + laneZ, hit);
                }
            }
        }
    }
}
