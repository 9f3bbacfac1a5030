/*
 * Keeps a UI list of chicken entries in step with the chickens the game adds and removes, and
 * opens a detail panel for the one the player taps. Selecting an entry fills the panel from the
 * chicken's data, points a follow camera at its scene AI and hides the list; ShowNormalList and
 * HideCamera undo that. Rehoming runs in three steps: StartSelectingNewCoop tints the coops,
 * Update raycasts each tap or click until it hits a coop with free space, and
 * FinishSelectingNewCoop moves the chicken's space usage and refreshes its entry. Renaming runs
 * between StartRenamingChook and StopRenamingChook through the input field. With
 * TrainingCenterVersion set, coop, camera and upkeep details are skipped and the panel is used to
 * pick a racer for the training center.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine.EventSystems;
using Sirenix.OdinInspector;
using System.Linq;

/// <summary>
/// One instance serves either the farm list or the training center list, chosen by
/// TrainingCenterVersion; most methods branch on that flag, and the fields below carry the current
/// selection between UI callbacks.
/// </summary>
public class ChickenMenu : MonoBehaviour {
    // make list of chicken gameobjects, function to add and remove/reorder
    public GameController gameController;

    /// <summary>
    /// Entry whose details are showing; rehoming, removal, renaming and racer selection all act on
    /// this entry's chicken, so ChickenSelected must have set it first.
    /// </summary>
    public ChickenUIInfoHolder selectedChicken;
    /// <summary>
    /// Legendary data looked up by chicken ID when a legendary chicken is selected, used only to
    /// fill the effect text.
    /// </summary>
    ChickenLegendary selectedLegendary;
    /// <summary>
    /// Scene AI of the selected chicken, set only outside training mode; the tap handlers and the
    /// deselect call in ShowNormalList go through it.
    /// </summary>
    public ChickenAI selectedChickenAI;
    
    /// <summary>
    /// Used by SortChickens for every sort key; SwitchDescending flips it and re-sorts straight
    /// away.
    /// </summary>
    public bool sortDescending = true;
    public GameObject mainPanel;
    public GameObject uiPrefab;
    public GameObject ChickenCamHolder;
    public TMP_Dropdown SortDropdown;
    public bool TrainingCenterVersion;
    /// <summary>
    /// Last dropdown index read by SortChickens: 0 sorts by name, 1 by rarity, 2 by coop ID, and
    /// any other value leaves the order unchanged.
    /// </summary>
    int currentSort;

    /// <summary>
    /// Holds one entry per added chicken; its order is the display order, because SortChickens
    /// rewrites the list and then copies each index onto the entry's sibling index.
    /// </summary>
    public List<ChickenUIInfoHolder> chickensUI = new List<ChickenUIInfoHolder>();

    public Image InfoPanelImage;
    public TextMeshProUGUI TitleText;
    public GameObject ScrollViewObject;
    public GameObject ExitButtonObject;
    public GameObject SortDropdownObject;
    public GameObject SortDescButtonObject;

    public Transform parentObj;

    public TextMeshProUGUI chickenSelectedName,
                           ChickenSelectedBio,
                           chickenSelectedRarity,
                           ChickenSelectedLivesIn,
                           eggPerSecond,
                           eggQuality,
                           happinessAmount,
                           usingSpace,
                           usingFood,
                           usingWater,
                           givingTitle,
                           usingTitle,
                           chickenLegendaryTitle,
                           chickenLegendaryEffect;

    public Button chickenRenameNameButton;
    public TMP_InputField chickenRenameInputField;
    public bool renamingChicken;

    public GameObject usesHolder,
                      happinessHolder;

    public Image chickenSelectedImage;

    public GameObject chickenSelectedSleepingImage;

    public GameObject ChickenSelectedPanel,
                      RemoveConfirmationObject;
    public TextMeshProUGUI RemoveConfirmationTitle,
                           RemoveConfirmationDescription;

    public Animator animator;

    public RectTransform ChickenGridHolder;

    public List<Sprite> normalImages = new List<Sprite>();
    public List<Sprite> rareImages = new List<Sprite>();
    public List<Sprite> goldenImages = new List<Sprite>();

    public Color NormalCol;
    public Color RareCol,
                 GoldenCol,
                 LegendCol;

    public Sprite SmallCoopSprite;
    public Sprite MediumCoopSprite,
                  LargeCoopSprite;

    
    /// <summary>
    /// Result of the last RetrieveCoopNumber call; when no size branch matches, the earlier value
    /// is returned again.
    /// </summary>
    private string coopIDString;
    /// <summary>
    /// Scratch value shared by AddChicken, FinishSelectingNewCoop, SetCoopNumbers and
    /// RetrieveCoopNumber: 0, 1 and 2 select the small, medium and large coop sprite and the
    /// matching name prefix to strip.
    /// </summary>
    private int coopBaseBuildingID;

    // For moving chickens
    public GameObject RehomeButton,
                      RemoveButton;

    /// <summary>
    /// Gate for the coop picking in Update; only StartSelectingNewCoop sets it and only
    /// FinishSelectingNewCoop clears it.
    /// </summary>
    public bool RehomingChicken;

    public GameObject CancelRehomingButtonObject;

    public TextMeshProUGUI RehomingChickenNameText;

    /// <summary>
    /// Space-giving buildings gathered by StartSelectingNewCoop; FinishSelectingNewCoop walks the
    /// same list to restore their normal material, so the two must run as a pair.
    /// </summary>
    public List<BuildingInScene> potentialCoops;

    /// <summary>
    /// Building hit by the last accepted tap or click; FinishSelectingNewCoop moves the chicken
    /// into it.
    /// </summary>
    BuildingInScene selectedBuilding;

    Ray coopSelectRay;
    RaycastHit coopSelectRayHit;

    /// <summary>
    /// Odin shows this mask in the inspector only when TrainingCenterVersion is ticked.
    /// </summary>
    [ShowIf("TrainingCenterVersion", true)]
    public LayerMask uiMask;
    TrainingCenter _trainingCenter;
    GameObject _trainingCenterSelectedObj;

    /// <summary>
    /// Chooses the touch path over the mouse path in Update; Start sets it to true.
    /// </summary>
    bool _isMobile;
    
    public void Start()
    {
        _isMobile = true;
        // The training center is looked up once here and used by Update to raycast the UI.
        if (TrainingCenterVersion)
        {
            _trainingCenter = FindObjectOfType<TrainingCenter>();
        }
    }
    
    /// <summary>
    /// Name before the current rename, kept so StopRenamingChook can swap it out of the bio text.
    /// </summary>
    string _previousName;
    /// <summary>
    /// True only while ChickenSelected runs; StartRenamingChook returns early while it is set, so
    /// ChickenSelected filling the input field cannot start a rename.
    /// </summary>
    bool _fromList;
    public void Update()
    {
        // In training mode a tap or click anywhere while the detail panel is open closes it,
        // unless the UI hit is the select-racer button text; returning there keeps the panel open
        // for that button's click and skips the rest of Update.
        if (TrainingCenterVersion && mainPanel.activeSelf && ChickenSelectedPanel.activeSelf)
        {
            if (_isMobile)
            {
                if (Input.touchCount == 1)
                {
                    if (Input.GetTouch(0).phase == TouchPhase.Began)
                    {
                        _trainingCenterSelectedObj = _trainingCenter.RaycastUI(Input.mousePosition);
                        if (_trainingCenterSelectedObj && _trainingCenterSelectedObj.name.Contains("SelectRacerButtonText"))
                        {
                            return;
                        }
                        ChickenSelectedPanel.SetActive(false);
                    }
                }
            }
            else
            {
                if (Input.GetMouseButtonDown(0))
                {
                    _trainingCenterSelectedObj = _trainingCenter.RaycastUI(Input.mousePosition);
                    if (_trainingCenterSelectedObj && _trainingCenterSelectedObj.name.Contains("SelectRacerButtonText"))
                    {
                        return;
                    }
                    ChickenSelectedPanel.SetActive(false);
                }
            }
        }

        //Letting player select a new home for a chicken
        if (RehomingChicken != true) { return; }

        if (_isMobile)
        {
            if (Input.touchCount == 1)
            {
                // Only the first frame of a single touch counts; two or more fingers never pick a
                // coop.
                Touch theTouch = Input.GetTouch(0);
                if (theTouch.phase == TouchPhase.Began)
                {
                    coopSelectRay = gameController.MainCamera.ScreenPointToRay(theTouch.position);
                    // The hit is used only when RaycastCareForUI reports true for this ray against
                    // AnyMask within 1000 units.
                    if (gameController.RaycastCareForUI(coopSelectRay, 1000, gameController.AnyMask.value, out coopSelectRayHit, theTouch.position))
                    {
                        if (coopSelectRayHit.collider.GetComponent<BuildingInScene>())
                        {
                            selectedBuilding = coopSelectRayHit.collider.GetComponent<BuildingInScene>();
                            // A building is accepted only if it gives space and is not completely
                            // filled; the chicken's current coop passes this test too when it has
                            // room.
                            if (selectedBuilding.thisBuilding.DoesGive(Building.GiveType.Space))
                            {
                                if (!selectedBuilding.thisBuilding.CompletelyFilled(Building.GiveType.Space))
                                {
                                    FinishSelectingNewCoop(false);
                                }
                            }
                        }
                    }
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                coopSelectRay = gameController.MainCamera.ScreenPointToRay(Input.mousePosition);
                if (gameController.RaycastCareForUI(coopSelectRay, 1000, gameController.AnyMask.value, out coopSelectRayHit, Input.mousePosition))
                {
                    if (coopSelectRayHit.collider.GetComponent<BuildingInScene>())
                    {
                        selectedBuilding = coopSelectRayHit.collider.GetComponent<BuildingInScene>();
                        if (selectedBuilding.thisBuilding.DoesGive(Building.GiveType.Space))
                        {
                            if (!selectedBuilding.thisBuilding.CompletelyFilled(Building.GiveType.Space))
                            {
                                FinishSelectingNewCoop(false);
                            }
                            else
                            {
                                selectedBuilding = null;
                            }
                        }
                        else
                        {
                            selectedBuilding = null;
                        }
                    }
                    else
                    {
                        selectedBuilding = null;
                    }
                }
            }
        }
    }

    
    /// <summary>
    /// Builds one list entry for a chicken and appends it to chickensUI, unsorted. The rarity
    /// sprite lists are indexed by AssignedMaterialID, so each must hold at least
    /// AssignedMaterialID + 1 sprites.
    /// </summary>
    public void AddChicken(Chicken theChook)
    {
        // Instantiates chicken prefab object with relevant data
        ChickenUIInfoHolder uiInfo = Instantiate(uiPrefab, parentObj).GetComponent<ChickenUIInfoHolder>();
        uiInfo.myChickenInfo = theChook;
        uiInfo.NameField.text = theChook.Name;

        if (!TrainingCenterVersion)
        {
            if (uiInfo.myChickenInfo.Rarity != Chicken.ChickenRarity.Legendary)
            {
                // Sets the shared coopBaseBuildingID that both the coop number here and the coop
                // sprite further down rely on; legendary entries show no coop and skip this
                // lookup.
                coopBaseBuildingID = gameController.Buildings[theChook.AssignedCoopID].BaseBuildingID;
                uiInfo.CoopIDField.text = RetrieveCoopNumber(gameController.Buildings[theChook.AssignedCoopID].PublicFacingName, coopBaseBuildingID);
                uiInfo.CoopIDField.enabled = true;
            }
            else
            {
                uiInfo.CoopIDField.enabled = false;
            }
        }
        else
        {
            uiInfo.CoopIDField.enabled = false;
        }
        
        // At most one of these four rarity checks matches; any other rarity leaves the prefab's
        // image and rarity text as they were.
        if (uiInfo.myChickenInfo.Rarity == Chicken.ChickenRarity.Normal)
        {
            uiInfo.ChickenImage.sprite = normalImages[theChook.AssignedMaterialID];
            uiInfo.RarityField.text = "Normal";
            uiInfo.RarityField.color = NormalCol;
        }
        if (uiInfo.myChickenInfo.Rarity == Chicken.ChickenRarity.Rare)
        {
            uiInfo.ChickenImage.sprite = rareImages[theChook.AssignedMaterialID];
            uiInfo.RarityField.text = "Rare";
            uiInfo.RarityField.color = RareCol;
        }
        if (uiInfo.myChickenInfo.Rarity == Chicken.ChickenRarity.Golden)
        {
            uiInfo.ChickenImage.sprite = goldenImages[theChook.AssignedMaterialID];
            uiInfo.RarityField.text = "Golden";
            uiInfo.RarityField.color = GoldenCol;
        }
        if (uiInfo.myChickenInfo.Rarity == Chicken.ChickenRarity.Legendary)
        {
            // Legendary sprites come from ChickenHandler's LegendaryChooks indexed by the
            // chicken's ID rather than by material.
            uiInfo.ChickenImage.sprite = ChickenHandler.instance.LegendaryChooks[uiInfo.myChickenInfo.ID].RenderSprite;
            uiInfo.RarityField.text = "Legendary";
            uiInfo.RarityField.color = LegendCol;
        }

        if (!TrainingCenterVersion)
        {
            if (uiInfo.myChickenInfo.Rarity == Chicken.ChickenRarity.Legendary)
            {
                uiInfo.CoopImage.enabled = false;
            }
            else
            {
                uiInfo.CoopImage.enabled = true;
                // Reuses coopBaseBuildingID from the lookup above; a value other than 0, 1 or 2
                // leaves the prefab's coop sprite.
                if (coopBaseBuildingID == 0)
                {
                    uiInfo.CoopImage.sprite = SmallCoopSprite;
                }
                else if (coopBaseBuildingID == 1)
                {
                    uiInfo.CoopImage.sprite = MediumCoopSprite;
                }
                else if (coopBaseBuildingID == 2)
                {
                    uiInfo.CoopImage.sprite = LargeCoopSprite;
                }
            }
        }
        else
        {
            uiInfo.CoopImage.enabled = false;
        }

        chickensUI.Add(uiInfo);
    }

    /// <summary>
    /// Matches entries against the given Chicken, destroys only the first match's object and stops;
    /// if none matches, nothing changes.
    /// </summary>
    public void ChickenRemoved(Chicken theChook)
    {
        // Finds the ui object and removes it from the list
        for (int i =0; i < chickensUI.Count; i++)
        {
            if (chickensUI[i].myChickenInfo == theChook)
            {
                Destroy(chickensUI[i].gameObject);
                chickensUI.RemoveAt(i);
                return;
            }
        }
    }

    /// <summary>
    /// Fills the detail panel for a tapped entry. Each branch below both shows and hides widgets,
    /// because the same panel is reused for legendary and normal chickens and must not carry over
    /// what the previous selection showed.
    /// </summary>
    public void ChickenSelected(ChickenUIInfoHolder theChook)
    {
        _fromList = true;
        selectedChicken = theChook;

        if (TrainingCenterVersion)
        {
            // In training mode the panel just appears at the tapped entry's position and the rest
            // of this method is skipped, so stats and effect text are not filled there.
            ChickenSelectedPanel.transform.position = theChook.transform.position;
            ChickenSelectedPanel.SetActive(true);
            return;
        }
        
        //Show one of the AIs
        if (!TrainingCenterVersion)
        {
            if (theChook.myChickenInfo.Rarity != Chicken.ChickenRarity.Legendary)
            {
                // Non-legendary AIs are found by matching chicken ID among all AIs in the scene;
                // legendary ones come from their handler entry's scene object.
                selectedChickenAI = AIManager.allAIInScene.Find(x => x.ThisChicken.ID == theChook.myChickenInfo.ID);
            }
            else
            {
                selectedChickenAI = ChickenHandler.instance.LegendaryChooks[theChook.myChickenInfo.ID].InScene.GetComponent<ChickenAI>();
            }

            selectedChickenAI.ChickieSelectedInMenu();

            // Parenting the camera holder to the AI makes it follow the chicken; zero local
            // position and a 140 degree turn about Y set its view, and HideCamera detaches it
            // again.
            ChickenCamHolder.transform.parent = selectedChickenAI.transform;
            ChickenCamHolder.transform.localPosition = Vector3.zero;
            ChickenCamHolder.transform.localRotation = Quaternion.Euler(0, 140, 0);
            ChickenCamHolder.SetActive(true);
        }
        
        

        InfoPanelImage.enabled = false;
        TitleText.enabled = false;

        ScrollViewObject.SetActive(false);
        ExitButtonObject.SetActive(false);
        SortDropdownObject.SetActive(false);
        SortDescButtonObject.SetActive(false);

        chickenSelectedName.enabled = true;
        

        if (!TrainingCenterVersion)
        {
            // A chicken marked as in its coop shows the sleeping image.
            if (theChook.myChickenInfo.isInCoop)
            {
                chickenSelectedSleepingImage.SetActive(true);
            }
            else
            {
                chickenSelectedSleepingImage.SetActive(false);
            }
        }

        ChickenSelectedPanel.SetActive(true);

        chickenSelectedName.text = theChook.myChickenInfo.Name;
        chickenSelectedRarity.text = theChook.myChickenInfo.Rarity.ToString() + " Chook";

        ChickenSelectedBio.text = theChook.myChickenInfo.myBio.bio;

        if (!TrainingCenterVersion)
        {
            ChickenSelectedLivesIn.text =
                string.Format("{0} lives in {1}", theChook.myChickenInfo.Name,
                gameController.Buildings[theChook.myChickenInfo.AssignedCoopID].PublicFacingName);
        }
        else
        {
            ChickenSelectedLivesIn.enabled = false;
        }

        // Both headings are built from the name label text set just above.
        givingTitle.text = string.Format("{0} is providing: ", chickenSelectedName.text);
        usingTitle.text = string.Format("{0} is using: ", chickenSelectedName.text);

        if (!TrainingCenterVersion)
        {
            // The rate comes from ChickenHandler's single current lay speed, not from this
            // chicken's own data.
            eggPerSecond.text = string.Format("1 Egg every {0} Seconds", ChickenHandler.instance.CurrentEggLaySpeed.ToString());
        }
        else
        {
            eggPerSecond.enabled = false;
        }

        // Zero hides the happiness row; a positive value gets an explicit plus sign while a
        // negative one already prints its minus, so 5 shows "+5" and -2 shows "-2".
        if (theChook.myChickenInfo.HappinessAffector != 0)
        {
            happinessHolder.SetActive(true);
            if (theChook.myChickenInfo.HappinessAffector > 0)
            {
                happinessAmount.text = string.Format("+{0}", theChook.myChickenInfo.HappinessAffector);
            }
            else
            {
                happinessAmount.text = string.Format("{0}", theChook.myChickenInfo.HappinessAffector);
            }
        }
        else
        {
            happinessHolder.SetActive(false);
        }

        // Normal chickens hide the whole egg quality row through its parent; other rarities show
        // "+" followed by EggQuality.
        if (theChook.myChickenInfo.Rarity == Chicken.ChickenRarity.Normal)
        {
            eggQuality.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            eggQuality.transform.parent.gameObject.SetActive(true);
            eggQuality.text = "+" + theChook.myChickenInfo.EggQuality;
        }
        if (!TrainingCenterVersion)
        {
            usingFood.text = theChook.myChickenInfo.FoodNeeded.ToString();
            usingWater.text = theChook.myChickenInfo.WaterNeeded.ToString();
        }

        if (theChook.myChickenInfo.Rarity == Chicken.ChickenRarity.Legendary)
        {
            selectedLegendary = gameController.chickenHandler.LegendaryChooks[theChook.myChickenInfo.ID];

            // Each effect type has its own wording; for example ChookSpeed with EffectAmount 10
            // reads "+10% Chook Speed". A type not listed leaves the text from the previous
            // selection.
            switch (selectedLegendary.LegendEffect.EffectType)
            {
                case ChickenLegendary.legendEffect.effectType.ChookSpeed:
                    chickenLegendaryEffect.text = string.Format("+{0}% Chook Speed", selectedLegendary.LegendEffect.EffectAmount);
                    break;
                case ChickenLegendary.legendEffect.effectType.LaySpeedCap:
                    chickenLegendaryEffect.text = string.Format("-{0} Max Lay Speed", selectedLegendary.LegendEffect.EffectAmount);
                    break;
                case ChickenLegendary.legendEffect.effectType.HappinessCap:
                    chickenLegendaryEffect.text = string.Format("+{0} Max Happiness", selectedLegendary.LegendEffect.EffectAmount);
                    break;
                case ChickenLegendary.legendEffect.effectType.OfflineEarningCap:
                    // Only an amount of exactly 1 uses the singular "Hour".
                    if (selectedLegendary.LegendEffect.EffectAmount == 1)
                    {
                        chickenLegendaryEffect.text = string.Format("+{0} Hour to Max Offline Earnings", selectedLegendary.LegendEffect.EffectAmount);
                    }
                    else
                    {
                        chickenLegendaryEffect.text = string.Format("+{0} Hours to Max Offline Earnings", selectedLegendary.LegendEffect.EffectAmount);
                    }
                    break;
                case ChickenLegendary.legendEffect.effectType.BuildingUnlock:
                    chickenLegendaryEffect.text = string.Format("Unlocked {0}", selectedLegendary.LegendEffect.BuildingToUnlockName);
                    break;
                default:
                    break;
            }

            // Passive decides only the heading shown above the effect text.
            if (selectedLegendary.LegendEffect.Passive)
            {
                chickenLegendaryTitle.text = string.Format("Passive Legendary Effect:");
            }
            else
            {
                chickenLegendaryTitle.text = string.Format("Active Legendary Effect:");
            }

            // Legendary chickens get no rehome, remove or rename controls here, and their coop and
            // upkeep rows are hidden.
            RehomeButton.SetActive(false);
            RemoveButton.SetActive(false);

            ChickenSelectedLivesIn.enabled = false;
            usingTitle.enabled = false;
            usesHolder.SetActive(false);
            eggPerSecond.gameObject.SetActive(false);

            chickenLegendaryTitle.enabled = true;
            chickenLegendaryEffect.enabled = true;
            chickenRenameNameButton.gameObject.SetActive(false);
            chickenRenameInputField.gameObject.SetActive(false);
        }
        else
        {
            // The non-legendary path re-enables everything the legendary path hides and seeds the
            // rename field with the current name.
            usingTitle.enabled = true;
            RehomeButton.SetActive(true);
            RemoveButton.SetActive(true);
            ChickenSelectedLivesIn.enabled = true;
            eggPerSecond.gameObject.SetActive(true);
            usesHolder.SetActive(true);
            chickenLegendaryTitle.enabled = false;
            chickenLegendaryEffect.enabled = false;

            chickenRenameInputField.text = theChook.myChickenInfo.Name;
            chickenRenameNameButton.gameObject.SetActive(true);
            chickenRenameInputField.gameObject.SetActive(true);
        }

        // Cleared only at the end, after the rename field has been filled.
        _fromList = false;
    }

    /// <summary>
    /// Detaching the holder means it no longer moves with that chicken's AI object; in training
    /// mode it was never attached, so nothing is done.
    /// </summary>
    public void HideCamera()
    {
        if (!TrainingCenterVersion)
        {
            ChickenCamHolder.SetActive(false);
            ChickenCamHolder.transform.parent = null;
        }
    }

    /// <summary>
    /// Restores the list view hidden by ChickenSelected, commits any rename in progress for
    /// non-legendary selections and tells the AI it is no longer selected. It does not hide the
    /// detail panel or the camera; callers do that.
    /// </summary>
    public void ShowNormalList()
    {
        InfoPanelImage.enabled = true;
        TitleText.enabled = true;

        ScrollViewObject.SetActive(true);
        ExitButtonObject.SetActive(true);
        SortDropdownObject.SetActive(true);
        SortDescButtonObject.SetActive(true);

        if (selectedChicken && selectedChicken.myChickenInfo.Rarity != Chicken.ChickenRarity.Legendary)
        {
            StopRenamingChook();
        }
        if (selectedChickenAI)
        {
            selectedChickenAI.ChickieDeSelectedInMenu();
        }
    }

    /// <summary>
    /// Needs a selected chicken. Full coops get the error material, other coops with room get the
    /// good material, and the chicken's own coop, when it has room, keeps its current material.
    /// </summary>
    public void StartSelectingNewCoop()
    {
        // Grab buildings
        potentialCoops = gameController.GrabAllBuildingsOfType(Building.GiveType.Space);

        // Show buildings
        for (int i = 0; i < potentialCoops.Count; i++)
        {
            if (potentialCoops[i].thisBuilding.CompletelyFilled(Building.GiveType.Space))
            {
                potentialCoops[i].currentRenderer.material = gameController.constructionHandler.BuildingErrorMaterial;
            }
            else if (potentialCoops[i].thisBuilding.ID != selectedChicken.myChickenInfo.AssignedCoopID)
            {
                potentialCoops[i].currentRenderer.material = gameController.constructionHandler.BuildingGoodMaterial;
            }
        }

        RehomingChickenNameText.text = string.Format("Choose a new home for {0}", selectedChicken.myChickenInfo.Name);

        // Show a button so that they need to confirm their selection
        CancelRehomingButtonObject.SetActive(true);

        // The panel stays hidden while picking; FinishSelectingNewCoop reopens it through
        // ChickenSelected, or shows the list on cancel.
        ChickenSelectedPanel.SetActive(false);

        // Allow the player to select one
        RehomingChicken = true;
    }

    /// <summary>
    /// Ends a rehoming started by StartSelectingNewCoop; with cancel false it needs
    /// selectedBuilding from Update. Every gathered building gets its normal material back whatever
    /// the outcome.
    /// </summary>
    public void FinishSelectingNewCoop(bool cancel)
    {
        // Hide buildings
        for (int i = 0; i < potentialCoops.Count; i++)
        {
            potentialCoops[i].currentRenderer.material = gameController.constructionHandler.BuildingNormalMaterial;
        }
        // Stop allowing player to select one
        RehomingChicken = false;
        // Cleared before the cancel check, so both outcomes stop Update from picking further
        // coops.
        CancelRehomingButtonObject.SetActive(false);

        if (cancel)
        {
            ShowNormalList();
            return;
        }

        // Change home for chicken
        gameController.Buildings[selectedChicken.myChickenInfo.AssignedCoopID].UpdateUsedAmount(-1, Building.GiveType.Space);
        selectedChicken.myChickenInfo.AssignedCoopID = selectedBuilding.thisBuilding.ID;
        gameController.Buildings[selectedChicken.myChickenInfo.AssignedCoopID].UpdateUsedAmount(1, Building.GiveType.Space);

        // The entry's sprite and number are refreshed from the new coop, then ChickenSelected
        // redraws the panel with the new "lives in" text.
        coopBaseBuildingID = gameController.Buildings[selectedChicken.myChickenInfo.AssignedCoopID].BaseBuildingID;
        if (coopBaseBuildingID == 0)
        {
            selectedChicken.CoopImage.sprite = SmallCoopSprite;
        }
        else if (coopBaseBuildingID == 1)
        {
            selectedChicken.CoopImage.sprite = MediumCoopSprite;
        }
        else if (coopBaseBuildingID == 2)
        {
            selectedChicken.CoopImage.sprite = LargeCoopSprite;
        }
        selectedChicken.CoopIDField.text = RetrieveCoopNumber(gameController.Buildings[selectedChicken.myChickenInfo.AssignedCoopID].PublicFacingName, coopBaseBuildingID);
        ChickenSelected(selectedChicken);
        gameController.InfoRing.HideRing();
    }

    public void ShowChickenRemoveDialogue()
    {
        // With SkipDeleteMessages set the chicken is removed at once; otherwise the confirmation
        // dialog is shown with its name.
        if (gameController.SkipDeleteMessages)
        {
            ConfirmedRemoveChicken();
        }
        else
        {
            RemoveConfirmationObject.SetActive(true);
            RemoveConfirmationTitle.text = string.Format("Remove {0}?", selectedChicken.myChickenInfo.Name);
            RemoveConfirmationDescription.text = string.Format("Are you sure you want to remove {0} from your farm?", selectedChicken.myChickenInfo.Name);
        }
    }

    public void HideChickenRemoveDialogue()
    {
        RemoveConfirmationObject.SetActive(false);
    }

    /// <summary>
    /// Closes the dialog, detaches the camera and restores the list before the handler removes the
    /// chicken by ID, so the deselect call in ShowNormalList reaches the AI before the removal.
    /// </summary>
    public void ConfirmedRemoveChicken()
    {
        HideChickenRemoveDialogue();
        HideCamera();
        ChickenSelectedPanel.SetActive(false);
        ShowNormalList();
        ChickenHandler.instance.RemoveChicken(selectedChicken.myChickenInfo.ID);
    }
    
    /// <summary>
    /// Odin's Button attribute also lets this be run from the inspector.
    /// </summary>
    [Button]
    public void ShowPanel()
    {
        // Resize grid holder based on number of chickens
        float numberOfChooks = chickensUI.Count;
        // numberOfChooks is a float so the division keeps fractions and CeilToInt counts a partial
        // row as a full row of three. For 14 entries, ceil(4.67) = 5 rows, minus 3 gives 2, so the
        // height becomes 220 and the anchored Y -110. With nine or fewer entries nothing changes,
        // so an earlier enlarged size stays.
        int thisMany = Mathf.CeilToInt(numberOfChooks / 3) - 3;

        if (thisMany > 0) // if there are more than 3 rows that will be there
        {
            int offsetSize = 110 * thisMany;
            Vector2 currentChickenGridSize = ChickenGridHolder.sizeDelta;
            Vector2 currentChickenGridAnchoredPos = ChickenGridHolder.anchoredPosition;
            currentChickenGridSize.y = offsetSize;
            currentChickenGridAnchoredPos.y = -(offsetSize / 2);
            ChickenGridHolder.anchoredPosition = currentChickenGridAnchoredPos;
            ChickenGridHolder.sizeDelta = currentChickenGridSize;
        }
    }

    /// <summary>
    /// Refreshes each non-legendary entry's coop sprite and number from current building data
    /// without rebuilding the entries.
    /// </summary>
    public void SetCoopNumbers()
    {
        for (int i = 0; i < chickensUI.Count; i++)
        {
            if (chickensUI[i].myChickenInfo.Rarity == Chicken.ChickenRarity.Legendary) { continue; }
            coopBaseBuildingID = gameController.Buildings[chickensUI[i].myChickenInfo.AssignedCoopID].BaseBuildingID;
            if (coopBaseBuildingID == 0)
            {
                chickensUI[i].CoopImage.sprite = SmallCoopSprite;
            }
            else if (coopBaseBuildingID == 1)
            {
                chickensUI[i].CoopImage.sprite = MediumCoopSprite;
            }
            else if (coopBaseBuildingID == 2)
            {
                chickensUI[i].CoopImage.sprite = LargeCoopSprite;
            }
            chickensUI[i].CoopIDField.text = RetrieveCoopNumber(gameController.Buildings[chickensUI[i].myChickenInfo.AssignedCoopID].PublicFacingName, coopBaseBuildingID);
        }
    }
    
    /// <summary>
    /// LINQ's OrderBy and OrderByDescending are stable, so chickens with equal keys keep their
    /// earlier relative order; rarity compares by the enum's order. Sibling indexes are then
    /// applied so the layout shows the new order.
    /// </summary>
    public void SortChickens()
    {
        currentSort = SortDropdown.value;

        switch (currentSort)
        {
            case 0:
                // Name
                if (sortDescending)
                {
                    chickensUI = chickensUI.OrderByDescending(o => o.myChickenInfo.Name).ToList();
                }
                else
                {
                    chickensUI = chickensUI.OrderBy(o => o.myChickenInfo.Name).ToList();
                }
                break;
            case 1:
                // Rarity
                if (sortDescending)
                {
                    chickensUI = chickensUI.OrderByDescending(o => o.myChickenInfo.Rarity).ToList();
                }
                else
                {
                    chickensUI = chickensUI.OrderBy(o => o.myChickenInfo.Rarity).ToList();
                }    
                break;
            case 2:
                // Coop ID
                if (sortDescending)
                {
                    chickensUI = chickensUI.OrderByDescending(o => o.myChickenInfo.AssignedCoopID).ToList();
                }
                else
                {
                    chickensUI = chickensUI.OrderBy(o => o.myChickenInfo.AssignedCoopID).ToList();
                }
                break;
            default:
                break;
        }

        for (int i = 0; i < chickensUI.Count; i++)
        {
            chickensUI[i].transform.SetSiblingIndex(i);
        }
    }

    public void SwitchDescending()
    {
        sortDescending = !sortDescending;
        SortChickens();
    }

    /// <summary>
    /// Strips the size prefix from a coop's public name to leave its number, so "Medium Coop 3"
    /// with value 1 gives "3". The branch follows the coopBaseBuildingID field, which each caller
    /// sets just before the call.
    /// </summary>
    private string RetrieveCoopNumber(string name, int baseBuildingID)
    {
        if (coopBaseBuildingID == 0)
        {
            coopIDString = name.Replace("Small Coop ", string.Empty);
        }
        else if (coopBaseBuildingID == 1)
        {
            coopIDString = name.Replace("Medium Coop ", string.Empty);
        }
        else if (coopBaseBuildingID == 2)
        {
            coopIDString = name.Replace("Large Coop ", string.Empty);
        }
        return coopIDString;
    }



    /// <summary>
    /// Hands the selected chicken's ID to the scene's TrainingCenter and closes the panel; needs a
    /// selection made in training mode.
    /// </summary>
    public void TrainingCenterSelectRacer()
    {
        Debug.Log("Selected chicken is " + selectedChicken);
        Debug.Log("Selecting chicken " + selectedChicken.myChickenInfo.Name);
        FindObjectOfType<TrainingCenter>().FinishedSelectingRacer(selectedChicken.myChickenInfo.ID);
        ChickenSelectedPanel.SetActive(false);
    }

    /// <summary>
    /// The tap handlers forward to the AI chosen in ChickenSelected, so they work only after a
    /// selection outside training mode.
    /// </summary>
    public void TapChickenHead()
    {
        selectedChickenAI.TapHead();
    }

    public void TapChickenBod()
    {
        selectedChickenAI.TapBod();
    }

    public void TapChickenFeet()
    {
        selectedChickenAI.TapFeet();
    }

    /// <summary>
    /// Starts one edit at a time and is ignored while ChickenSelected runs. It focuses the input
    /// field through the EventSystem if it is not already selected, remembers the old name and
    /// hides the name label until StopRenamingChook shows it again.
    /// </summary>
    public void StartRenamingChook()
    {
        if (renamingChicken) { return; }

        if (_fromList) { return; }

        if (EventSystem.current.currentSelectedGameObject != chickenRenameInputField.gameObject)
        {
            EventSystem.current.SetSelectedGameObject(chickenRenameInputField.gameObject);
        }
        
        _previousName = selectedChicken.myChickenInfo.Name;
        
        chickenSelectedName.enabled = false;
        renamingChicken = true;
    }

    /// <summary>
    /// Takes the field text as it stands as the new name, then updates each place that shows the
    /// name: the list entry, the bio, the panel title and the headings.
    /// </summary>
    public void StopRenamingChook()
    {
        if (!renamingChicken) { return; }

        selectedChicken.myChickenInfo.Name = chickenRenameInputField.text;
        selectedChicken.myChickenInfo.myBio.chickenName = chickenRenameInputField.text;

        // Legendary entries are skipped, as their rename controls are hidden; the first entry
        // whose chicken ID matches gets the new name.
        for (int i = 0; i < chickensUI.Count; i++)
        {
            if (chickensUI[i].myChickenInfo.Rarity == Chicken.ChickenRarity.Legendary) { continue; }
            if (chickensUI[i].myChickenInfo.ID == selectedChicken.myChickenInfo.ID)
            {
                chickensUI[i].NameField.text = selectedChicken.myChickenInfo.Name;
                break;
            }
        }

        // Every occurrence of the old name in the bio is replaced, so a bio that names the chicken
        // twice changes in both places.
        selectedChicken.myChickenInfo.myBio.bio =
            selectedChicken.myChickenInfo.myBio.bio.Replace(_previousName, selectedChicken.myChickenInfo.Name);
        ChickenSelectedBio.text = selectedChicken.myChickenInfo.myBio.bio;

        chickenSelectedName.text = selectedChicken.myChickenInfo.Name;

        chickenSelectedName.enabled = true;

        // Rebuilt here because it embeds the name; it reads the assigned coop building, so it
        // expects a farm-mode, non-legendary selection.
        ChickenSelectedLivesIn.text =
                string.Format("{0} lives in {1}", selectedChicken.myChickenInfo.Name, 
                gameController.Buildings[selectedChicken.myChickenInfo.AssignedCoopID].PublicFacingName);

        givingTitle.text = string.Format("{0} is providing: ", chickenSelectedName.text);
        usingTitle.text = string.Format("{0} is using: ", chickenSelectedName.text);

        // Cleared last; later calls return at the top until StartRenamingChook runs again.
        renamingChicken = false;
    }
}
