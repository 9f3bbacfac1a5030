/*
 * Draws one racer slot of the training center, in one of three states. A locked slot shows its
 * unlock cost. An unlocked slot without a chicken (ChickenID -1) shows a black silhouette with
 * question marks. An assigned slot shows the name, stats and rarity sprite. Buttons forward to the
 * training center or its UI handler to unlock the slot, pick a chicken, view info, or toggle
 * selection for training or feeding. The selection toggles recolour the slot's Button, using the
 * colours saved in Start.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sirenix.OdinInspector;

public class RacerUI : MonoBehaviour
{
    public int RacerSlotID;
    public TrainingCenter trainingCenter;
    public GameObject LockedParent;
    public Image BGImage;
    public Image ChookImage;
    public Image[] QuestionMarks;
    public TextMeshProUGUI NameText;
    public TextMeshProUGUI LockedCostText;
    public TextMeshProUGUI StaminaTextTitle;
    public TextMeshProUGUI RunTextTitle;
    public TextMeshProUGUI JumpTextTitle;
    public Image StaminaImage;
    public Image RunImage;
    public Image JumpImage;
    public TextMeshProUGUI StaminaText;
    public TextMeshProUGUI RunText;
    public TextMeshProUGUI JumpText;

    public GameObject SelectChookButton;
    public GameObject ViewInfoButton;

    /// <summary>
    /// Flipped by SelectChookTraining and SelectChookFeeding, and cleared by DeselectChookTraining.
    /// It decides whether the next press selects or deselects.
    /// </summary>
    [FoldoutGroup("Training Variables")]
    public bool IsSelected;

    [FoldoutGroup("Training Variables")]
    public Button TrainingSelectButton;
    [FoldoutGroup("Training Variables")]
    public Color SelectedColor;
    /// <summary>
    /// The button's normal and highlighted colours as they were in Start. Deselecting puts these
    /// back.
    /// </summary>
    private Color _previousNormalColor;
    private Color _previousHighlightColor;
    private ColorBlock _buttonColorBlock;

    // Start is called before the first frame update
    void Start()
    {
        // If no button is set in the inspector, the Button on this same object is used. The colour
        // capture below only runs when some button was found.
        if (!TrainingSelectButton)
        {
            TrainingSelectButton = GetComponent<Button>();
        }

        if (TrainingSelectButton)
        {
            _previousNormalColor = TrainingSelectButton.colors.normalColor;
            _previousHighlightColor = TrainingSelectButton.colors.highlightedColor;
        }

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    // Toggle the panel so that the player can view the chicken info;
    public void ToRacerStats(TrainingCenter.RacerUnlock racerUnlock)
    {
        // Unlocked == 1 means the slot is open. Any other value shows the locked panel with the
        // cost, formatted by GameController.FormatNumber.
        if (racerUnlock.Unlocked == 1)
        {
            ChickenRacer _racerData = trainingCenter.Racers[RacerSlotID];

            LockedParent.SetActive(false);
            // ChickenID -1 marks an empty slot. Every other value is used directly as an index
            // into Chickens.
            if (_racerData.ChickenID != -1)
            {
                SelectChookButton.SetActive(false);
                ViewInfoButton.SetActive(true);

                NameText.text = trainingCenter.Chickens[_racerData.ChickenID].Name;
                StaminaImage.enabled = true;
                StaminaTextTitle.enabled = true;
                StaminaText.enabled = true;
                StaminaText.text = _racerData.Stamina.ToString();

                JumpImage.enabled = true;
                JumpTextTitle.enabled = true;
                JumpText.enabled = true;
                JumpText.text = _racerData.Jumping.Level.ToString();

                RunImage.enabled = true;
                RunTextTitle.enabled = true;
                RunText.enabled = true;
                RunText.text = _racerData.Running.Level.ToString();

                // The question marks belong only to the empty-slot look, so they are hidden
                // whenever a chicken is shown.
                for(int i = 0; i < QuestionMarks.Length; i++)
                {
                  QuestionMarks[i].enabled = false;
                }

                // The rarity picks the image list, and AssignedMaterialID picks the sprite within
                // it. Normal with material 3 uses normalImages[3]. An unlisted rarity leaves the
                // previous sprite in place.
                switch (trainingCenter.Chickens[_racerData.ChickenID].Rarity)
                {
                    case Chicken.ChickenRarity.Normal:
                        ChookImage.sprite = trainingCenter.chickenMenu.normalImages[trainingCenter.Chickens[_racerData.ChickenID].AssignedMaterialID];
                        break;
                    case Chicken.ChickenRarity.Rare:
                        ChookImage.sprite = trainingCenter.chickenMenu.rareImages[trainingCenter.Chickens[_racerData.ChickenID].AssignedMaterialID];
                        break;
                    case Chicken.ChickenRarity.Golden:
                        ChookImage.sprite = trainingCenter.chickenMenu.goldenImages[trainingCenter.Chickens[_racerData.ChickenID].AssignedMaterialID];
                        break;
                    default:
                        break;
                }

                // White shows the sprite in its own colours. The empty branch sets black for a
                // silhouette, so this resets it when a chicken is assigned later.
                ChookImage.color = Color.white;
                BGImage.color = trainingCenter.RacerUIAssignedColor;

            }
            else
            {
                SelectChookButton.SetActive(true);
                ViewInfoButton.SetActive(false);

                NameText.text = "Unknown Racer!";
                StaminaImage.enabled = false;
                StaminaTextTitle.enabled = false;
                StaminaText.enabled = false;

                JumpImage.enabled = false;
                JumpTextTitle.enabled = false;
                JumpText.enabled = false;

                RunImage.enabled = false;
                RunTextTitle.enabled = false;
                RunText.enabled = false;


                // The image is tinted black, and its sprite is not replaced. Whatever sprite was
                // last shown becomes a dark silhouette behind the question marks.
                ChookImage.color = Color.black;


                for (int i = 0; i < QuestionMarks.Length; i++)
                {
                    QuestionMarks[i].enabled = true;
                }

                BGImage.color = trainingCenter.RacerUIUnassignedColor;

                Debug.Log("This should be getting set to GRAY FUCK YOU");
            }
        }
        else
        {
            LockedParent.SetActive(true);
            LockedCostText.text = GameController.FormatNumber(racerUnlock.Cost);
        }
    }

    // Toggle the UI as we are showing stats to be upgraded
    public void ToRacerStatsTraining()
    {
        // This refresh only hides the locked panel and updates the text and sprite. It does not
        // enable or disable the stat images, titles or question marks, so they keep whatever state
        // ToRacerStats last gave them. For an empty slot it shows the pick button and returns
        // before reading Chickens.
        LockedParent.SetActive(false);
        if (trainingCenter.Racers[RacerSlotID].ChickenID == -1)
        {
            SelectChookButton.SetActive(true);
            return;
        }

        SelectChookButton.SetActive(false);

        ChickenRacer _racerData = trainingCenter.Racers[RacerSlotID];

        NameText.text = trainingCenter.Chickens[_racerData.ChickenID].Name;

        StaminaText.text = string.Format("{0}", _racerData.Stamina);
        RunText.text = string.Format("{0}", _racerData.Running.Level);
        JumpText.text = string.Format("{0}", _racerData.Jumping.Level);

        switch (trainingCenter.Chickens[_racerData.ChickenID].Rarity)
        {
            case Chicken.ChickenRarity.Normal:
                ChookImage.sprite = trainingCenter.chickenMenu.normalImages[trainingCenter.Chickens[_racerData.ChickenID].AssignedMaterialID];
                break;
            case Chicken.ChickenRarity.Rare:
                ChookImage.sprite = trainingCenter.chickenMenu.rareImages[trainingCenter.Chickens[_racerData.ChickenID].AssignedMaterialID];
                break;
            case Chicken.ChickenRarity.Golden:
                ChookImage.sprite = trainingCenter.chickenMenu.goldenImages[trainingCenter.Chickens[_racerData.ChickenID].AssignedMaterialID];
                break;
            default:
                break;
        }
    }

    // Unlock the racers spot
    public void Unlock()
    {
        // The locked panel is hidden only when UnlockRacerSlot returns true. If the unlock is
        // refused, the slot stays locked on screen.
        if (trainingCenter.UnlockRacerSlot(RacerSlotID))
        {
            LockedParent.SetActive(false);
        }
    }

    // Select a new racer to be assigned
    public void SelectNewRacer()
    {
        trainingCenter.StartSelectingRacer(RacerSlotID);
    }

    // View the racers stats
    public void ViewRacerInfo()
    {
        // Only an assigned slot opens the info panel. A press on an empty slot does nothing.
        if (trainingCenter.Racers[RacerSlotID].ChickenID != -1)
        {
            trainingCenter.uiHandlerTC.ToggleRacerInfoPanel(RacerSlotID);
        }
    }

    // Select a chook to be trained for a certain stat(s)
    public void SelectChookTraining()
    {
        // Each press flips the selection and tells the UI handler. ColorBlock is a struct, so it
        // is copied, changed and assigned back for the button to change colour. Selecting sets
        // both normal and highlighted colours to SelectedColor. Deselecting restores the colours
        // saved in Start.
        IsSelected = !IsSelected;

        if(IsSelected)
        {
            trainingCenter.uiHandlerTC.TrainingSelectChook(RacerSlotID);
            _buttonColorBlock = TrainingSelectButton.colors;
            _buttonColorBlock.normalColor = SelectedColor;
            _buttonColorBlock.highlightedColor = SelectedColor;
            TrainingSelectButton.colors = _buttonColorBlock;
        }
        else
        {
            trainingCenter.uiHandlerTC.TrainingDeselectChook(RacerSlotID);
            _buttonColorBlock = TrainingSelectButton.colors;
            _buttonColorBlock.normalColor = _previousNormalColor;
            _buttonColorBlock.highlightedColor = _previousHighlightColor;
            TrainingSelectButton.colors = _buttonColorBlock;
        }
    }

    // Select a chook to be fed/watered
    public void SelectChookFeeding()
    {
        // This works the same way as the training toggle and shares IsSelected with it. The
        // feeding select or deselect calls go to the UI handler instead.
        IsSelected = !IsSelected;

        if (IsSelected)
        {
            trainingCenter.uiHandlerTC.FeedingSelectChook(RacerSlotID);
            _buttonColorBlock = TrainingSelectButton.colors;
            _buttonColorBlock.normalColor = SelectedColor;
            _buttonColorBlock.highlightedColor = SelectedColor;
            TrainingSelectButton.colors = _buttonColorBlock;
        }
        else
        {
            trainingCenter.uiHandlerTC.FeedingDeselectChook(RacerSlotID);
            _buttonColorBlock = TrainingSelectButton.colors;
            _buttonColorBlock.normalColor = _previousNormalColor;
            _buttonColorBlock.highlightedColor = _previousHighlightColor;
            TrainingSelectButton.colors = _buttonColorBlock;
        }
    }

    // Deselect the chicken for Training;
    public void DeselectChookTraining()
    {
        // This clears the flag and restores only the normal colour. The highlighted colour and the
        // UI handler are left as they are.
        IsSelected = false;
        if (TrainingSelectButton)
        {
            _buttonColorBlock = TrainingSelectButton.colors;
            _buttonColorBlock.normalColor = _previousNormalColor;
            TrainingSelectButton.colors = _buttonColorBlock;
        }
    }
}
