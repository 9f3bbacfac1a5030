using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the trigger around a chicken or pest: keeps the neighbours whose triggers overlap it,
/// the AIGroup the AI belongs to, and, while flying, whether anything is below to land on.
/// </summary>
public class GroupManager : MonoBehaviour
{
	public bool isLeader;
	// Layers a flying chicken may not land on (9: buildings).
	public LayerMask blockingLayers = 1 << 9;

	// Movements of every neighbour in range.
	public List<AIMovementBase> MyGroup = new List<AIMovementBase>();
	private List<GroupManager> neighbours = new List<GroupManager>();
	private List<AIMovementBase> vicinity = new List<AIMovementBase>();
	private IAI owner;
	private SphereCollider trigger;
	private bool flying;

	public AIGroup myGroup { get; private set; }
	public Transform Transform { get { return owner.myTransform; } }
	public AIMovementBase Movement { get { return owner.Movement; } }

	/// <summary>
	/// Movements of the neighbours in range that are in this AI's group.
	/// </summary>
	public List<AIMovementBase> inVicinity
	{
		get
		{
			vicinity.Clear();
			for (int i = 0; i < neighbours.Count; i++)
			{
				if (myGroup != null && myGroup.info.inGroup.Contains(neighbours[i]) && neighbours[i].Movement != null)
					vicinity.Add(neighbours[i].Movement);
			}
			return vicinity;
		}
	}

	/// <summary>
	/// The mean position of the group's members; without a group, the AI's own position.
	/// </summary>
	public Vector3 Center
	{
		get
		{
			Vector3 sum = Vector3.zero;
			int count = 0;
			for (int i = 0; myGroup != null && i < myGroup.info.inGroup.Count; i++)
			{
				if (myGroup.info.inGroup[i] == null)
					continue;
				sum += myGroup.info.inGroup[i].Transform.position;
				count++;
			}
			return count == 0 ? Transform.position : sum / count;
		}
	}

	/// <summary>
	/// Only counted while flying: the colliders of blocking layers within the trigger, so 0 means
	/// the chicken may land. One that the AI's body passes through (the coop it leaves) is no
	/// obstacle.
	/// </summary>
	public int intersectingColliders
	{
		get
		{
			if (!flying)
				return 0;
			Collider body = Transform.GetComponent<Collider>();
			int count = 0;
			foreach (Collider other in Physics.OverlapSphere(trigger.transform.position, trigger.radius, blockingLayers))
			{
				if (!Physics.GetIgnoreCollision(body, other))
					count++;
			}
			return count;
		}
	}

	private void Awake()
	{
		owner = GetComponentInParent<IAI>();
		trigger = GetComponent<SphereCollider>();
	}

	private void OnTriggerEnter(Collider other)
	{
		GroupManager neighbour = other.GetComponent<GroupManager>();
		if (neighbour == null || neighbour == this || neighbours.Contains(neighbour))
			return;
		neighbours.Add(neighbour);
		if (neighbour.Movement != null)
			MyGroup.Add(neighbour.Movement);
	}

	private void OnTriggerExit(Collider other)
	{
		GroupManager neighbour = other.GetComponent<GroupManager>();
		if (neighbour == null || !neighbours.Remove(neighbour))
			return;
		MyGroup.Remove(neighbour.Movement);
	}

	public AIGroup ThisAIsGroup()
	{
		return myGroup;
	}

	public bool HasGroup()
	{
		return myGroup != null;
	}

	public void EnterGroup(AIGroup group)
	{
		myGroup = group;
		isLeader = group.info.leader == this;
	}

	/// <summary>
	/// Leaves through GroupManagement, which hands the lead on when this AI led the group.
	/// </summary>
	public void AbandonGroup()
	{
		GroupManagement.AILeaveGroup(this, myGroup);
		myGroup = null;
		isLeader = false;
	}

	/// <summary>
	/// The chicken to follow: the member just ahead of this one in the group, or the leader for
	/// the first member.
	/// </summary>
	public ChickenAI GetBuddy()
	{
		if (myGroup == null)
			return null;
		int index = myGroup.info.inGroup.IndexOf(this);
		GroupManager ahead = index > 0 ? myGroup.info.inGroup[index - 1] : myGroup.info.leader;
		return ahead == null || ahead == this ? null : ahead.owner as ChickenAI;
	}

	/// <summary>
	/// True when every other member of the group is within the trigger.
	/// </summary>
	public bool CheckWeHaveAllAI()
	{
		if (myGroup == null)
			return true;
		for (int i = 0; i < myGroup.info.inGroup.Count; i++)
		{
			GroupManager member = myGroup.info.inGroup[i];
			if (member != null && member != this && !neighbours.Contains(member))
				return false;
		}
		return true;
	}

	public void AIFlying()
	{
		flying = true;
	}

	public void AIStopFlying()
	{
		flying = false;
	}
}
