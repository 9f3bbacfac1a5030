/*
 * Drives the training center's menu panels (options, racer list, training, feeding, race, chicken
 * and racer info) and fills them with racer, chicken and feed data read from a TrainingCenter.
 * Each tracked toggle first closes the panels it conflicts with through their own toggles, then
 * flips its private open flag and runs an In transition, or on close either an Out transition or a
 * hand-off to AddItemToPrevLerps. Training and feeding are both step-by-step selections: picking
 * chooks builds a list and a display name, picking a stat or feed raises the panel animator's
 * Step, and the start button passes the list to TrainingCenter. Shared state is the open flags and
 * the two selection lists; the training list is also emptied whenever the racer info panel closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;
using static GameController;



public class UIHandlerTrainingCenter : MonoBehaviour
{
    #region Members

    /// <summary>
    /// Source of racers, chickens, unlock data, feed and costs; Start falls back to a scene search
    /// if it is left unassigned.
    /// </summary>
    public TrainingCenter trainingCenter;
    /// <summary>
    /// Runs every panel's In and Out animation; its LerpSpeed is the speed passed on each call.
    /// </summary>
    public TransitionManager transitionManager;

    public Animator MoreInfoUIAnimator;
    public Image MoreInfoToggleButton;

    public Sprite MoreInfoClosedSprite;
    public Sprite MoreInfoOpenedSprite;

    public Transform RacersPanel;

    public Transform RacerTrainingPanel;

    public Transform RacerFeedingPanel;

    public Transform RacePanel;

    public Transform OptionsPanel;

    public Transform ChickenPanel;

    #region Racer Information

    [FoldoutGroup("Racer Info Panel")]
    public Transform RacerInfoPanel;

    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerNameText;
    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerRarityText;
    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerStaminaText;
    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerRacesWonText;
    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerRunningLvlText;
    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerJumpingLvlText;
    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerRunningXPText;
    [FoldoutGroup("Racer Info Panel")]
    public TextMeshProUGUI RacerJumpingXPText;

    [FoldoutGroup("Racer Info Panel")]
    public Image RacerImage;
    [FoldoutGroup("Racer Info Panel")]
    public Image RacerRunningXPImage;
    [FoldoutGroup("Racer Info Panel")]
    public Image RacerJumpingXPImage;
    #endregion

    #region Racer Training Information
    /// <summary>
    /// Racer slots of the training panel, matched by index to trainingCenter.RacerUnlocks, so
    /// RacerUnlocks needs at least this many entries.
    /// </summary>
    [FoldoutGroup("Racer Training Panel")]
    public RacerUI[] TrainingRacerArray;

    [FoldoutGroup("Racer Training Panel")]
    public Animator TrainingPanelAnimator;
    [FoldoutGroup("Racer Training Panel")]
    public TextMeshProUGUI TrainingPanelDescriptionText;
    [FoldoutGroup("Racer Training Panel")]
    public TextMeshProUGUI TrainingPanelCostText;
    /// <summary>
    /// Progress shown by the training animator's Step value: 1 once a chook is picked, 2 once a
    /// stat is picked; it only ever goes up.
    /// </summary>
    [FoldoutGroup("Racer Training Panel")]
    [ReadOnly]
    public int CurrentTrainingPanelStep;
    /// <summary>
    /// Used in the description text before any stat is picked, so the text shows whatever value
    /// this holds at that point.
    /// </summary>
    [FoldoutGroup("Racer Training Panel")]
    [ReadOnly]
    public ChickenRacer.Stat SelectedTrainingStat;
    /// <summary>
    /// Display form of the selection: one name, "A &amp; B" for two, or "N Chooks" for three or
    /// more.
    /// </summary>
    [FoldoutGroup("Racer Training Panel")]
    [ReadOnly]
    public string SelectedRacerNameTraining;
    /// <summary>
    /// Racers picked for training; the same list is passed to TrainingCenter.DoTraining and is
    /// cleared when the racer info panel closes.
    /// </summary>
    [FoldoutGroup("Racer Training Panel")]
    [ReadOnly]
    public List<ChickenRacer> SelectedChickenRacersTraining;
    #endregion

    #region Racer Feeding Information
    /// <summary>
    /// Racer slots of the feeding panel, matched by index to trainingCenter.RacerUnlocks like the
    /// training slots.
    /// </summary>
    [FoldoutGroup("Racer Feeding Panel")]
    public RacerUI[] FeedingRacerArray;
    /// <summary>
    /// Lock overlays, one per entry in trainingCenter.Feed and in the same order, shown by
    /// CheckUnlockedFeed for feed that is not unlocked.
    /// </summary>
    [FoldoutGroup("Racer Feeding Panel")]
    public GameObject[] FeedLockedObjects;

    [FoldoutGroup("Racer Feeding Panel")]
    public Animator FeedingPanelAnimator;
    [FoldoutGroup("Racer Feeding Panel")]
    public TextMeshProUGUI FeedingPanelDescriptionText;
    [FoldoutGroup("Racer Feeding Panel")]
    public TextMeshProUGUI FeedingPanelCostText;
    /// <summary>
    /// Same meaning as the training step: 1 after a chook is picked, 2 after a feed is picked,
    /// never lowered.
    /// </summary>
    [FoldoutGroup("Racer Feeding Panel")]
    [ReadOnly]
    public int CurrentFeedingPanelStep;
    /// <summary>
    /// Index into trainingCenter.Feed used for the description and cost; texts built before
    /// FeedingSelectFeed runs use whatever index this holds.
    /// </summary>
    [FoldoutGroup("Racer Feeding Panel")]
    [ReadOnly]
    public int SelectedFeedID;
    [FoldoutGroup("Racer Feeding Panel")]
    [ReadOnly]
    public string SelectedRacerNameFeeding;
    [FoldoutGroup("Racer Feeding Panel")]
    [ReadOnly]
    public List<ChickenRacer> SelectedChickenRacersFeeding;
    #endregion

    /// <summary>
    /// Open flags for each panel; each toggle reads the others' flags to decide which panels to
    /// close and how to close its own.
    /// </summary>
    private bool _moreInfoOpen;
    private bool _racersPanelOpen;
    private bool _optionsPanelOpen;
    private bool _chickenPanelOpen;
    private bool _racersInfoPanelOpen;
    private bool _racersTrainingOpen;
    private bool _racePanelOpen;
    private bool _racersFeedingOpen;

    /// <summary>
    /// Scratch value for the XP bar fill, overwritten for running and then jumping.
    /// </summary>
    private float _percentageCalc;

    /// <summary>
    /// Racer and chicken last looked up by AssignRacerInfo; each call replaces both.
    /// </summary>
    private ChickenRacer _tempRacer;
    private Chicken _tempChicken;

    /// <summary>
    /// Cached hash of the "Open" animator parameter; ToggleMoreUI needs Start to have run first so
    /// this holds the real hash.
    /// </summary>
    private int _openHash;
    #endregion

    #region Main Methods
    // Start is called before the first frame update
    void Start()
    {
        // Hashing once here avoids hashing the string on every toggle.
        _openHash = Animator.StringToHash("Open");

        if (!trainingCenter)
            trainingCenter = FindObjectOfType<TrainingCenter>();
    }

    public void PlaySound()
    {
        // Relies on the AudioManager singleton being present when a UI button calls this.
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
    }

    /// <summary>
    /// Flips the extra-info drawer and keeps the button sprite in step with the animator's "Open"
    /// state.
    /// </summary>
    public void ToggleMoreUI()
    {
        _moreInfoOpen = !_moreInfoOpen;
        MoreInfoUIAnimator.SetBool(_openHash, _moreInfoOpen);

        if(_moreInfoOpen)
        {
            MoreInfoToggleButton.sprite = MoreInfoOpenedSprite;
        }
        else
        {
            MoreInfoToggleButton.sprite = MoreInfoClosedSprite;
        }
    }
    #endregion

    #region Panel Methods
    /// <summary>
    /// Opening options first closes the racer list, chicken, race and feeding panels; the training
    /// panel is left as it is.
    /// </summary>
    public void ToggleOptionsPanel()
    {
        //Close other panels
        if (_racersPanelOpen)
        {
            ToggleRacersPanel(false);
        }
        if (_chickenPanelOpen)
        {
            ToggleChickenPanel();
        }
        if (_racePanelOpen)
        {
            ToggleRacePanel();
        }
        if(_racersFeedingOpen)
        {
            ToggleRacerFeedingPanel();
        }

        // The flag flips only after the closes above, so the nested toggles still see options in
        // its old state.
        _optionsPanelOpen = !_optionsPanelOpen;

        if (_optionsPanelOpen)
        {
            // Activated before the transition, since an inactive panel would not be seen animating
            // in.
            if (!OptionsPanel.gameObject.activeSelf)
            {
                OptionsPanel.gameObject.SetActive(true);
            }

            transitionManager.BeginTransition(OptionsPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, true, true, transitionManager.LerpSpeed);
        }
        else
        {
            // Training is the one checked panel that is not closed above, so closing options while
            // training is open hands the panel to AddItemToPrevLerps instead of animating it out.
            if (_racersPanelOpen || _racersTrainingOpen || _racePanelOpen || _racersFeedingOpen)
            {
                transitionManager.AddItemToPrevLerps(OptionsPanel);
            }
            else
            {
                transitionManager.BeginTransition(OptionsPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
            }
        }
    }

    /// <summary>
    /// Opening the racer list closes options, the racer info panel, race and feeding; training
    /// stays open.
    /// </summary>
    public void ToggleRacersPanel(bool _forSelectingRacers)
    {
        //Close other panels
        if (_optionsPanelOpen)
        {
            ToggleOptionsPanel();
        }
        if(_racersInfoPanelOpen)
        {
            // The slot is only read when the info panel opens, so -1 is passed just to close it.
            ToggleRacerInfoPanel(-1);
        }
        if (_racePanelOpen)
        {
            ToggleRacePanel();
        }
        if (_racersFeedingOpen)
        {
            ToggleRacerFeedingPanel();
        }

        _racersPanelOpen = !_racersPanelOpen;

        if (_racersPanelOpen)
        {
            if(!RacersPanel.gameObject.activeSelf)
            {
                RacersPanel.gameObject.SetActive(true);
            }

            // Refreshes the racer unlock state before the list animates in.
            trainingCenter.CheckUnlockedRacers();

            transitionManager.BeginTransition(RacersPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, true, true, transitionManager.LerpSpeed);
        }
        else
        {
            // As with options, only the training panel can still be open here, because the other
            // checked panels were closed above.
            if (_optionsPanelOpen || _racersTrainingOpen || _racePanelOpen || _racersFeedingOpen)
            {
                transitionManager.AddItemToPrevLerps(RacersPanel);
            }
            else
            {
                transitionManager.BeginTransition(RacersPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
            }
        }
    }

    /// <summary>
    /// Shows or hides RacersPanel by its active state without touching _racersPanelOpen, so a later
    /// ToggleRacersPanel still works from its own flag.
    /// </summary>
    public void ForceRacerInfoPanelTo(bool _open)
    {
        // Returns early when the panel is already in the asked-for state, so the In transition is
        // not restarted.
        if (RacersPanel.gameObject.activeSelf == _open)
            return;

        if(_open)
        {
            if (!RacersPanel.gameObject.activeSelf)
            {
                RacersPanel.gameObject.SetActive(true);
            }

            trainingCenter.CheckUnlockedRacers();

            transitionManager.BeginTransition(RacersPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, false, false, transitionManager.LerpSpeed);
        }
        else
        {
            // Closing deactivates at once with no Out transition.
            RacersPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opening training closes options, racer list, race and feeding, then refreshes the racer
    /// slots before animating in.
    /// </summary>
    public void ToggleRacerTrainingPanel()
    {
        //Close other panels
        if (_optionsPanelOpen)
        {
            ToggleOptionsPanel();
        }
        if (_racersPanelOpen)
        {
            ToggleRacersPanel(false);
        }
        if (_racePanelOpen)
        {
            ToggleRacePanel();
        }
        if (_racersFeedingOpen)
        {
            ToggleRacerFeedingPanel();
        }

        _racersTrainingOpen = !_racersTrainingOpen;

        if (_racersTrainingOpen)
        {
            if (!RacerTrainingPanel.gameObject.activeSelf)
            {
                RacerTrainingPanel.gameObject.SetActive(true);
            }

            // Slot data is set before the In transition starts, so the panel animates in with
            // current racers.
            AssignRacerTrainingInfo();
            transitionManager.BeginTransition(RacerTrainingPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, true, true, transitionManager.LerpSpeed);
        }
        else
        {
            if (_optionsPanelOpen || _racersPanelOpen || _racePanelOpen || _racersFeedingOpen)
            {
                transitionManager.AddItemToPrevLerps(RacerTrainingPanel);
            }
            else
            {
                transitionManager.BeginTransition(RacerTrainingPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
            }
        }
    }

    /// <summary>
    /// For each training slot, a locked racer (Unlocked equal to 0) shows its lock overlay and
    /// skips its stats; an unlocked one has ToRacerStatsTraining called on it.
    /// </summary>
    public void AssignRacerTrainingInfo()
    {
        for (int i = 0; i < TrainingRacerArray.Length; i++)
        {
            //No chook was added so tell them
            if (trainingCenter.RacerUnlocks[i].Unlocked == 0)
            {
                TrainingRacerArray[i].LockedParent.SetActive(true);
                continue;
            }
            else
                TrainingRacerArray[i].ToRacerStatsTraining();
        }
    }

    /// <summary>
    /// Not part of the other toggles' close checks; only ToggleOptionsPanel closes it. It fades in
    /// but closes by deactivating at once.
    /// </summary>
    public void ToggleChickenPanel()
    {
        _chickenPanelOpen = !_chickenPanelOpen;


        if(_chickenPanelOpen)
        {
            if (!ChickenPanel.gameObject.activeSelf)
            {
                ChickenPanel.gameObject.SetActive(true);
            }

            transitionManager.BeginTransition(ChickenPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, false, false, transitionManager.LerpSpeed);
        }
        else
        {
            ChickenPanel.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Toggles the single racer's detail view; _racerSlot matters only when opening.
    /// </summary>
    public void ToggleRacerInfoPanel(int _racerSlot)
    {
        _racersInfoPanelOpen = !_racersInfoPanelOpen;

        if (_racersInfoPanelOpen)
        {
            if (!RacerInfoPanel.gameObject.activeSelf)
            {
                RacerInfoPanel.gameObject.SetActive(true);
            }

            // Fills the texts and images before the panel animates in.
            AssignRacerInfo(_racerSlot);
            transitionManager.BeginTransition(RacerInfoPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, false, false, transitionManager.LerpSpeed);
        }
        else
        {
            //Remove from selected list
            SelectedChickenRacersTraining.Clear();
            // Closing the detail view also drops every training selection, resetting each training
            // slot's UI to match the emptied list.
            for (int i = 0; i < TrainingRacerArray.Length; i++)
            {
                TrainingRacerArray[i].DeselectChookTraining();
            }

            transitionManager.BeginTransition(RacerInfoPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
        }
    }

    /// <summary>
    /// Opening the race panel closes options, racer list, training and feeding.
    /// </summary>
    public void ToggleRacePanel()
    {
        //Close other panels
        if (_optionsPanelOpen)
        {
            ToggleOptionsPanel();
        }
        if (_racersPanelOpen)
        {
            ToggleRacersPanel(false);
        }
        if (_racersTrainingOpen)
        {
            ToggleRacerTrainingPanel();
        }
        if (_racersFeedingOpen)
        {
            ToggleRacerFeedingPanel();
        }

        _racePanelOpen = !_racePanelOpen;

        if (_racePanelOpen)
        {
            if (!RacePanel.gameObject.activeSelf)
            {
                RacePanel.gameObject.SetActive(true);
            }
            transitionManager.BeginTransition(RacePanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, true, true, transitionManager.LerpSpeed);
        }
        else
        {
            if (_optionsPanelOpen || _racersPanelOpen || _racersTrainingOpen || _racersFeedingOpen)
            {
                transitionManager.AddItemToPrevLerps(RacePanel);
            }
            else
            {
                transitionManager.BeginTransition(RacePanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
            }
        }
    }

    /// <summary>
    /// Shows one racer's name, rarity, picture, stamina and running and jumping level and XP; -1 is
    /// the "no slot" value and does nothing.
    /// </summary>
    public void AssignRacerInfo(int _racerSlot)
    {
        if (_racerSlot == -1)
            return;

        // The racer slot gives the racer, and the racer's ChickenID picks the chicken that holds
        // the name, rarity and material.
        _tempRacer = trainingCenter.Racers[_racerSlot];
        _tempChicken = trainingCenter.Chickens[_tempRacer.ChickenID];

        RacerNameText.text = _tempChicken.Name;

        RacerRarityText.text = string.Format("{0} Chicken", _tempChicken.Rarity.ToString());

        // Each rarity has its own sprite array on chickenMenu, indexed by the chicken's
        // AssignedMaterialID; any other rarity leaves the previous sprite.
        switch(_tempChicken.Rarity)
        {
            case Chicken.ChickenRarity.Normal:
                RacerImage.sprite = trainingCenter.chickenMenu.normalImages[_tempChicken.AssignedMaterialID];
                break;
            case Chicken.ChickenRarity.Rare:
                RacerImage.sprite = trainingCenter.chickenMenu.rareImages[_tempChicken.AssignedMaterialID];
                break;
            case Chicken.ChickenRarity.Golden:
                RacerImage.sprite = trainingCenter.chickenMenu.goldenImages[_tempChicken.AssignedMaterialID];
                break;
        }

        RacerStaminaText.text = _tempRacer.Stamina.ToString();

        RacerRunningLvlText.text = string.Format("Running Level " + _tempRacer.Running.Level);
        RacerRunningXPText.text = string.Format("{0}/{1}", _tempRacer.Running.CurrentXP, _tempRacer.Running.NeededXP);

        // Both sides are cast to float so the fraction is kept: 30 of 120 XP gives 0.25, a
        // quarter-full bar; Image.fillAmount clamps anything above 1 to a full bar.
        _percentageCalc = (float)_tempRacer.Running.CurrentXP / (float)_tempRacer.Running.NeededXP;
        RacerRunningXPImage.fillAmount = _percentageCalc;

        RacerJumpingLvlText.text = string.Format("Jumping Level " + _tempRacer.Jumping.Level);
        RacerJumpingXPText.text = string.Format("{0}/{1}", _tempRacer.Jumping.CurrentXP, _tempRacer.Jumping.NeededXP);

        _percentageCalc = (float)_tempRacer.Jumping.CurrentXP / (float)_tempRacer.Jumping.NeededXP;
        RacerJumpingXPImage.fillAmount = _percentageCalc;
    }

    /// <summary>
    /// Opening feeding closes options, racer list, race and training, then refreshes the feeding
    /// slots.
    /// </summary>
    public void ToggleRacerFeedingPanel()
    {
        //Close other panels
        if (_optionsPanelOpen)
        {
            ToggleOptionsPanel();
        }
        if (_racersPanelOpen)
        {
            ToggleRacersPanel(false);
        }
        if (_racePanelOpen)
        {
            ToggleRacePanel();
        }
        if (_racersTrainingOpen)
        {
            ToggleRacerTrainingPanel();
        }

        _racersFeedingOpen = !_racersFeedingOpen;

        if (_racersFeedingOpen)
        {
            if (!RacerFeedingPanel.gameObject.activeSelf)
            {
                RacerFeedingPanel.gameObject.SetActive(true);
            }

            AssignRacerFeedingInfo();
            transitionManager.BeginTransition(RacerFeedingPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, true, true, transitionManager.LerpSpeed);
        }
        else
        {
            if (_optionsPanelOpen || _racersPanelOpen || _racersTrainingOpen || _racePanelOpen)
            {
                transitionManager.AddItemToPrevLerps(RacerFeedingPanel);
            }
            else
            {
                transitionManager.BeginTransition(RacerFeedingPanel, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
            }
        }
    }

    /// <summary>
    /// Same lock-or-stats pass as the training slots, but over FeedingRacerArray; unlocked slots
    /// also have ToRacerStatsTraining called on them.
    /// </summary>
    public void AssignRacerFeedingInfo()
    {
        for (int i = 0; i < FeedingRacerArray.Length; i++)
        {
            //No chook was added so tell them
            if (trainingCenter.RacerUnlocks[i].Unlocked == 0)
            {
                FeedingRacerArray[i].LockedParent.SetActive(true);
                continue;
            }
            else
                FeedingRacerArray[i].ToRacerStatsTraining();
        }
    }
    #endregion

    #region Training Methods
    /// <summary>
    /// Adds the racer at slot ID, rebuilds the display name and cost for the new count, and moves
    /// the panel to step 1.
    /// </summary>
    public void TrainingSelectChook(int ID)
    {
        //Add in chicken ID based on this panel
        SelectedChickenRacersTraining.Add(trainingCenter.Racers[ID]);

        // Count picks the name format: 1 gives the chicken's name, 2 gives "A & B", and 3 or more
        // gives e.g. "3 Chooks".
        if(SelectedChickenRacersTraining.Count == 1)
        {
            SelectedRacerNameTraining = trainingCenter.Chickens[SelectedChickenRacersTraining[0].ChickenID].Name;
        }
        if (SelectedChickenRacersTraining.Count == 2)
        {
            SelectedRacerNameTraining = string.Format("{0} & {1}", trainingCenter.Chickens[SelectedChickenRacersTraining[0].ChickenID].Name, SelectedRacerNameTraining = trainingCenter.Chickens[SelectedChickenRacersTraining[1].ChickenID].Name);
        }
        if (SelectedChickenRacersTraining.Count >= 3)
        {
            SelectedRacerNameTraining = string.Format("{0} Chooks", SelectedChickenRacersTraining.Count);
        }

        TrainingPanelDescriptionText.text = string.Format("Train {0} in {1}", SelectedRacerNameTraining, SelectedTrainingStat.ToString());
        // The cost is asked of TrainingCenter for the current count, so it changes with each pick.
        TrainingPanelCostText.text = FormatNumber(trainingCenter.CurrentTrainingCost(SelectedChickenRacersTraining.Count));

        TrainingIncreaseStep(1);
    }

    /// <summary>
    /// Removes one entry for slot ID and rebuilds the name, cost and description for the smaller
    /// selection.
    /// </summary>
    public void TrainingDeselectChook(int ID)
    {
        //Add in chicken ID based on this panel
        SelectedChickenRacersTraining.Remove(trainingCenter.Racers[ID]);

        // With nothing left, only the prompt is shown; the cost text and the panel step keep their
        // old values.
        if (SelectedChickenRacersTraining.Count == 0)
        {
            TrainingPanelDescriptionText.text = "Please select a Chook to train!";
            return;
        }

        if (SelectedChickenRacersTraining.Count == 1)
        {
            SelectedRacerNameTraining = trainingCenter.Chickens[SelectedChickenRacersTraining[0].ChickenID].Name;
        }
        if (SelectedChickenRacersTraining.Count == 2)
        {
            SelectedRacerNameTraining = string.Format("{0} & {1}", trainingCenter.Chickens[SelectedChickenRacersTraining[0].ChickenID].Name, SelectedRacerNameTraining = trainingCenter.Chickens[SelectedChickenRacersTraining[1].ChickenID].Name);
        }
        if (SelectedChickenRacersTraining.Count >= 3)
        {
            SelectedRacerNameTraining = string.Format("{0} Chooks", SelectedChickenRacersTraining.Count);
        }

        TrainingPanelCostText.text = FormatNumber(trainingCenter.CurrentTrainingCost(SelectedChickenRacersTraining.Count));

        TrainingPanelDescriptionText.text = string.Format("Train {0} in {1}", SelectedRacerNameTraining, SelectedTrainingStat.ToString());
    }

    /// <summary>
    /// Sets the stat to train and moves to step 2; ignored with a prompt until at least one chook
    /// is picked.
    /// </summary>
    public void TrainingSelectStat(int StatID)
    {
        if(SelectedChickenRacersTraining.Count == 0)
        {
            TrainingPanelDescriptionText.text = "Please select a Chook to train!";
            return;
        }



        // The int from the button is cast straight to the stat enum, so button IDs must match the
        // enum's values.
        SelectedTrainingStat = (ChickenRacer.Stat)StatID;

        TrainingPanelDescriptionText.text = string.Format("Train {0} in {1}", SelectedRacerNameTraining, SelectedTrainingStat.ToString());


        TrainingIncreaseStep(2);
    }

    /// <summary>
    /// Moves the training animator's Step forward only; a lower or equal step is ignored, so from
    /// step 2 a call with 1 changes nothing.
    /// </summary>
    public void TrainingIncreaseStep(int _toStep)
    {
        if(_toStep > CurrentTrainingPanelStep)
        {
            CurrentTrainingPanelStep = _toStep;
            TrainingPanelAnimator.SetInteger("Step", CurrentTrainingPanelStep);
        }
    }

    /// <summary>
    /// Closes the training panel and then hands the selection, stat and current cost to
    /// TrainingCenter; nothing happens with an empty selection.
    /// </summary>
    public void TrainingPressedStartButton()
    {
        if(SelectedChickenRacersTraining.Count > 0)
        {
            // This is a toggle, so it closes the panel only because the panel is open when its
            // start button is pressed.
            ToggleRacerTrainingPanel();
            // The cost is worked out again here from the current count, so it matches the text
            // last shown for the same selection.
            trainingCenter.DoTraining(SelectedChickenRacersTraining, SelectedTrainingStat, trainingCenter.CurrentTrainingCost(SelectedChickenRacersTraining.Count), 1);
        }
    }
    #endregion

    #region Feeding Methods
    /// <summary>
    /// Feeding counterpart of TrainingSelectChook: adds the racer, rebuilds the name, shows the
    /// feed name and cost, and moves to step 1.
    /// </summary>
    public void FeedingSelectChook(int ID)
    {
        //Add in chicken ID based on this panel
        SelectedChickenRacersFeeding.Add(trainingCenter.Racers[ID]);

        if (SelectedChickenRacersFeeding.Count == 1)
        {
            SelectedRacerNameFeeding = trainingCenter.Chickens[SelectedChickenRacersFeeding[0].ChickenID].Name;
        }
        if (SelectedChickenRacersFeeding.Count == 2)
        {
            SelectedRacerNameFeeding = string.Format("{0} & {1}", trainingCenter.Chickens[SelectedChickenRacersFeeding[0].ChickenID].Name, SelectedRacerNameFeeding = trainingCenter.Chickens[SelectedChickenRacersFeeding[1].ChickenID].Name);
        }
        if (SelectedChickenRacersFeeding.Count >= 3)
        {
            SelectedRacerNameFeeding = string.Format("{0} Chooks", SelectedChickenRacersFeeding.Count);
        }

        FeedingPanelDescriptionText.text = string.Format("Give {0} {1}", SelectedRacerNameFeeding, trainingCenter.Feed[SelectedFeedID].Name);
        // Feeding cost depends on both the number of chooks and the chosen feed.
        FeedingPanelCostText.text = FormatNumber(trainingCenter.CurrentFeedingCost(SelectedChickenRacersFeeding.Count, SelectedFeedID));

        FeedingIncreaseStep(1);
    }

    /// <summary>
    /// Removes one entry for slot ID; with an empty list only the prompt is shown and the cost text
    /// keeps its last value.
    /// </summary>
    public void FeedingDeselectChook(int ID)
    {
        //Add in chicken ID based on this panel
        SelectedChickenRacersFeeding.Remove(trainingCenter.Racers[ID]);

        if (SelectedChickenRacersFeeding.Count == 0)
        {
            FeedingPanelDescriptionText.text = "Please select a Chook to feed!";
            return;
        }

        if (SelectedChickenRacersFeeding.Count == 1)
        {
            SelectedRacerNameFeeding = trainingCenter.Chickens[SelectedChickenRacersFeeding[0].ChickenID].Name;
        }
        if (SelectedChickenRacersFeeding.Count == 2)
        {
            SelectedRacerNameFeeding = string.Format("{0} & {1}", trainingCenter.Chickens[SelectedChickenRacersFeeding[0].ChickenID].Name, SelectedRacerNameFeeding = trainingCenter.Chickens[SelectedChickenRacersFeeding[1].ChickenID].Name);
        }
        if (SelectedChickenRacersFeeding.Count >= 3)
        {
            SelectedRacerNameFeeding = string.Format("{0} Chooks", SelectedChickenRacersFeeding.Count);
        }

        FeedingPanelDescriptionText.text = string.Format("Give {0} {1}", SelectedRacerNameFeeding, trainingCenter.Feed[SelectedFeedID].Name);
        FeedingPanelCostText.text = FormatNumber(trainingCenter.CurrentFeedingCost(SelectedChickenRacersFeeding.Count, SelectedFeedID));
    }

    /// <summary>
    /// A feed can be chosen only once a racer is selected. Choosing a feed refreshes the cost text
    /// to that feed's price.
    /// </summary>
    public void FeedingSelectFeed(int _feedID)
    {
        // Without a selected chook the feed choice is ignored, so the description and cost are
        // always built from a non-empty list.
        if (SelectedChickenRacersFeeding.Count == 0)
        {
            FeedingPanelDescriptionText.text = "Please select a Chook to feed!";
            return;
        }

        SelectedFeedID = _feedID;

        FeedingPanelDescriptionText.text = string.Format("Give {0} {1}", SelectedRacerNameFeeding, trainingCenter.Feed[SelectedFeedID].Name);
        FeedingPanelCostText.text = FormatNumber(trainingCenter.CurrentFeedingCost(SelectedChickenRacersFeeding.Count, SelectedFeedID));

        FeedingIncreaseStep(2);
    }

    /// <summary>
    /// Same one-way step rule as TrainingIncreaseStep, for the feeding animator.
    /// </summary>
    public void FeedingIncreaseStep(int _toStep)
    {
        if (_toStep > CurrentFeedingPanelStep)
        {
            CurrentFeedingPanelStep = _toStep;
            FeedingPanelAnimator.SetInteger("Step", CurrentFeedingPanelStep);
        }
    }

    /// <summary>
    /// Passes the selection and feed to TrainingCenter; unlike training, the panel stays open and
    /// the selection is kept.
    /// </summary>
    public void FeedingPressedStartButton()
    {
        if (SelectedChickenRacersFeeding.Count > 0)
        {
            trainingCenter.DoFeedStamina(SelectedChickenRacersFeeding, SelectedFeedID);
        }
    }

    /// <summary>
    /// Shows each feed's lock overlay unless its Unlocked value is exactly 1.
    /// </summary>
    public void CheckUnlockedFeed()
    {
        for (int i = 0; i < trainingCenter.Feed.Length; i++)
        {
            if (trainingCenter.Feed[i].Unlocked == 1)
            {
                FeedLockedObjects[i].SetActive(false);
            }
            else
            {
                FeedLockedObjects[i].SetActive(true);
            }
        }
    }
    #endregion

    #region Editor Methods
    /// <summary>
    /// Odin adds this as an inspector button, so it is run by hand in the editor rather than called
    /// by game code.
    /// </summary>
    [Button(ButtonStyle.FoldoutButton)]
    public void RenameSprites(Sprite tofind, string toName)
    {
        // Only Images on active objects are found, so those on inactive panels keep their names; a
        // null tofind matches every found Image with no sprite.
        Image[] src = FindObjectsOfType<Image>();

        for (int i = 0; i < src.Length; i++)
        {
            if (src[i].sprite == tofind)
            {
                src[i].gameObject.name = toName; // GameObject's Name
            }
        }
    }
    #endregion
}
