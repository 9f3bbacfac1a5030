/*
 * Inspector asset describing a race. Changing isRelay, minimumRelayLengths or numberOfOpponents in
 * the editor calls UpdateList. UpdateList grows or trims opponentTeams to numberOfOpponents, and
 * the materials, levels and stamina of each team to one entry per relay leg. Turning relay off
 * first resets the leg count to 1.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

[CreateAssetMenu(fileName = "Race", menuName = "CheekyChooks/Races/Race")]
public class RaceSO : ScriptableObject
{
	public int RaceTier;
	public bool RaceComplete;
	public int RaceID = -1;
	public int trackLength = 10;
	[OnValueChanged("ChangeRelay")] public bool isRelay;
	[OnValueChanged("UpdateList")] [ShowIf("isRelay",true)] public int minimumRelayLengths = 1;
	public int minimumPlayerLanes = 1;
	[OnValueChanged("UpdateList")] public int numberOfOpponents = 2;
	public int numberOfObsticles = 4;
	public bool isTrainingRace;
	[ShowIf("isTrainingRace", true)] public TrainingType trainingType;
	public List<RaceObject> obsticlesToJump = new List<RaceObject>();
	public List<RaceObject> obsticlesToDestroy = new List<RaceObject>();
	public List<RaceTeam> opponentTeams = new List<RaceTeam>();

	public void ChangeRelay(){
		if(!isRelay)
			minimumRelayLengths = 1;
		UpdateList();
	}

	public void UpdateList(){
		for(int i = 0; i < numberOfOpponents; i ++ ){
			// True when team i does not exist yet.
			if(opponentTeams.Count-1 < i){
				opponentTeams.Add(new RaceTeam());
				// New teams get one empty entry per relay leg.
				opponentTeams[i].chooksMats = new List<Material>(new Material[minimumRelayLengths]);
				opponentTeams[i].levels = new List<playerChookStats>(new playerChookStats[minimumRelayLengths]);
				opponentTeams[i].stamina = new List<int>(new int[minimumRelayLengths]);
			}else{
				// Each pass adds at most one entry per list, and minimumRelayLengths passes are
				// enough to grow from empty; for 3 legs, a team with one level ends with three.
				for(int c = 0; c < minimumRelayLengths; c++) {
					if(opponentTeams[i].levels.Count < minimumRelayLengths)
						opponentTeams[i].levels.Add(new playerChookStats());
					if(opponentTeams[i].chooksMats.Count < minimumRelayLengths)
						opponentTeams[i].chooksMats.Add(null);
					if(opponentTeams[i].stamina.Count < minimumRelayLengths)
						opponentTeams[i].stamina.Add(0);
				}



				// Extra legs are removed from the end, so earlier legs keep their data.
				while(opponentTeams[i].levels.Count > minimumRelayLengths)
					opponentTeams[i].levels.RemoveAt(opponentTeams[i].levels.Count-1);

				while(opponentTeams[i].chooksMats.Count > minimumRelayLengths)
					opponentTeams[i].chooksMats.RemoveAt(opponentTeams[i].chooksMats.Count-1);

				while(opponentTeams[i].stamina.Count > minimumRelayLengths)
					opponentTeams[i].stamina.RemoveAt(opponentTeams[i].stamina.Count-1);
			}
		}

		// Surplus teams are dropped from the end.
		while(opponentTeams.Count > numberOfOpponents)
			opponentTeams.RemoveAt(opponentTeams.Count-1);
	}
}
