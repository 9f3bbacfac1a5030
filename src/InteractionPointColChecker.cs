/*
 * Runs a placement check by moving a trigger sphere from point to point of the current helper's
 * Points, one point per pass of Update. After it has tested every point, it sets canPlace to true
 * if at least one point had no intersecting colliders. SetUpCollisionChecker arms a scan once; a
 * second call does nothing until NewPoint or ResetCollisionChecker clears pointInit. Update pauses
 * after each move, for timeWait and then for more than one physics step, so that trigger events
 * can update intersectingColliders before it is read.
 */
using UnityEngine;

public class InteractionPointColChecker : ConstructionCollisionBase<SphereCollider>
{
	private IInteractionHelper currentHelper;

	private float timeSet;

	private float timeWait = 0.02f;

	public float timeOfMove;

	public float timeToWait = 0.5f;

	public int currentIndex = -1;

	private bool justPlaced;

	public bool pointInit;

	/// <summary>
	/// Gets one true for each tested point that was clear during the current pass over Points. It
	/// is cleared when the pass ends.
	/// </summary>
	private System.Collections.Generic.List<bool> canBePlaced = new System.Collections.Generic.List<bool>();

	/// <summary>
	/// Returns false and changes nothing if a scan is already armed. Otherwise it stores the
	/// helper, enables the trigger, starts the wait clock and clears the previous result.
	/// </summary>
	public override bool SetUpCollisionChecker(SphereCollider collider, IInteractionHelper helper)
	{
		if (pointInit)
		{
			return false;
		}
		currentHelper = helper;
		triggerCollider.enabled = true;
		timeOfMove = TimeOfDay.TotalTimeInSeconds;
		pointInit = true;
		canPlace = false;
		canBePlaced.Clear();
		return true;
	}

	/// <summary>
	/// Dropping the helper makes Update take its early-return branch from then on.
	/// </summary>
	public void OnBuildingDelete()
	{
		currentHelper = null;
		ResetCollisionChecker();
	}

	public void NewPoint()
	{
		pointInit = false;
	}

	/// <summary>
	/// Exits from the prev object are ignored, so they do not reach the base handling.
	/// </summary>
	protected override void OnTriggerExit(Collider other)
	{
		if (prev && other.gameObject == prev)
		{
			return;
		}
		base.OnTriggerExit(other);
	}

	/// <summary>
	/// A timeOfMove of 0 means no move has been recorded, so this returns false. Otherwise it needs
	/// more than one fixedDeltaTime to have passed since the last move.
	/// </summary>
	public bool WaitedLongEnough()
	{
		if (TimeOfDay.TotalTimeInSeconds - timeOfMove > Time.fixedDeltaTime && timeOfMove != 0f)
		{
			return true;
		}
		return false;
	}

	public override void ResetCollisionChecker()
	{
		pointInit = false;
		canBePlaced.Clear();
		triggerCollider.enabled = false;
		base.ResetCollisionChecker();
	}

	protected override void Update()
	{
		if (!constructionHandler.IsConstructing || currentHelper == null)
		{
			// When not constructing, it still asks the helper to refresh point positions if a
			// placement happened and the helper's transform still exists.
			if (justPlaced && currentHelper != null && currentHelper.thisTransform != null)
			{
				currentHelper.UpdatePointPositions();
			}
			return;
		}
		// A clear point found earlier in this pass is enough to allow placement before the pass
		// finishes.
		if (canBePlaced.Contains(true))
		{
			canPlace = true;
		}
		// For up to timeWait after the last move, it returns and tests nothing.
		if (!(timeSet == 0f) && !(TimeOfDay.TotalTimeInSeconds - timeSet > timeWait))
		{
			justPlaced = true;
			return;
		}
		if (!WaitedLongEnough())
		{
			return;
		}
		// This reads the overlap count at the point the sphere moved to on the previous pass. At
		// -1 there is no such point yet, so nothing is recorded. With three points, index -1 moves
		// the sphere to 0, index 0 tests 0 and moves to 1, and so on, until index 2 tests 2 and
		// the increment to 3 ends the pass.
		if (intersectingColliders <= 0 && currentIndex > -1)
		{
			canBePlaced.Add(true);
		}
		currentIndex++;
		// At the end of a pass, the final result is set, the index goes back to -1 and the flags
		// are cleared, so the next pass starts fresh.
		if (currentIndex >= currentHelper.Points.Length)
		{
			if (!canBePlaced.Contains(true))
			{
				canPlace = false;
			}
			else
			{
				canPlace = true;
			}
			currentIndex = -1;
			canBePlaced.Clear();
			return;
		}
		SetPos(currentHelper.Points[currentIndex].transform, true);
		// The count carries through the move: an overlap covering the old and the new position
		// sends no new Enter, and one left behind sends its Exit.
		timeOfMove = TimeOfDay.TotalTimeInSeconds;
		timeSet = TimeOfDay.TotalTimeInSeconds;
		justPlaced = true;
	}
}
