// Stand-in for the Steam achievement service (Steamworks stats and achievements): no Steam client here, so it keeps
// the stats it is given and logs stats, progress and unlocked achievements with Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public class SteamAchievementHelper : MonoBehaviour
{
    public Dictionary<string, int> Stats = new Dictionary<string, int>();
    public List<string> Achievements = new List<string>();

    static SteamAchievementHelper instance;

    /// <summary>
    /// Made on first use when no scene holds one, so it is ready before any game script starts.
    /// </summary>
    public static SteamAchievementHelper Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("SteamAchievementHelper");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<SteamAchievementHelper>();
            }
            return instance;
        }
    }

    void Awake()
    {
        if (instance == null)
            instance = this;
    }

    public void SetStat(string name, int value)
    {
        Stats[name] = value;
    }

    public void StoreStats()
    {
        Debug.Log("Steam stats stored: " + string.Join(", ", Stats));
    }

    public void ShowAchievementProgress(string id, int current, int max)
    {
        Debug.Log("Steam achievement progress " + id + ": " + current + "/" + max);
    }

    public void SetAchievement(string id)
    {
        if (Achievements.Contains(id))
            return;

        Achievements.Add(id);
        Debug.Log("Steam achievement unlocked: " + id);
    }

    /// <summary>
    /// Stores the stats and shuts the service down; a later Instance starts a new one.
    /// </summary>
    public void DisposeEverything()
    {
        StoreStats();
        instance = null;
        Destroy(gameObject);
    }
}
