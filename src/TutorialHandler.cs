/*
 * Runs a sectioned, step-by-step tutorial. Start launches the first section when the debug flag is
 * set or the "FirstPlay" PlayerPrefs value is 0; otherwise it unlocks the camera controls. While
 * InTutorial is true, Update polls the current step's wait condition each frame and calls
 * WaitCompleted when it is met. It also animates that step's target button, continue object, shop
 * title text or the popup panel. StartSection, StartStep, EnterNextStep and EndSection move
 * CurrentSection and its CurrentStep forward, chaining connected sections. SectionsStorage,
 * indexed by SectionID, records each section's completion and reached step, so LoadFromUserData
 * can resume the first uncompleted section.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Sirenix.Serialization;

using Sirenix.OdinInspector;

using System;
using System.Xml.Serialization;

/// <summary>
/// Scene component that owns all tutorial state; the static instance is claimed by the first
/// TutorialHandler whose Start runs.
/// </summary>
public class TutorialHandler : MonoBehaviour {

    // Some Manager classes
    public GameController gameController;
    public InfoRingHandler infoRingHandler;
    public ChickenHandler chickenHandler;
    public UIHandler uiHandler;
    public SaveLoadHandler saveLoadHandler;

    // Debug & Core Logic
    public bool DebugPlayTutorial;
    /// <summary>
    /// Gates all per-frame work in Update; set by StartSection and cleared only in EndSection when
    /// a chain of sections has no further connected section.
    /// </summary>
    public bool InTutorial;

    public GameObject TutorialPopUpObject;

    // Tutorial Panel
    public RectTransform TutorialPopupRect;
    public Vector2 TutorialAnchorPos;
    public Vector2 TutorialSizeDelta;

    /// <summary>
    /// Popup position and size captured in StartStep, used as the starting point of Update's Lerp
    /// toward the step's target layout.
    /// </summary>
    Vector2 FromTutAnchor;
    Vector2 FromTutSize;
    public float TutorialMoveSpeed;
    /// <summary>
    /// Progress of the popup move from 0 to 1, reset in StartStep and advanced by deltaTime times
    /// TutorialMoveSpeed, so a speed of 2 finishes in about half a second.
    /// </summary>
    float TutorialMoveTime;

    public TextMeshProUGUI TutorialTitleField;
    public TextMeshProUGUI TutorialDescriptionField;
    
    public GameObject TutorialContinueObject;
    public GameObject IntentionPointerObject;

    /// <summary>
    /// Scratch holder for a step description after "chickenName" has been replaced by a chicken's
    /// name.
    /// </summary>
    string ChickenNameString;

    // A blaring, bright and jiggling ui element :)
    public Color BlinkColor;
    Color ToColor;

    /// <summary>
    /// Scales BlinkTime only in the color-blink branches; the jiggle and continue-button pulse read
    /// Time.time directly and ignore it.
    /// </summary>
    public float BlinkSpeed;
    /// <summary>
    /// Shared by every highlight animation and reset to 0 when a section starts, when a highlighted
    /// step ends and when the tutorial finishes.
    /// </summary>
    float BlinkTime;
    float BlinkSinVal;

    // Set once a hand-hold section disables the buttons, so the tutorial's end enables them again
    // even when its last section is not hand-hold.
    bool ButtonsHandHeld;

    #region All the Buttons of the UI (Except the outer most's controlling buttons)

    /// <summary>
    /// Collected by GetAllButtons; in hand-hold mode each is made non-interactable rather than
    /// disabled.
    /// </summary>
    [ListDrawerSettings(Expanded = false)]
    public Button[] AllButtons;

    #endregion
    #region Special Buttons

    /// <summary>
    /// Enabled component flags of these two are switched off in hand-hold mode and switched back on
    /// at the end of every tutorial chain.
    /// </summary>
    public ShopPanelTitleButton ShopPanelTitleButton;
    public ShopPanelTitleButton ShopPanelExitButton;

    #endregion
    #region All the components of the Store

    [ListDrawerSettings(Expanded = false)]
    public ShopPanelButton[] AllShopButtons;
    [ListDrawerSettings(Expanded = false)]
    public ConstructionButton[] AllConstructionButton;
    [ListDrawerSettings(Expanded = false)]
    public EggShopButton[] AllEggShopButtons;

    #endregion

    #region All Sections and Steps

    [ListDrawerSettings(Expanded = false)]
    public TutorialSection[] Sections;
    /// <summary>
    /// Indexed by each section's SectionID, so every SectionID must be a valid index here; its
    /// length comes from AssignAllSections or LoadFromUserData.
    /// </summary>
    public SectionStorage[] SectionsStorage;
    public TutorialSection CurrentSection;

    #endregion

    public static TutorialHandler instance;

    /// <summary>
    /// The debug path returns early, so it neither touches the "FirstPlay" pref nor unlocks the
    /// camera controls.
    /// </summary>
    public void Start() {

        // Boilerplate singleton instance delay
        if( instance == null) instance = this;

        // Play the entire Tutorial at launch if DebugPlayTutorial is true
        if (DebugPlayTutorial) {
            CurrentSection = Sections[0];
            StartSection(0);
            return;
        }

        // Creating the key with 0 makes a fresh install fall into the first-play branch below.
        if (PlayerPrefs.HasKey("FirstPlay") == false) {

                // If the player dose not have the "FirstPlay" then create one
                PlayerPrefs.SetInt("FirstPlay", 0);
        }

        // The pref is set to 1 right after the first section starts, so every later launch takes
        // the camera-unlock branch instead; resuming a half-played tutorial goes through
        // LoadFromUserData.
        if (PlayerPrefs.GetInt("FirstPlay") == 0) {

            CurrentSection = Sections[0];
            StartSection(0);
            PlayerPrefs.SetInt("FirstPlay", 1);
        } else if (PlayerPrefs.GetInt("FirstPlay") == 1) {
            // Not the first time playing, so unlock the camera controls

            gameController.UnlockRotating();
            gameController.UnlockPanning();
            gameController.UnlockZooming();
        }
    }

    #region Monobehaviors

    /// <summary>
    /// Each wait check below reads CurrentStep's WaitFor separately, so several independent
    /// conditions and animations can run in the same frame.
    /// </summary>
    public void Update() {

        // We only need to check frame for changes if we're in a tutorial.
        if( !InTutorial) return;
        
        // Wait for the egg to hatch
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.EggHatch && chickenHandler.currentIncubatingEggs <= 0) {
            CurrentSection.CurrentStep.WaitCompleted();
        }

        // Completes on the first frame gameController reports the gesture the step asks for; other
        // input types never complete here.
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.PlayerInput) {
            switch (CurrentSection.CurrentStep.InputType) {
                case TutorialStep.PlayerInputType.Pan:
                    if (gameController.isPanning) CurrentSection.CurrentStep.WaitCompleted();
                    break;
                case TutorialStep.PlayerInputType.Zoom:
                    if (gameController.isZooming) CurrentSection.CurrentStep.WaitCompleted();
                    break;
                case TutorialStep.PlayerInputType.Rotate:
                    if (gameController.isRotating) CurrentSection.CurrentStep.WaitCompleted();
                    break;
                default: break;
            }
        }

        // The null check comes first so DoesGive is only called on a selected building.
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.BuildingSelection &&
            infoRingHandler.SelectedBuilding != null &&
            infoRingHandler.SelectedBuilding.DoesGive(CurrentSection.CurrentStep.WaitForBuildingGiveType)) {
            CurrentSection.CurrentStep.WaitCompleted();
        }

        // Highlights the step's target image for the four button-press wait types, either by
        // jiggling its transform or by blinking its color.
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ButtonPress ||
           CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ShopButtonPress ||
           CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ConstructionButtonPress ||
           CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.EggShopButtonPress) {
            if (CurrentSection.CurrentStep.JiggleButton) {
                BlinkTime = Time.time;
                // Sine of time*5 times 10 swings between -10 and 10 degrees about every 1.26
                // seconds; the scale is 1 + |angle|/15, so an angle of 7.5 gives a scale of 1.5
                // and the peak is about 1.67.
                BlinkSinVal = Mathf.Sin(BlinkTime * 5.0f) * 10.0f;

                var rotateTo = (CurrentSection.CurrentStep.WaitForButtonImage.transform.localRotation.eulerAngles);
                var scaleTo = (CurrentSection.CurrentStep.WaitForButtonImage.transform.localScale);

                rotateTo.z = BlinkSinVal;
                scaleTo.x = 1.0f + Mathf.Abs(BlinkSinVal) / 15.0f;
                scaleTo.y = 1.0f + Mathf.Abs(BlinkSinVal) / 15.0f;
                scaleTo.z = 1.0f + Mathf.Abs(BlinkSinVal) / 15.0f;

                CurrentSection.CurrentStep.WaitForButtonImage.transform.localRotation = Quaternion.Euler(rotateTo);
                CurrentSection.CurrentStep.WaitForButtonImage.transform.localScale = scaleTo;
            } else {
                BlinkTime += Time.deltaTime * BlinkSpeed;
                // AbsPulse turns BlinkTime into a 0-to-1 triangle wave, used as the Lerp factor
                // from the step's normal color to BlinkColor.
                BlinkSinVal = AbsPulse(BlinkTime);
                ToColor = Color.Lerp(CurrentSection.CurrentStep.NormalImageColor, BlinkColor, BlinkSinVal); // not in jiggle mode, blink it! :D
                CurrentSection.CurrentStep.WaitForButtonImage.color = ToColor;
            }
        }

        // Keeps the pointer on the target button even if that button moves after StartStep placed
        // it.
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ButtonPress &&
            IntentionPointerObject.transform.position != CurrentSection.CurrentStep.WaitForButton.transform.position) { //  if we are waiting for button, initialize the intention pointer
            IntentionPointerObject.transform.position = CurrentSection.CurrentStep.WaitForButton.transform.position;
        }

        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.TutorialPanelPress) {
            BlinkTime = Time.time;
            // Unscaled sine here, so the continue object pulses between a scale of 1 and 1.05.
            BlinkSinVal = Mathf.Sin(BlinkTime * 5.0f);
            var scaleTo = TutorialContinueObject.transform.localScale;

            scaleTo.x = 1.0f + Mathf.Abs(BlinkSinVal) / 20.0f;
            scaleTo.y = 1.0f + Mathf.Abs(BlinkSinVal) / 20.0f;
            scaleTo.z = 1.0f + Mathf.Abs(BlinkSinVal) / 20.0f;

            TutorialContinueObject.transform.localScale = scaleTo;
        }

        // Same color blink as the button branch, applied to the shop title text instead of an
        // image.
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ShopTitlePress) {
            BlinkTime += Time.deltaTime * BlinkSpeed;
            BlinkSinVal = AbsPulse(BlinkTime);
            ToColor = Color.Lerp(CurrentSection.CurrentStep.NormalImageColor, BlinkColor, BlinkSinVal); // not in jiggle mode, blink it! :D
            CurrentSection.CurrentStep.ShopTitleText.color = ToColor;
        }

        // shift the tutorial panel according to current step
        if (CurrentSection.CurrentStep.MoveTutorialHolder) {
            // Vector2.Lerp clamps its factor, so the frame that pushes TutorialMoveTime past 1
            // lands exactly on the target and later frames skip the move.
            if (TutorialMoveTime <= 1) {
                TutorialMoveTime += Time.deltaTime * TutorialMoveSpeed;
                // The popup either returns to the inspector-set TutorialAnchorPos and
                // TutorialSizeDelta or goes to the step's own ToPos and ToSize.
                if (CurrentSection.CurrentStep.ReturnToOriginalPos) {
                    TutorialPopupRect.anchoredPosition = Vector2.Lerp(FromTutAnchor, TutorialAnchorPos, TutorialMoveTime);
                    TutorialPopupRect.sizeDelta = Vector2.Lerp(FromTutSize, TutorialSizeDelta, TutorialMoveTime);
                } else {
                    TutorialPopupRect.anchoredPosition = Vector2.Lerp(FromTutAnchor, CurrentSection.CurrentStep.ToPos, TutorialMoveTime);
                    TutorialPopupRect.sizeDelta = Vector2.Lerp(FromTutSize, CurrentSection.CurrentStep.ToSize, TutorialMoveTime);
                }
            }
        }
    }

    #endregion

    #region Tutorial Utilities

    /// <summary>
    /// Triangle wave: time*20000 is truncated to int and wrapped into 0..1999, then |1000 - x|/1000
    /// runs from 1 down to 0 and back. For example, 0.025 gives x=500 and 0.5, and 0.05 gives
    /// x=1000 and 0. One cycle takes 0.1 units of time, which is 0.1/BlinkSpeed seconds.
    /// </summary>
    private float AbsPulse(float time) {
        return System.Math.Abs(1000 - (int)(time * 10f * 2 * 1000) % 2000) / 1000f;
    }

    #endregion
    #region Tutorial States / Controllers

    /// <summary>
    /// CurrentSection must be set before this is called; fromStep is an index into its Steps array.
    /// </summary>
    public void StartSection(int fromStep) {
        InTutorial = true;
        // ButtonsHandHeld stays set across chained sections, so EndSection restores the buttons
        // even if the final section is not hand-hold.
        if (CurrentSection.HandHoldMode) {
            ButtonsHandHeld = true;
            for (int i = 0; i < AllButtons.Length; i++) {
                AllButtons[i].interactable = false;
            }

            // Only the shop button array is null-checked here; the construction and egg shop
            // arrays are used as they stand.
            for (int i = 0; i < AllShopButtons.Length; i++) {
                if (AllShopButtons[i] != null)
                    AllShopButtons[i].enabled = false ;
            }

            for (int i = 0; i < AllConstructionButton.Length; i++) {
                AllConstructionButton[i].enabled = false;
            }

            for (int i = 0; i < AllEggShopButtons.Length; i++) {
                AllEggShopButtons[i].enabled = false;
            }

            ShopPanelTitleButton.enabled = false;
            ShopPanelExitButton.enabled = false;
        }

        // Make it so playing a tutorial at the first time does not overuse the saved data in tutorial
        SectionsStorage[CurrentSection.SectionID].completedSection = false;
        // The storage record is marked uncompleted at step 0; EnterNextStep raises reachedStep as
        // steps advance and EndSection marks it completed.
        SectionsStorage[CurrentSection.SectionID].reachedStep = 0;

        // Start the first step in the section
        CurrentSection.StartEventMethod(fromStep);

        // Let tutorial start to announce itself to player
        TutorialPopUpObject.SetActive(true);

        // Turn on/off the continue button according to whether the step has to wait for something
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.TutorialPanelPress || CurrentSection.CurrentStep.OptionalCompletion) {
            TutorialContinueObject.SetActive(true);
        } else {
            TutorialContinueObject.SetActive(false);
        }
        // Replace instructions text string
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.PlayerInput) {
            TutorialDescriptionField.text = CurrentSection.CurrentStep.PhoneStepDescription;
        }
        else if (CurrentSection.CurrentStep.UseChickenName) {
            ChickenNameString = CurrentSection.CurrentStep.StepDescription;
            ChickenNameString = ChickenNameString.Replace("chickenName", chickenHandler.Chickens[CurrentSection.CurrentStep.ChickenNameID].Name);
            TutorialDescriptionField.text = ChickenNameString;
        } else {
            TutorialDescriptionField.text = CurrentSection.CurrentStep.StepDescription;
        }

        BlinkTime = 0;

        // Title of the instruction lines
        TutorialTitleField.text = CurrentSection.SectionTitle;
    }

    /// <summary>
    /// The section's end event fires before its storage record is marked complete, with reachedStep
    /// set to the last step index.
    /// </summary>
    public void EndSection() {
        CurrentSection.EndEventMethod();

        // Make it so playing a tutorial at the first time does not overuse the saved data in tutorial
        SectionsStorage[CurrentSection.SectionID].completedSection = true;
        SectionsStorage[CurrentSection.SectionID].reachedStep = CurrentSection.Steps.Length - 1;

        // Tutorial Popup Panel turns to not active to sigal ending
        TutorialPopUpObject.SetActive(false);

        // If this section has a connected section, loop into it
        if (CurrentSection.HasConnectedSection) {
            // CurrentSection is swapped before StartSection, which starts the new section at its
            // first step.
            CurrentSection = CurrentSection.NextConnectedSection;
            StartSection(0);

        // If no sections connected, then end tutorial completely
        } else {

            // If Handhold mode was toggled, set all buttons interactable = true once tutorial completed
            if (ButtonsHandHeld) {
                ButtonsHandHeld = false;
                for (int i = 0; i < AllButtons.Length; i++) {
                    AllButtons[i].interactable = true;
                }

                for (int i = 0; i < AllShopButtons.Length; i++) {
                    if (AllShopButtons[i] != null)
                        AllShopButtons[i].enabled = true;
                }

                for (int i = 0; i < AllConstructionButton.Length; i++) {
                    AllConstructionButton[i].enabled = true;
                }

                for (int i = 0; i < AllEggShopButtons.Length; i++) {
                    AllEggShopButtons[i].enabled = true;
                }
            }

            ShopPanelTitleButton.enabled = true;
            ShopPanelExitButton.enabled = true;

            BlinkTime = 0;
            InTutorial = false;

            // After tutorial is completed, do a check to see if we need to spawn an intro alert :)
            GlobalEventManager.instance.TutorialFinished();
            // Runs after GlobalEventManager has been told the tutorial finished, and only while
            // the Halloween event is active.
            if (gameController.currentEvent == ChickenLegendary.eventType.Halloween)
                AlertManager.instance.CheckForEventAlert(-1, true);

            // Saving happens once, after the whole chain of sections has ended.
            saveLoadHandler.Save();
        }
    }

    // Turns on the button or slider that the new step is waiting for
    public void StartStep() {
        // Called by EnterNextStep after CurrentStep has already been advanced, so everything below
        // refers to the new step.
        CurrentSection.CurrentStep.StartEventMethod();



        // Replace instructions text string
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.PlayerInput) {
            TutorialDescriptionField.text = CurrentSection.CurrentStep.PhoneStepDescription;
        } else if (CurrentSection.CurrentStep.UseChickenName) {
			ChickenNameString = CurrentSection.CurrentStep.StepDescription;
            ChickenNameString = ChickenNameString.Replace("chickenName", chickenHandler.Chickens[CurrentSection.CurrentStep.ChickenNameID].Name);
			TutorialDescriptionField.text = ChickenNameString;
		} else {
            TutorialDescriptionField.text = CurrentSection.CurrentStep.StepDescription;
        }

        // Initalization for Tutorial Popup's Pos/Size moving
        FromTutAnchor = TutorialPopupRect.anchoredPosition;
        FromTutSize = TutorialPopupRect.sizeDelta;
        TutorialMoveTime = 0f;

        // Turn on/off the continue button according to whether the step has to wait for something
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.TutorialPanelPress || CurrentSection.CurrentStep.OptionalCompletion) {
            TutorialContinueObject.SetActive(true);
        } else {
            TutorialContinueObject.SetActive(false);
        }

        // Turn on the control button/slider if this step has to wait for player to do it
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ButtonPress) {
            if (!IntentionPointerObject.activeSelf) {
                IntentionPointerObject.SetActive(true);
            }
            IntentionPointerObject.transform.position = CurrentSection.CurrentStep.WaitForButton.transform.position;
        } else if (IntentionPointerObject.activeSelf){
            IntentionPointerObject.SetActive(false);
        }
    }

    /// <summary>
    /// Finds the active step as the first one with InStep true and FinishedStep false; if none
    /// matches, the call does nothing.
    /// </summary>
    public void EnterNextStep() {
        
        for (int i = 0; i < CurrentSection.Steps.Length; i++) {
            if (CurrentSection.Steps[i].FinishedStep == false && CurrentSection.Steps[i].InStep == true) {
                CurrentSection.Steps[i].EndEventMethod();

                // The wait type is read from CurrentStep while colors come from Steps[i], so the
                // two are expected to be the same step.
                if(CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ButtonPress ||
                    CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ShopButtonPress ||
                    CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ConstructionButtonPress ||
                    CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.EggShopButtonPress) {
                    BlinkTime = 0;

                    // Undoes the jiggle and blink by restoring the normal color, zero rotation and
                    // unit scale before moving on.
                    CurrentSection.Steps[i].WaitForButtonImage.color = CurrentSection.Steps[i].NormalImageColor;
                    CurrentSection.CurrentStep.WaitForButtonImage.transform.localRotation = Quaternion.Euler(Vector3.zero);
                    CurrentSection.CurrentStep.WaitForButtonImage.transform.localScale = Vector3.one;
                }

                if(CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.ShopTitlePress) {
                    BlinkTime = 0;

                    CurrentSection.Steps[i].ShopTitleText.color = CurrentSection.Steps[i].NormalImageColor;
                }
                
                // Clears any pulse scale left on the continue object, whatever the step waited
                // for.
                TutorialContinueObject.transform.localScale = Vector3.one ;

                // With 5 steps, i=3 makes step 4 current and records reachedStep 4, while i=4 ends
                // the section.
                if (i + 1 <= CurrentSection.Steps.Length - 1) {
                    CurrentSection.CurrentStep = CurrentSection.Steps[i + 1];

                    SectionsStorage[CurrentSection.SectionID].reachedStep = i + 1;

                    StartStep();
                    break;
                } else {
                    EndSection();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Every step before the given index has its waited-on button or shop button re-enabled and is
    /// marked finished, so EnterNextStep's search skips it. For example, step=2 prepares steps 0
    /// and 1.
    /// </summary>
    public void ResumeSection(TutorialSection section, int step) {

        CurrentSection = section;

        for (int i = 0; i < step; i++) {
            if (section.Steps[i].WaitFor == TutorialStep.WaitForType.ButtonPress) {
                section.Steps[i].WaitForButton.enabled = true;
            }

            if (section.Steps[i].WaitFor == TutorialStep.WaitForType.ShopButtonPress) {
                section.Steps[i].WaitForShopButton.enabled = true;
            }

            section.Steps[i].FinishedStep = true;
        }

        // StartSection applies hand-hold and shows the popup, beginning at the resumed step.
        StartSection(step);
    }

    #endregion
    #region UI Callbacks

    /// <summary>
    /// Presses are ignored unless the step waits on the panel or allows optional completion,
    /// matching when the continue object is visible.
    /// </summary>
    public void PressedTutorialHolder() {
        // only pressable if player is done
        if (CurrentSection.CurrentStep.WaitFor == TutorialStep.WaitForType.TutorialPanelPress || CurrentSection.CurrentStep.OptionalCompletion) {
            AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
            EnterNextStep();
        }
    }

    #endregion

    /// <summary>
    /// The saved records are copied into new SectionStorage objects, and the array takes the saved
    /// length, so every SectionID must be below data.Length.
    /// </summary>
    public void LoadFromUserData(SectionStorage[] data) {
        SectionsStorage = new SectionStorage[data.Length];

        for (int i = 0; i < SectionsStorage.Length; i++) {
            SectionsStorage[i] = new SectionStorage();
            SectionsStorage[i].completedSection = data[i].completedSection;
            SectionsStorage[i].reachedStep = data[i].reachedStep;
        }

        // A tutorial quit part-way resumes at the step it reached: the first section of a chain
        // that is not completed is the one that was playing.
        foreach (TutorialSection first in Sections) {
            // Each entry of Sections is treated as the head of a chain and walked through
            // NextConnectedSection; the first uncompleted section found is resumed, and if all are
            // completed nothing starts.
            for (TutorialSection section = first; section != null; section = section.HasConnectedSection ? section.NextConnectedSection : null) {
                if (!SectionsStorage[section.SectionID].completedSection) {
                    ResumeSection(section, SectionsStorage[section.SectionID].reachedStep);
                    return;
                }
            }
        }
    }

    [Button]
    public void ResetFirstPlayPref() {
        // Resets both prefs and the finished flags of the first section's steps only; other
        // sections' steps keep their state.
        PlayerPrefs.SetInt("FirstPlay", 0);
        PlayerPrefs.SetInt("FirstLoad", 0);
        for (int i = 0; i < Sections[0].Steps.Length; i++) {
            Sections[0].Steps[i].FinishedStep = false;
        }
    }

    [Button]
    public void AssignAllSections() {
        // The array is only allocated here and its entries are left unfilled, while each section's
        // CurrentStep is cleared.
        SectionsStorage = new SectionStorage[Sections.Length];

        for (int i = 0; i < Sections.Length; i++) {
            Sections[i].CurrentStep = null;
        }
    }

    [Button]
    public void GetAllButtons() {
        // FindObjectsOfType returns only active objects, so buttons on inactive objects when this
        // is pressed are left out of the hand-hold lists.
        AllShopButtons = FindObjectsOfType<ShopPanelButton>();
        AllConstructionButton = FindObjectsOfType<ConstructionButton>();
        AllEggShopButtons = FindObjectsOfType<EggShopButton>();
        AllButtons = FindObjectsOfType<Button>();
    }

    // Placed here as an utility funtion for myself lazy bone
    // Judged whether any steps have references to nothing
    [Button]
    public void WhoNeedsAssigning() {
        // Logs each step whose wait type needs a button reference that is unassigned, identified
        // by section index, step index and description.
        for (int i = 0; i < Sections.Length; i++) {
            for (int w = 0; w < Sections[i].Steps.Length; w++) {
                switch (Sections[i].Steps[w].WaitFor) {
                    case TutorialStep.WaitForType.TutorialPanelPress:
                        break;
                    case TutorialStep.WaitForType.UnityEvent:
                        break;
                    case TutorialStep.WaitForType.InputFieldEvent:
                        break;
                    case TutorialStep.WaitForType.ButtonPress:
                        if (Sections[i].Steps[w].WaitForButton == null) {
                            Debug.Log("Section " + i + "'s Step " + w + " " + Sections[i].Steps[w].StepDescription + " Button");
                        }
                        break;
                    case TutorialStep.WaitForType.PlayerInput:
                        break;
                    case TutorialStep.WaitForType.ShopButtonPress:
                        if (Sections[i].Steps[w].WaitForShopButton == null) {
                            Debug.Log("Section " + i + "'s Step " + w + " " + Sections[i].Steps[w].StepDescription + " Shop Button");
                        }
                        break;
                    case TutorialStep.WaitForType.ConstructionButtonPress:
                        if (Sections[i].Steps[w].WaitForConstructionButton == null) {
                            Debug.Log("Section " + i + "'s Step " + w + " " + Sections[i].Steps[w].StepDescription + " Constrcution Button");
                        }
                        break;
                    case TutorialStep.WaitForType.BuildingSelection:
                        break;
                    case TutorialStep.WaitForType.EggShopButtonPress:
                        if (Sections[i].Steps[w].WaitForEggButton == null) {
                            Debug.Log("Section " + i + "'s Step " + w + " " + Sections[i].Steps[w].StepDescription + " Egg Button");
                        }
                        break;
                    case TutorialStep.WaitForType.EggHatch:
                        break;
                    case TutorialStep.WaitForType.ShopTitlePress:
                        break;
                    default:
                        break;
                }

                // For the enable-button arrays, only the first element is checked for a missing
                // reference.
                if (Sections[i].Steps[w].EnableShopButtons && Sections[i].Steps[w].ShopButtonsToEnable[0] == null) {
                    Debug.Log("Section " + i + "'s Step " + w + " " + Sections[i].Steps[w].StepDescription + " Shop Button Array");
                }
                if(Sections[i].Steps[w].EnableNormalButtons && Sections[i].Steps[w].NormalButtonsToEnable[0] == null) {
                    Debug.Log("Section " + i + "'s Step " + w + " " + Sections[i].Steps[w].StepDescription + " Button Array");
                }

                if (Sections[i].Steps[w].EnableConstructionButtons && Sections[i].Steps[w].ConstructionButtonsToEnable[0] == null) {
                    Debug.Log("Section " + i + "'s Step " + w + " " + Sections[i].Steps[w].StepDescription + " Construction Button Array");
                }
            }
        }
    }
}

/// <summary>
/// Per-section save record stored in TutorialHandler.SectionsStorage at the section's SectionID.
/// </summary>
[Serializable] public class SectionStorage {
    public bool completedSection ;
    public int reachedStep;
}

/// <summary>
/// Inspector-configured group of steps with start and end events and an optional next section to
/// chain into.
/// </summary>
[Serializable] public class TutorialSection {
    // Section Name
    public string SectionTitle;
    public bool InSection;

    [Tooltip("Should we disable all the UI and buttons while this Section is playing")]
    [OnValueChanged("SetHandHeldToSteps")]
    public bool HandHoldMode;
    public bool FinishedSection;
    public int SectionID;

    [ListDrawerSettings(ShowIndexLabels = true)]
    public TutorialStep[] Steps;
    public TutorialStep CurrentStep;

    public UnityEvent StartEvent;
    public UnityEvent EndEvent;

    /// <summary>
    /// Only when this is true does EndSection or LoadFromUserData follow NextConnectedSection.
    /// </summary>
    public bool HasConnectedSection;

    [ShowIf("HasConnectedSection", true)]
    public TutorialSection NextConnectedSection;

    /// <summary>
    /// CurrentStep is assigned before StartEvent fires, so listeners already see the new step; the
    /// step's own start runs last.
    /// </summary>
    public void StartEventMethod(int startFromStep) {

        InSection = true;
        FinishedSection = false;
        
        CurrentStep = Steps[startFromStep];

        if(StartEvent != null) {
            StartEvent.Invoke();
        }

        CurrentStep.StartEventMethod();
    }

    /// <summary>
    /// Marks the section finished before EndEvent fires; it does not touch CurrentStep or the step
    /// flags.
    /// </summary>
    public void EndEventMethod() {
        InSection = false;
        FinishedSection = true;
        
        if (EndEvent != null) {
            EndEvent.Invoke();
        }
    }

    void SetHandHeldToSteps() {
        for (int i = 0; i < Steps.Length; i++) {
            Steps[i].HandHoldMode = HandHoldMode;
        }
    }
}
