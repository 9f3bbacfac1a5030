/*
 * Spawns pests as children of this object for a pest event. BeginPestEvent instantiates the given
 * prefab at the centre of the current farm bounds, at height 1.5. It points the pest at the wander
 * target and starts a group from the GroupManager found under it. The static instance is set in
 * Awake, so the last one to wake wins.
 */
using System.Collections.Generic;
using UnityEngine;

public class PestController : MonoBehaviour
{
	public static PestController instance;
	public GameObject wanderPoint;
	bool isActive = false;
	public List<GameObject> pests;

	public List<Pest> pestsInScene = new List<Pest>();

	public int maxBatsInGroup = 6;

	void Awake()
	{
		instance = this;
	}


	public GameObject BeginPestEvent(GameObject wanderTarget, GameObject currentPest){
		isActive = true;
		GameObject thisBoss = Instantiate(currentPest, transform);
		thisBoss.transform.position = FarmBoundsHandler.instance.CurrentFarmBounds.center;
		thisBoss.transform.position = new Vector3(thisBoss.transform.position.x, 1.5f, thisBoss.transform.position.z);
		Pest p = thisBoss.GetComponent<Pest>();
		p.SetTarget(wanderTarget);

		List<GroupManager> ins = new List<GroupManager>();
		// The pest's movement is only made in its Start, so its group trigger is taken directly.
		ins.Add(thisBoss.GetComponentInChildren<GroupManager>());
		GroupManagement.StartNewGroup(ins, true);
		return thisBoss;
	}

	/// <summary>
	/// Adds maxBatsInGroup copies to pests, each sent toward the same wander target.
	/// </summary>
	void SpawnBats(GameObject pest, GameObject wanderTarget){
		for(int x = 0; x < maxBatsInGroup; x++)
		{
			GameObject thisBat = Instantiate(pest, transform);
			thisBat.GetComponent<Pest>().Movement.SetWanderTarget(wanderTarget.transform);
			pests.Add(thisBat);
		}
	}


	void Update()
	{
		if(isActive)
		{
		}
	}

}
