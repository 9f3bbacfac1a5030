using UnityEngine;

/// <summary>
/// Keeps the farm's interaction points valid: a moved building's points are re-read at once, and
/// once the farm has loaded, every few seconds all points are re-read and the points of chickens
/// that moved on without signing off are freed.
/// </summary>
public class InteractionPointManager : MonoBehaviour
{
	public static InteractionPointManager instance;

	public float timeBetweenChecks = 5f;

	private bool checkingPoints;
	private float lastCheck;

	private void Awake()
	{
		instance = this;
	}

	private void Update()
	{
		if (!checkingPoints || TimeOfDay.TotalTimeInSeconds - lastCheck < timeBetweenChecks)
			return;
		CheckPoints();
	}

	public void BeginCheckingPoints()
	{
		checkingPoints = true;
		CheckPoints();
	}

	private void CheckPoints()
	{
		lastCheck = TimeOfDay.TotalTimeInSeconds;
		foreach (AIInteractionPoint point in FindObjectsOfType<AIInteractionPoint>())
		{
			point.OnUpdatePosition();
		}
		foreach (InteractionHelperBase helper in FindObjectsOfType<InteractionHelperBase>())
		{
			helper.CheckUsers();
		}
	}

	public void BuildingMoved(BuildingInScene building)
	{
		foreach (AIInteractionPoint point in building.GetComponentsInChildren<AIInteractionPoint>())
		{
			point.OnUpdatePosition();
		}
	}
}
