/*
 * Caches the ChickenAI on the same GameObject when it starts.
 */
using UnityEngine;

public class AnimationTriggers : MonoBehaviour {

	private ChickenAI myAI;
	void Start () {
		myAI = GetComponent<ChickenAI>();
	}
}
