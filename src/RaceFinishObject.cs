/*
 * Serializable component holding a lane count and a reference to an end object.
 */
using UnityEngine;

[System.Serializable]
public class RaceFinishObject : MonoBehaviour
{
	public int numLanes;
	public GameObject end;
}
