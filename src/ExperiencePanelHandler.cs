using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The training centre's results panel. It holds the training centre's own racer, chicken and feed
/// arrays, so the gains the rows apply are kept in the save.
/// </summary>
public class ExperiencePanelHandler : MonoBehaviour
{
    public GameObject ExperiencePanel;
    public ExperienceRacerUI[] RacerRows;

    public ChickenRacer[] Racers;
    public Chicken[] Chickens;
    public FeedClass[] Feed;

    public List<Sprite> NormalImages;
    public List<Sprite> RareImages;
    public List<Sprite> GoldenImages;

    public Sprite StaminaSprite;
    public Sprite RunSprite;
    public Sprite JumpSprite;

    public bool LeveledStamina;
    public ChickenRacer.Stat LeveledStat;
    public int FeedID;

    public void SetRacers(ChickenRacer[] racers)
    {
        Racers = racers;
    }

    public void SetChickens(Chicken[] chickens)
    {
        Chickens = chickens;
    }

    public void SetImages(List<Sprite> normalImages, List<Sprite> rareImages, List<Sprite> goldenImages)
    {
        NormalImages = normalImages;
        RareImages = rareImages;
        GoldenImages = goldenImages;
    }

    public void SetFeed(FeedClass[] feed)
    {
        Feed = feed;
    }

    /// <summary>
    /// One row per racer applies and animates its gain; rows beyond the racers are hidden.
    /// </summary>
    public void ShowExperiencePanel(List<int> racerIDs, uint amount, ChickenRacer.Stat stat, bool isStamina, int feedID)
    {
        LeveledStat = stat;
        LeveledStamina = isStamina;
        FeedID = feedID;

        ExperiencePanel.SetActive(true);

        for (int i = 0; i < RacerRows.Length; i++)
        {
            RacerRows[i].gameObject.SetActive(i < racerIDs.Count);

            if (i < racerIDs.Count)
                RacerRows[i].StartUpdating(racerIDs[i], amount);
        }
    }

    public void HideExperiencePanel()
    {
        ExperiencePanel.SetActive(false);
    }
}
