/*
 * Scene-side behaviour of one placed building, driven by its Building data. Each frame it raises a
 * refill alert when a draining building is empty, or an egg-collection button when egg storage is
 * full. One ShowingAlert flag covers both, so only one is shown at a time. AssignModelToLevel
 * shows one model per level. Incubators also show an egg coloured by rarity, open a ready canvas
 * once ChickenHandler marks the egg hatched, and hatch it after a number of taps.
 * TappedCollectEggs sells the stored eggs and plays the income popup.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using TMPro;

public class BuildingInScene : MonoBehaviour
{
    public GameObject[] LevelModels;
    public Renderer currentRenderer;
    public GameObject AlertCanvas;
    public Animator CoopIncomeAnimator;
    public Animator RefillAlertAnimator;
    public TextMeshPro CoopIncomeText;
    public BoxCollider thisCollider;
    public Building thisBuilding;


    [ShowIf("isIncubator", true)]
    public Vector3 eggShowingPos;
    [ShowIf("isIncubator", true)]
    public Vector3 eggHidingPos;
    [ShowIf("isIncubator", true)]
    public GameObject eggNormalObj;
    [ShowIf("isIncubator", true)]
    public Animator eggNormalAnimator;
    [ShowIf("isIncubator", true)]
    public Animator eggFracAnimator;
    [ShowIf("isIncubator", true)]
    public GameObject eggReadyCanvas;
    [ShowIf("isIncubator", true)]
    public Transform chickenSpawnPoint;
    [ShowIf("isIncubator", true)]
    public Renderer[] EggRenderers;
    [ShowIf("isIncubator", true)]
    public Material NormalEggMaterial;
    [ShowIf("isIncubator", true)]
    public Material RareEggMaterial;
    [ShowIf("isIncubator", true)]
    public Material GoldenEggMaterial;
    private Material SelectedEggMaterial;

    public bool isIncubator;
    [ShowIf("isIncubator", true)]
    public bool shouldShowEgg;
    /// <summary>
    /// Taps still needed to hatch; after a hatch it is reset to 3 regardless of the inspector
    /// value.
    /// </summary>
    [ShowIf("isIncubator", true)]
    public int hatchTaps = 3;
    [ShowIf("isIncubator", true)]
    public bool hidEggs;
    /// <summary>
    /// Shared by the resource alert and the building alert, so each Show call does nothing after
    /// the first until the matching Hide runs.
    /// </summary>
    private bool ShowingAlert;
    /// <summary>
    /// ID returned by EggCollectionUIHandler, used later to disable the same button.
    /// </summary>
    private int AlertID = -1;

    public bool perchable;
    /// <summary>
    /// Filled in on the first egg collection; 0 means not yet computed.
    /// </summary>
    private int PopupHash;
    private int IncomeInt;
    private int OpenHash;

    public IInteractionHelper[] myHelpers;


    private void Awake()
    {
        currentRenderer = LevelModels[0].GetComponent<Renderer>();

        myHelpers = GetComponents<IInteractionHelper>();


        // The Open hash is only needed when a refill animator exists, and every use of it checks
        // for that animator first.
        if(RefillAlertAnimator != null)
        {
            OpenHash = Animator.StringToHash("Open");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Alerts are only raised here. Hiding happens through the Hide methods, for example after
        // eggs are collected.
        if (thisBuilding.ShouldUpdate)
        {
            if (thisBuilding.DoesDrain())
            {
                if (thisBuilding.CompletelyDrained())
                {
                    //Show Alert
                    ShowResourceAlert();
                }
            }
            else
            {
                if (thisBuilding.CompletelyFilled(Building.GiveType.EggStorage))
                {
                    //Show Alert 
                    ShowBuildingAlert();
                }
            }

        }

        if (!isIncubator)
            return;

        // An IncEggID of -1 means the incubator holds no egg.
        if(thisBuilding.IncEggID == -1)
        {
            shouldShowEgg = false;
        }


        // The ready canvas is only switched on here; TappedEgg switches it off when the egg
        // hatches.
        if(thisBuilding.IncEggID != -1 && ChickenHandler.instance.IncubatingEggs[thisBuilding.IncEggID].Hatched)
        {
            if (!eggReadyCanvas.activeSelf)
            {
                eggReadyCanvas.SetActive(true);
            }
        }
    }

    public void AssignModelToLevel(int level)
    {
        // A building with one model always shows model 0, whatever the level.
        if(LevelModels.Length <= 1)
        {
            currentRenderer = LevelModels[0].GetComponent<Renderer>();
            LevelModels[0].SetActive(true);
            return;
        }

        // Levels at or past the last index clamp to the last model. With 4 models, level 5 shows
        // model 3.
        if(level >= LevelModels.Length-1)
        {
            for(int i = 0; i < LevelModels.Length; i++)
            {
                if(i == LevelModels.Length-1)
                {
                    currentRenderer = LevelModels[LevelModels.Length -1].GetComponent<Renderer>();
                    LevelModels[i].SetActive(true);
                }
                else
                {
                    LevelModels[i].SetActive(false);
                }
            }
            return;
        }

        // Otherwise only the model at index level is shown. A negative level matches none, so
        // every model is hidden and currentRenderer keeps its old value.
        for(int i = 0; i < LevelModels.Length; i++)
        {
            if(i == level)
            {
                currentRenderer = LevelModels[i].GetComponent<Renderer>();
                LevelModels[i].SetActive(true);
            }
            else
            {
                LevelModels[i].SetActive(false);
            }
        }
    }

    #region Incubator Methods

    /// <summary>
    /// Activates the egg animator, paints every egg renderer with the material for the rarity
    /// (Normal for unknown values), moves the whole egg into view and hides the fractured version.
    /// </summary>
    public void ShowEgg(Chicken.ChickenRarity eggRarity)
    {
        shouldShowEgg = true;
        hidEggs = false;
        eggNormalAnimator.SetBool(ChickenHandler.instance.ActiveHash, true);

        switch (eggRarity)
        {
            case Chicken.ChickenRarity.Normal:
                SelectedEggMaterial = NormalEggMaterial;
                break;
            case Chicken.ChickenRarity.Rare:
                SelectedEggMaterial = RareEggMaterial;
                break;
            case Chicken.ChickenRarity.Golden:
                SelectedEggMaterial = GoldenEggMaterial;
                break;
            default:
                SelectedEggMaterial = NormalEggMaterial;
                break;
        }

        for (int i = 0; i < EggRenderers.Length; i++)
        {
            EggRenderers[i].material = SelectedEggMaterial;
        }

        eggNormalObj.transform.localPosition = eggShowingPos;
        eggFracAnimator.gameObject.SetActive(false);
    }

    public void HideEggs()
    {
        // Does nothing on non-incubators. It puts the egg back in the hidden spot and re-enables
        // its mesh so the next ShowEgg displays it.
        if (!isIncubator)
            return;

        eggNormalAnimator.SetBool(ChickenHandler.instance.ActiveHash, false);
        eggNormalObj.transform.localPosition = eggHidingPos;
        eggNormalObj.GetComponent<MeshRenderer>().enabled = true;
        eggFracAnimator.gameObject.SetActive(false);

        hidEggs = true;
    }

    public void FractureEgg()
    {
        eggNormalObj.transform.localPosition = eggHidingPos;
        eggFracAnimator.gameObject.SetActive(true);
    }

    /// <summary>
    /// Each tap uses up one hatch tap and plays the tap animation; the tap that brings the count to
    /// 0 also hatches. With 3 taps, the third tap hatches the egg. SkipHatchAnims sets the count to
    /// 0, so the first tap hatches at once without the tap animation.
    /// </summary>
    public void TappedEgg()
    {
        if(GameController.instance.SkipHatchAnims)
        {
            hatchTaps = 0;
        }

        if(hatchTaps > 0)
        {
            hatchTaps--;
            eggNormalAnimator.SetTrigger(ChickenHandler.instance.TappedHash);
        }

        if(hatchTaps <= 0)
        {

            // Hatching also hides the ready canvas, swaps in the fractured egg and resets the tap
            // count for the next egg.
            ChickenHandler.instance.HatchEgg(thisBuilding.IncEggID);

            eggReadyCanvas.SetActive(false);
            FractureEgg();
            hatchTaps = 3;
        }
    }
    #endregion

    #region Alert Methods
    /// <summary>
    /// Opens the alert canvas and, if there is one, the refill animator.
    /// </summary>
    public void ShowResourceAlert()
    {
        if (!ShowingAlert)
        {
            AlertCanvas.SetActive(true);
            if (RefillAlertAnimator != null)
            {
                RefillAlertAnimator.SetBool(OpenHash, true);
            }
            ShowingAlert = true;
        }
    }
    /// <summary>
    /// Both the animator and the canvas are checked for null before use.
    /// </summary>
    public void HideResourceAlert()
    {
        if(ShowingAlert)
        {
            if(RefillAlertAnimator != null)
            {
                RefillAlertAnimator.SetBool(OpenHash, false);
            }
            if(AlertCanvas != null)
            {
                AlertCanvas.SetActive(false);
            }

            ShowingAlert = false;
        }
    }
    /// <summary>
    /// Registers this building with the egg collection UI, which returns the ID that
    /// HideBuildingAlert later uses.
    /// </summary>
    public void ShowBuildingAlert()
    {
        if(!ShowingAlert)
        {
            AlertID = EggCollectionUIHandler.instance.EnableEggButton(this);
            ShowingAlert = true;
        }
    }

    public void HideBuildingAlert()
    {
        if (ShowingAlert)
        {
            EggCollectionUIHandler.instance.DisableEggButton(AlertID);
            ShowingAlert = false;
        }
    }

    /// <summary>
    /// Sells the amount currently used in egg storage; the returned income is formatted into the
    /// popup text.
    /// </summary>
    public void TappedCollectEggs()
    {
        IncomeInt = GameController.instance.SellEggs(thisBuilding.UsedAmountOf(Building.GiveType.EggStorage), thisBuilding.ID);

        CoopIncomeText.text = GameController.FormatNumber(IncomeInt);

        if (PopupHash == 0)
            PopupHash = Animator.StringToHash("Pop");


        // UISound.Click is 0, so this plays UISounds[0].
        AudioManager.instance.PlayUISound((int)AudioManager.UISound.Click);
        CoopIncomeAnimator.SetTrigger(PopupHash);
        // Clearing the alert lets Update raise it again the next time storage is full.
        HideBuildingAlert();
    }

    #endregion

    #region Editor Tools

    /// <summary>
    /// Inspector button that fills the references from this object and its children.
    /// </summary>
    [Button]
    void SetVariables()
    {
        thisCollider = GetComponent<BoxCollider>();
        if(GetComponentInChildren<Canvas>(true))
            AlertCanvas = GetComponentInChildren<Canvas>(true).gameObject;

        myHelpers = GetComponents<IInteractionHelper>();
    

        // LevelModels must already have its length set. Entry i takes a child whose name contains
        // i + 1, and when several children match, the last one in hierarchy order is kept.
        for (int i = 0; i < LevelModels.Length; i++)
        {
            for (int c = 0; c < transform.childCount; c++)
            {
                if (transform.GetChild(c).name.Contains((i +1).ToString()))
                {
                    LevelModels[i] = transform.GetChild(c).gameObject;
                }
            }
        }

        // An empty building name defaults to the GameObject's name.
        if (thisBuilding.Name.Length <= 0)
        {
            thisBuilding.Name = gameObject.name;
        }

    }

    #endregion
}
