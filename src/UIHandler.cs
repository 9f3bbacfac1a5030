/*
 * Draws the counters and happiness bars and runs three sliding panels: farm info, the building
 * shop and the egg shop. The counter methods only write the values they are given, while the
 * panels read their figures from GameController and ChickenHandler when they open. Opening any
 * panel first closes the others through ClosePanels, and SlidePanel hands every movement to
 * TransitionManager. Shop entries are gathered in Awake and then named, priced, locked and ordered
 * in Start; later price or unlock changes show only when UpdateShopPanelButtonCosts,
 * UpdateShopItemUnlockState or SortShopPanel run again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// The farm's screen: the counters and happiness bars, the farm info panel, the building shop and
/// the egg shop of the selected incubator. One of the three panels is open at a time.
/// </summary>
public class UIHandler : MonoBehaviour
{
    public GameController gameController;
    public ChickenHandler ChickenHandler;
    public InfoRingHandler infoRing;
    public TransitionManager transitionManager;

    [Header("Counters")]
    public TextMeshProUGUI CashText;
    public TextMeshProUGUI SpaceText;
    public TextMeshProUGUI ChickensText;
    public TextMeshProUGUI FoodText;
    public TextMeshProUGUI WaterText;
    public Image HappinessBar;
    public Image UnhappinessBar;

    [Header("Farm Info")]
    public Transform FarmInfoPanel;
    /// <summary>
    /// Each open flag is changed only by its toggle or force method; setting it directly skips the
    /// slide.
    /// </summary>
    public bool FarmInfoPanelOpen;
    public TMP_InputField FarmNameInputField;
    public TextMeshProUGUI BoundsCostUI;
    public TextMeshProUGUI FarmLevelText;
    public TextMeshProUGUI ChickenAmountsText;
    public TextMeshProUGUI EggWorthText;
    public TextMeshProUGUI EggsSoldText;
    public TextMeshProUGUI DaysText;

    [Header("Shop")]
    public Transform ShopPanel;
    public bool ShopPanelOpen;
    public ShopPanelVars ShopPanelVariables;
    public TextMeshProUGUI ItemNameText;
    public TextMeshProUGUI ItemCostText;
    public Image ItemImage;
    public ShopPanelBuyButton ItemBuyButton;

    // The shop's list entries: the buttons that buy a building.
    List<ShopPanelButton> shopItems = new List<ShopPanelButton>();

    [Header("Egg Shop")]
    public Transform EggShopPanel;
    public bool EggShopOpen;
    /// <summary>
    /// Awake sets this to the normal base egg, and SwitchEggPanel changes it. The egg shop shows
    /// its name, cost and needs.
    /// </summary>
    public Egg selectedEgg;
    public Image EggPanelImage;
    public TextMeshProUGUI NormalEggCostText;
    public TextMeshProUGUI RareEggCostText;
    public TextMeshProUGUI GoldenEggCostText;
    public TextMeshProUGUI EggNameText;
    public TextMeshProUGUI EggCostText;
    public TextMeshProUGUI EggNeedsText;
    public TextMeshProUGUI IncubatorText;

    /// <summary>
    /// This is true while any of the three panels is open.
    /// </summary>
    public bool AnyPanelOpen
    {
        get { return ShopPanelOpen || EggShopOpen || FarmInfoPanelOpen; }
    }

    void Awake()
    {
        // Passing true includes inactive children, so entries on hidden shop pages are gathered
        // too. Only buttons that buy a building with an ID other than -1 are kept.
        foreach (ShopPanelButton button in ShopPanel.GetComponentsInChildren<ShopPanelButton>(true))
        {
            if (button.buyBuilding && button.buildingToBuyID != -1)
                shopItems.Add(button);
        }

        selectedEgg = ChickenHandler.BaseEggNormal;
    }

    void Start()
    {
        // buildingToBuyID is used directly as an index into BaseBuildings here and in the other
        // shop methods.
        for (int i = 0; i < shopItems.Count; i++)
        {
            Building building = gameController.BaseBuildings[shopItems[i].buildingToBuyID];
            shopItems[i].buildingName.text = building.Name;
            // The sprite comes from the prefab entry at the building's PrefabPointID, not from the
            // building itself.
            shopItems[i].buildingSprite.sprite = gameController.BuildingPrefabs[building.PrefabPointID].BuildingSprite;
        }

        // A new farm loads nothing, so the shop and the cash label are drawn once here.
        UpdateShopPanelButtonCosts();
        UpdateAllShopItemUnlockStates();
        SortAllShopPanels();
        UpdateCashUI(GameController.FormatNumber(gameController.CurrentCash));
        // This fills the egg shop's name, cost and needs for the normal egg before the shop is
        // first opened.
        UpdateEggShopValues(selectedEgg);
    }

    void Update()
    {
        // The incubator's time left counts down while the egg shop shows it.
        if (EggShopOpen)
            UpdateIncubatorPanel(infoRing.SelectedBuildingInScene);
    }

    #region Counters
    public void UpdateCashUI(string cash)
    {
        CashText.text = cash;
    }

    public void UpdateSpaceUI(int space)
    {
        SpaceText.text = space.ToString();
    }

    public void UpdateChickensUI(int chickens)
    {
        ChickensText.text = chickens.ToString();
    }

    public void UpdateFoodUI(int food)
    {
        FoodText.text = food.ToString();
    }

    public void UpdateWaterUI(int water)
    {
        WaterText.text = water.ToString();
    }

    public void UpdateHappinessUI(float fill)
    {
        // Image.fillAmount is clamped to 0 to 1, so 1 fills the bar and values outside that range
        // stop at its ends.
        HappinessBar.fillAmount = fill;
    }

    public void UpdateUnhappinessUI(float fill)
    {
        UnhappinessBar.fillAmount = fill;
    }

    /// <summary>
    /// A duration as a player reads it, such as "2 hours, 5 minutes".
    /// </summary>
    public string FromTimeSpan(TimeSpan span)
    {
        // Seconds appear only when there is no day, hour or minute part. For example, 1 day, 0
        // hours, 3 minutes and 20 seconds give "1 day, 3 minutes", and a zero span gives "0
        // seconds".
        List<string> parts = new List<string>();
        AddTimePart(parts, span.Days, "day");
        AddTimePart(parts, span.Hours, "hour");
        AddTimePart(parts, span.Minutes, "minute");

        if (parts.Count == 0)
            parts.Add(span.Seconds + (span.Seconds == 1 ? " second" : " seconds"));

        return string.Join(", ", parts);
    }

    void AddTimePart(List<string> parts, int amount, string unit)
    {
        // Zero amounts are left out, and every amount but 1 takes a plural "s".
        if (amount > 0)
            parts.Add(amount + " " + unit + (amount == 1 ? "" : "s"));
    }
    #endregion

    #region Panels
    void SlidePanel(Transform panel, bool open)
    {
        if (open)
            transitionManager.BeginTransition(panel, TransitionManager.TransType.Parallel, TransitionManager.InOut.In, true, true, transitionManager.LerpSpeed);
        else
            transitionManager.BeginTransition(panel, TransitionManager.TransType.Parallel, TransitionManager.InOut.Out, false, false, transitionManager.LerpSpeed);
    }

    /// <summary>
    /// This goes through the toggles so that each open panel both slides out and clears its flag.
    /// </summary>
    void ClosePanels()
    {
        if (ShopPanelOpen)
            ToggleShopPanel();
        if (EggShopOpen)
            ToggleEggShop();
        if (FarmInfoPanelOpen)
            ToggleFarmInfoPanel();
    }

    public void ToggleFarmInfoPanel()
    {
        // Other panels are closed only when this one opens; closing it leaves them alone.
        if (!FarmInfoPanelOpen)
            ClosePanels();

        ForceFarmInfoToState(!FarmInfoPanelOpen);
    }

    public void ForceFarmInfoToState(bool open)
    {
        // Asking for the current state does nothing, so no second transition starts.
        if (FarmInfoPanelOpen == open)
            return;

        FarmInfoPanelOpen = open;
        // The stats are read only on opening. While the panel is open they stay as drawn unless
        // UpdateFarmInfoStats is called again.
        if (open)
            UpdateFarmInfoStats();

        SlidePanel(FarmInfoPanel, open);
    }

    public void UpdateFarmInfoStats()
    {
        FarmLevelText.text = "Farm Level " + gameController.farmBoundsHandler.CurrentFarmLevel;
        BoundsCostUI.text = GameController.FormatNumber(gameController.farmBoundsHandler.CurrentLevelCost);
        ChickenAmountsText.text = string.Format("Normal {0}  Rare {1}  Golden {2}  Legendary {3}", ChickenHandler.ChickenAmountNormal,
            ChickenHandler.ChickenAmountRare, ChickenHandler.ChickenAmountGolden, ChickenHandler.ChickenAmountLegendary);
        // "0.##" drops trailing zeros. For example, 2 shows "2", 1.5 shows "1.5" and 1.234 shows
        // "1.23".
        EggWorthText.text = "$" + gameController.EggWorth.ToString("0.##") + " per egg";
        EggsSoldText.text = GameController.FormatNumberNoCash(gameController.TotalEggsSold) + " eggs sold";
        DaysText.text = "Day " + gameController.TotalDays;
    }
    #endregion

    #region Shop
    /// <summary>
    /// Opening the shop starts at its first panel.
    /// </summary>
    public void ToggleShopPanel()
    {
        if (!ShopPanelOpen)
            ClosePanels();

        // Each time the shop opens, it shows the panel type of the first entry in ShopPanels.
        ShopPanelOpen = !ShopPanelOpen;
        if (ShopPanelOpen)
            SwitchShopPanelFromEnum(ShopPanelVariables.ShopPanels[0].panelType);

        SlidePanel(ShopPanel, ShopPanelOpen);
    }

    public void SwitchShopPanelFromEnum(ShopPanelVars.ShopPanelType type, int buildingID = -1)
    {
        for (int i = 0; i < ShopPanelVariables.ShopPanels.Length; i++)
        {
            ShopPanelAssociation association = ShopPanelVariables.ShopPanels[i];
            // Every panel whose type matches is shown. If several match, CurrentShopPanel ends on
            // the last one; if none match, all are hidden and CurrentShopPanel keeps its old
            // value.
            association.panel.SetActive(association.panelType == type);

            if (association.panelType == type)
                ShopPanelVariables.CurrentShopPanel = association;
        }
    }

    public void UpdateItemPanel(int buildingID)
    {
        Building building = gameController.BaseBuildings[buildingID];
        ItemNameText.text = building.Name;
        ItemImage.sprite = gameController.BuildingPrefabs[building.PrefabPointID].BuildingSprite;
        // The buy button keeps the building, so its purchase applies to whatever was shown last.
        ItemBuyButton.buildingToBuy = building;
        UpdateItemCost(building.CurrCost);
    }

    public void UpdateItemCost(int cost)
    {
        ItemCostText.text = GameController.FormatNumber(cost);
    }

    public void UpdateShopPanelButtonCosts()
    {
        for (int i = 0; i < shopItems.Count; i++)
        {
            // Prices are reread from each building's CurrCost, so this must run after a cost
            // changes.
            shopItems[i].buildingCost.text = GameController.FormatNumber(gameController.BaseBuildings[shopItems[i].buildingToBuyID].CurrCost);
        }
    }

    /// <summary>
    /// A locked entry and its info button take no presses; the entry says what it waits for.
    /// </summary>
    public void UpdateShopItemUnlockState(Building building)
    {
        for (int i = 0; i < shopItems.Count; i++)
        {
            // Every entry for this building is updated, in case several buttons buy the same one.
            if (shopItems[i].buildingToBuyID != building.ID)
                continue;

            if (building.Unlocked)
            {
                shopItems[i].UnlockButton();
            }
            else
            {
                shopItems[i].LockButton();
                // For example, RequiredFarmLevel 3 shows "Farm Level 3", and 0 or below shows
                // "Locked".
                shopItems[i].LockedText.text = building.RequiredFarmLevel > 0 ? "Farm Level " + building.RequiredFarmLevel : "Locked";
            }

            // An info button is optional per entry.
            if (shopItems[i].infoButton != null)
                shopItems[i].infoButton.Locked = !building.Unlocked;
        }
    }

    public void UpdateAllShopItemUnlockStates()
    {
        for (int i = 0; i < gameController.BaseBuildings.Length; i++)
        {
            UpdateShopItemUnlockState(gameController.BaseBuildings[i]);
        }
    }

    /// <summary>
    /// Unlocked entries come first, each group in the order of the farm level it needs.
    /// </summary>
    public void SortShopPanel(Building.BCategory category)
    {
        Building[] buildings = gameController.GetAllBaseBuildingsOfCategory(category);

        // Each pass moves matching entries one by one to the end of their parent, so unlocked ones
        // come first and locked ones after. For example, A unlocked, B locked and C unlocked end
        // as A, C, B. Entries not moved stay ahead of them.
        for (int pass = 0; pass < 2; pass++)
        {
            for (int b = 0; b < buildings.Length; b++)
            {
                if (buildings[b].Unlocked != (pass == 0))
                    continue;

                for (int i = 0; i < shopItems.Count; i++)
                {
                    if (shopItems[i].buildingToBuyID == buildings[b].ID)
                        shopItems[i].transform.SetSiblingIndex(shopItems[i].transform.parent.childCount - 1);
                }
            }
        }
    }

    public void SortAllShopPanels()
    {
        // This re-sorts every category, whether or not its unlock states changed.
        foreach (Building.BCategory category in Enum.GetValues(typeof(Building.BCategory)))
        {
            SortShopPanel(category);
        }
    }
    #endregion

    #region Egg Shop
    /// <summary>
    /// The egg shop sells into the selected incubator, so it opens only while one is selected.
    /// </summary>
    public void ToggleEggShop()
    {
        if (!EggShopOpen)
        {
            // With no selected incubator, the shop neither opens nor closes the other panels.
            if (infoRing.SelectedBuildingInScene == null || !infoRing.SelectedBuildingInScene.isIncubator)
                return;

            ClosePanels();
        }

        EggShopOpen = !EggShopOpen;
        if (EggShopOpen)
        {
            // Egg prices and the incubator line are refreshed on every opening, and the incubator
            // line keeps updating in Update while the shop stays open.
            UpdateEggCost();
            UpdateEggShopValues(selectedEgg);
            UpdateIncubatorPanel(infoRing.SelectedBuildingInScene);
        }

        SlidePanel(EggShopPanel, EggShopOpen);
    }

    public void UpdateEggCost()
    {
        NormalEggCostText.text = GameController.FormatNumber(ChickenHandler.BaseEggNormal.currentCost);
        RareEggCostText.text = GameController.FormatNumber(ChickenHandler.BaseEggRare.currentCost);
        GoldenEggCostText.text = GameController.FormatNumber(ChickenHandler.BaseEggGolden.currentCost);
    }

    public void UpdateEggShopValues(Egg egg)
    {
        EggNameText.text = egg.EggRarity + " Egg";
        EggCostText.text = GameController.FormatNumber(egg.currentCost);
        EggNeedsText.text = string.Format("Food {0}  Water {1}  Happiness {2}", egg.FoodNeeded, egg.WaterNeeded, egg.HappinessNeeded);
    }

    public void UpdateIncubatorPanel(BuildingInScene incubator)
    {
        UpdateIncubatorPanel(incubator.thisBuilding);
    }

    public void UpdateIncubatorPanel(Building incubator)
    {
        // An IncEggID of -1 marks an empty incubator.
        if (incubator.IncEggID == -1)
        {
            IncubatorText.text = incubator.PublicFacingName + ": empty";
            return;
        }

        Egg egg = ChickenHandler.IncubatingEggs[incubator.IncEggID];
        // The remaining time is read in seconds. For example, 3725 seconds shows "1 hour, 2
        // minutes" because FromTimeSpan drops seconds once a minute part exists.
        IncubatorText.text = incubator.PublicFacingName + ": " + egg.EggRarity + (egg.Hatched ? " egg ready to hatch!" : " egg, " + FromTimeSpan(TimeSpan.FromSeconds(egg.RemainingHatchTime())) + " left");
    }

    /// <summary>
    /// Shows that rarity's base egg, tinted with its button's colour.
    /// </summary>
    public void SwitchEggPanel(Chicken.ChickenRarity rarity, Color color)
    {
        // Every rarity other than Rare and Golden, Legendary included, selects the normal egg.
        switch (rarity)
        {
            case Chicken.ChickenRarity.Rare:
                selectedEgg = ChickenHandler.BaseEggRare;
                break;
            case Chicken.ChickenRarity.Golden:
                selectedEgg = ChickenHandler.BaseEggGolden;
                break;
            default:
                selectedEgg = ChickenHandler.BaseEggNormal;
                break;
        }

        // Only the panel image takes the colour; the text does not.
        EggPanelImage.color = color;
        UpdateEggShopValues(selectedEgg);
    }
    #endregion
}
