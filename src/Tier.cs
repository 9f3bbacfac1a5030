/*
 * Serializable state of one mission tier: its number, unlock flag, in-progress and completed
 * mission IDs, and its UI elements.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

[System.Serializable]
public class Tier
{
	public int TierNumber;

	public bool Unlocked;

    public List<int> InProgressMissionIDs;

    public List<int> CompletedMissionIDs;

    public TextMeshProUGUI TierButton;

    public GameObject ReadyUI;
    public int ReadyAmount;
}
