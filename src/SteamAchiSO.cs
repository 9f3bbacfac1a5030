/*
 * Rebuilds a map from mission index to Steam achievement ID by scanning the MissionsHandler in an
 * open scene, run from an inspector button and kept in this asset.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

[CreateAssetMenu(fileName = "Steam Achievement Scriptable Object", menuName = "DallaLix/Steam Achi SO")]
public class SteamAchiSO : SerializedScriptableObject {
	[OdinSerialize, DictionaryDrawerSettings(IsReadOnly = false, DisplayMode = DictionaryDisplayOptions.ExpandedFoldout), ShowInInspector]
	public Dictionary<int, string> AchievementIDs = new Dictionary<int, string>();

	[Button]
	public void GetMissionsToAchievements() {
		MissionsHandler missionsHandler = FindObjectOfType<MissionsHandler>();

		// Clearing first drops missions that no longer carry an achievement.
		AchievementIDs.Clear();

		// Keys are list positions: if only missions 0 and 3 have achievements, the keys are 0 and
		// 3, and reordering AllMissions changes them.
		for (int i = 0; i < missionsHandler.AllMissions.Count; i++) {
			if (missionsHandler.AllMissions[i].HasSteamAchievement) {
				AchievementIDs.Add(i, missionsHandler.AllMissions[i].SteamAchievementID);
			}
		}
	}
}
