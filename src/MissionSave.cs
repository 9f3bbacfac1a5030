/*
 * Saved state of one mission, matched by ID.
 */
using System;

[Serializable]
public class MissionSave
{
	public int ID;

	public bool Unlocked;

	public bool Ready;

	public bool Completed;
}
