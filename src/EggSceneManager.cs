/*
 * Waits for keypad Enter, then starts hatching the eggs in its list one at a time, spaced by
 * timeBetweenEggHatches seconds of TimeOfDay. Once every egg has begun, it flags the final one.
 * For each hatched egg it spawns a chook model, cycling through the material list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EggSceneManager : MonoBehaviour
{

    public float timeBetweenEggHatches = 1f;

    /// <summary>
    /// lastHatch starts at 0, so the first egg hatches once the TimeOfDay total passes the
    /// interval.
    /// </summary>
    float lastHatch;
    int currentIndex;
    public List<EggScript> eggs = new List<EggScript>();

    public GameObject chookModel;
    public List<Material> matsToApply;
    int matIndex;

    public static EggSceneManager instance = null;

    bool started;
    public static bool dance;
   
    private void Awake()
    {
        instance = this;
    }

    public void RegisterEgg(EggScript egg)
    {
    }

    // Update is called once per frame
    void Update()
    {
        if(!started)
        {
            if (Input.GetKeyDown(KeyCode.KeypadEnter)) started = true;
            return;
        }

        if (currentIndex >= eggs.Count)
        {
            // Once all eggs have begun hatching, this runs every frame and marks the final egg, so
            // that egg's hatch sets dance.
            eggs[currentIndex-1].isLast = true;
            return;
        }

        if(TimeOfDay.TotalTimeInSeconds-lastHatch > timeBetweenEggHatches)
        {
            eggs[currentIndex].BeginHatch();
            currentIndex++;
            lastHatch = TimeOfDay.TotalTimeInSeconds;
        }
    }

    public void SpawnNextChook(Vector3 pos)
    {
        GameObject chook = Instantiate(chookModel, pos, Quaternion.identity);
        chook.GetComponentInChildren<Renderer>().material = matsToApply[matIndex];
        matIndex++;
        // The material index wraps, so with three materials the chooks get 0, 1, 2, 0 and so on.
        if (matIndex >= matsToApply.Count) matIndex = 0;
    }
}
