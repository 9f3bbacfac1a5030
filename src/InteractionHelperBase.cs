using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands a building's interaction points to chickens: as many chickens may register as there are
/// points, and each registered chicken holds at most one point. A point carrying a perching
/// chicken is lifted to its parent and goes back to its spot once the chicken gets off.
/// </summary>
public class InteractionHelperBase : MonoBehaviour, IInteractionHelper
{
	public AIInteractionPoint[] points = new AIInteractionPoint[0];
	public float liftSpeed = 5f;
	// The points no chicken holds.
	public List<AIInteractionPoint> availablePoints = new List<AIInteractionPoint>();
	// Registered chickens and the point each holds (null before it gets one).
	private Dictionary<ChickenAI, AIInteractionPoint> users = new Dictionary<ChickenAI, AIInteractionPoint>();

	public AIInteractionPoint[] Points { get { return points; } }
	// Kept from Awake so it can still be compared after the building is destroyed.
	public Transform thisTransform { get; private set; }

	private void Awake()
	{
		thisTransform = transform;
	}

	protected virtual void Start()
	{
		availablePoints = new List<AIInteractionPoint>(points);
	}

	protected virtual void Update()
	{
		for (int i = 0; i < points.Length; i++)
		{
			Transform point = points[i].transform;
			bool lift = points[i].beingUsed && !points[i].movingBack && point.GetComponentInChildren<ChickenAI>() != null;
			point.localPosition = Vector3.Lerp(point.localPosition, lift ? Vector3.zero : points[i].restPosition, liftSpeed * Time.deltaTime);
		}
	}

	/// <summary>
	/// A chicken registers once: asking again while registered fails, so Chess keeps the point it
	/// sits on when it starts a new turn.
	/// </summary>
	protected virtual bool RegisterAIToHelper(ChickenAI ai)
	{
		if (users.ContainsKey(ai) || users.Count >= points.Length)
			return false;
		users.Add(ai, null);
		return true;
	}

	/// <summary>
	/// The chicken's old point is freed first, so it may get the same point back when no other is
	/// free.
	/// </summary>
	protected virtual AIInteractionPoint GetPoint(ChickenAI ai)
	{
		AIInteractionPoint point;
		if (!users.TryGetValue(ai, out point))
			return null;
		FreePoint(point);
		users[ai] = null;
		if (availablePoints.Count <= 0)
			return null;

		int index = NextPointIndex();
		point = availablePoints[index];
		availablePoints.RemoveAt(index);
		users[ai] = point;
		return point;
	}

	protected virtual int NextPointIndex()
	{
		return Random.Range(0, availablePoints.Count);
	}

	public void UnRegisterAIToHelper(ChickenAI ai)
	{
		AIInteractionPoint point;
		if (!users.TryGetValue(ai, out point))
			return;
		FreePoint(point);
		users.Remove(ai);
	}

	/// <summary>
	/// Drops the chickens that have moved on without signing off (Wander clears the helper and the
	/// point without it) or have gone, so their points are free again.
	/// </summary>
	public void CheckUsers()
	{
		foreach (ChickenAI user in new List<ChickenAI>(users.Keys))
		{
			if (!user || !user.gameObject.activeInHierarchy || user.CurrentInteractionHelper != this || user.CurrentInteractionPoint == null)
				UnRegisterAIToHelper(user);
		}
	}

	private void FreePoint(AIInteractionPoint point)
	{
		if (point == null)
			return;
		point.beingUsed = false;
		if (!availablePoints.Contains(point))
			availablePoints.Add(point);
	}

	public virtual void UpdatePointPositions()
	{
		for (int i = 0; i < points.Length; i++)
		{
			// Child points, further in like a coop's, move with their parent.
			foreach (AIInteractionPoint point in points[i].GetComponentsInChildren<AIInteractionPoint>())
			{
				point.OnUpdatePosition();
			}
		}
	}

	/// <summary>
	/// After the building (or the farm gate) has moved: the stored spots are read again and every
	/// point that no chicken holds is offered again.
	/// </summary>
	public virtual void UpdateNextPoint(InteractionPointColChecker collisionChecker)
	{
		UpdatePointPositions();
		availablePoints.Clear();
		for (int i = 0; i < points.Length; i++)
		{
			if (!users.ContainsValue(points[i]))
				availablePoints.Add(points[i]);
		}
	}

	bool IInteractionHelper.RegisterAIToHelper(ChickenAI ai)
	{
		return RegisterAIToHelper(ai);
	}

	AIInteractionPoint IInteractionHelper.GetPoint(ChickenAI ai)
	{
		return GetPoint(ai);
	}
}
