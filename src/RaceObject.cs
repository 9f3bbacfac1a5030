/*
 * Describes one obstacle: its prefab, spawn weight, spacing, rotation, and whether taps can break
 * it. Spawn binds an instance and applies the rotation. OnHit counts taps only once the race has
 * started. When the count reaches zero, the first child is detached to the track as a break effect
 * for three seconds and the obstacle is destroyed.
 */
using UnityEngine;
using Sirenix.OdinInspector;

[System.Serializable]
public class RaceObject
{
    public GameObject toIns;
    [HideInInspector]
    public GameObject instantiated;
    public bool destructible;
    [ShowIf("destructible", true)] public int numberOfTapsToDestroy;
    public float width;
    public Vector3 rotation;
    public Vector3 widthCheck;

    [Range(0, 100)]
    public int chanceToSpawn;

    public void Spawn(GameObject obj)
    {
        instantiated = obj;
        instantiated.transform.eulerAngles = rotation;
    }

    public void OnHit(){
        if(!destructible)
            return;
        if(!ChickenRun.instance.raceStarted){
            return;
        }
        numberOfTapsToDestroy -- ;
        if(numberOfTapsToDestroy <= 0){
            GameObject breakEffect = instantiated.transform.GetChild(0).gameObject;
            breakEffect.SetActive(true);
            breakEffect.transform.parent = RacingTrack.instance.transform;
            GameObject.Destroy(instantiated);
            GameObject.Destroy(breakEffect, 3f);
        }
    }
}
