/*
 * Serializable record of one feed's ID, unlock value, name, cost and stamina values.
 */
using UnityEngine;
using TMPro;

[System.Serializable]
public class FeedClass 
{
	public int ID;
	public int Unlocked;

	public string Name;
	public int StaminaGive;
	public int MaxStamina;

	public long Cost;

}
