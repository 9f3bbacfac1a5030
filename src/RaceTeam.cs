/*
 * One team of chickens in a race, with their materials, levels, stamina and per-chicken stat sets.
 * InitializeTeam turns the four levels of each chicken into four scaled stat sets through the
 * global curve. DstFromEnd treats the first chicken whose rigidbody is not kinematic as the
 * runner. It caches that chicken for GetActiveChook and measures its distance to the lane end.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RaceTeam
{
	public int myTeamNumber;

	[SerializeField]
	public List<Material> chooksMats = new List<Material>();
	public List<ChickenAI> insChicken = new List<ChickenAI>();

	public List<playerChookStats> levels = new List<playerChookStats>();

	/// <summary>
	/// One array per instantiated chicken, indexed 0 flying, 1 running, 2 jumping, 3 fourth.
	/// </summary>
	public List<RaceAIStats[]> chookStats { get; set; } = new List<RaceAIStats[]>();
	public List<int> stamina = new List<int>();


	public bool isPlayerRaceTeam;
	Transform activeChook;


	public RaceTeam(){

	}

	public RaceTeam(List<Material> materialsToApply, List<playerChookStats> levels, List<int> stamina){
		chooksMats = materialsToApply;
		this.levels = levels;
		this.stamina = stamina;
	}

	public float DstFromEnd(Vector3 laneEnd){
		for(int x = 0; x < insChicken.Count; x ++){
			if(!insChicken[x].Movement.myRigidbody.isKinematic){
				activeChook = insChicken[x].myTransform;
				return Vector3.Distance(insChicken[x].transform.position, laneEnd);
			}
		}
		// Returns -1 when every chicken is kinematic; the cached chook then stays as it was.
		return -1;
	}

	public Transform GetActiveChook(){
		return activeChook;
	}

	public void InitializeTeam(bool ai, bool isPlayerTeam){
		isPlayerRaceTeam = isPlayerTeam;

		// levels needs an entry for each chicken index, and chookStats is appended to, never
		// cleared.
		for(int i = 0; i < insChicken.Count; i ++ ){
			RaceAIStats[] stats = new RaceAIStats[4];
			float tweaker = 0;
			// Levels are divided by the level cap before the curve, so level 25 reads it at 0.5.
			tweaker = GlobalEventManager.instance.raceChookAffecterCurve.Evaluate(levels[i].flyingLevel/ChickenRacer.MaxLevel);
			RaceAIStats myStats = insChicken[i].Movement.Stats as RaceAIStats;
			
			stats[0] = myStats.SetStats(tweaker, ai);

			tweaker = GlobalEventManager.instance.raceChookAffecterCurve.Evaluate(levels[i].runningLevel/ChickenRacer.MaxLevel);
			stats[1] = myStats.SetStats(tweaker, ai);

			tweaker = GlobalEventManager.instance.raceChookAffecterCurve.Evaluate(levels[i].jumpingLevel/ChickenRacer.MaxLevel);
			stats[2] = myStats.SetStats(tweaker, ai);

			tweaker = GlobalEventManager.instance.raceChookAffecterCurve.Evaluate(levels[i].fourthLevel/ChickenRacer.MaxLevel);
			stats[3] = myStats.SetStats(tweaker, ai);
			chookStats.Add(stats);
		}
		
	}
}
