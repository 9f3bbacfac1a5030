/*
 * Plain data for one race as used at runtime, plus per-chicken level values.
 * RaceController.MakeTrack reads its track length, lane and opponent counts, relayLaps, obstacle
 * count and lists, and raceId 0 marks the tutorial. relayLaps is used whether or not isRelay is
 * set, since ShowIf only hides it in the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Sirenix.OdinInspector;

[System.Serializable]
public struct playerChookStats{
	public string chookName;
	public float runningLevel;
	public float flyingLevel;
	public float jumpingLevel;
	public float fourthLevel;

	/// <summary>
	/// Integer levels are stored as floats, so later division by the level cap keeps fractions.
	/// </summary>
	public playerChookStats(int runLVL, int flyLVL, int jumpLVL, int fourthLVL, string name){
		chookName = name;
		runningLevel = runLVL;
		flyingLevel = flyLVL;
		jumpingLevel = jumpLVL;
		fourthLevel = fourthLVL;
	}
}

[System.Serializable]
public class RaceWave
{
	public int raceTier;
	public int raceId;
	public bool isRelay;
	[ShowIf("isRelay",true)] public int relayLaps = 3;
	public int numOpponents;
	public int numberOfPlayerLanes;
	public int trackLength = 10;

	[SerializeField]
	public List<RaceTeam> raceTeams = new List<RaceTeam>();

	
	public int numberOfObsticles = 4;

	public playerChookStats baseLevel;

	public bool isTrainigRace;

	public List<RaceObject> obsticlesToJump = new List<RaceObject>();
	public List<RaceObject> obsticlesToDestroy = new List<RaceObject>();

}
