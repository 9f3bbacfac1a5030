/*
 * Runs the farm's chickens and incubating eggs. Buying an egg passes a chain of resource and
 * capacity checks, then places an Egg in the first inactive slot of IncubatingEggs and links it to
 * the selected incubator. Update ticks hatch timers; HatchEgg turns an egg into a Chicken in the
 * first unassigned slot of Chickens, spawns its AI object and refreshes costs and resources. While
 * overall happiness is at or below LeaveMinHappiness, Update rolls at intervals for a chicken to
 * pick, waits a delay, then removes it. The per-rarity counters and incubating totals are shared
 * state that the add, hatch, remove and load paths must keep in step.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Loops over chickens and eggs use the lengths cached in Start, so Start must run before LayEggs,
/// AddChicken, AddIncubatingEgg or Update.
/// </summary>
public class ChickenHandler : MonoBehaviour
{
    public GameController GameController;
    public InfoRingHandler InfoRing;
    public UIHandler uiHandler;
    public SaveLoadHandler saveLoadHandler;

    #region Chicken Variables

    /// <summary>
    /// Spawned for each chicken restored in LoadFromData and passed to AIManager.SpawnAI when an
    /// egg hatches.
    /// </summary>
    public ChickenAI ChickenPrefab;
    /// <summary>
    /// The chicken object AddChicken spawned last; HatchEgg reads it straight after calling
    /// AddChicken, so that call order must be kept.
    /// </summary>
    private GameObject tempChickObj;
    public float BaseEggLaySpeed;
    [ReadOnly]
    public float CurrentEggLaySpeed;

    /// <summary>
    /// A chicken's AssignedMaterialID indexes the array for its rarity, so these arrays must keep
    /// their order and length between save and load.
    /// </summary>
    public Material[] ChickenNormalMaterials;
    public Material[] ChickenRareMaterials;
    public Material[] ChickenGoldenMaterials;

    public ChickenLegendary[] LegendaryChooks;

    /// <summary>
    /// OnHatch gets a Chickens slot index; the leave events get the chicken's name.
    /// </summary>
    public delegate void OnChickenEvent(int chickenID);
    public event OnChickenEvent OnHatch;
    public delegate void OnChickenLeaveEvent(string chickenName);
    public event OnChickenLeaveEvent OnChickenAboutToLeave;
    public event OnChickenLeaveEvent OnChickenLeft;

    /// <summary>
    /// A fixed pool of slots. isAssigned marks a used slot, and a slot's index is also the
    /// chicken's ID, which the leave code relies on when it indexes this array by ID.
    /// </summary>
    public Chicken[] Chickens;
    public int ChickenAmountNormal;
    public int ChickenAmountRare;
    public int ChickenAmountGolden;
    public int ChickenAmountLegendary;
    /// <summary>
    /// Counts no legendaries, and the empty setter throws away any value assigned to it.
    /// </summary>
    public int ChickenAmountTotal { get{return ChickenAmountNormal + ChickenAmountRare + ChickenAmountGolden; } set{} }
    /// <summary>
    /// BuyEgg compares this to Chickens.Length as the chook cap, so eggs still incubating count
    /// against it.
    /// </summary>
    public int ChickenAmountTotalWithEggs { get{return ChickenAmountNormal + ChickenAmountRare + ChickenAmountGolden + currentIncubatingEggs; } set{} }

    [FoldoutGroup("Base Eggs")]
    public Egg BaseEggNormal;
    [FoldoutGroup("Base Eggs")]
    public Egg BaseEggRare;
    [FoldoutGroup("Base Eggs")]
    public Egg BaseEggGolden;

    [FoldoutGroup("Base Eggs")]
    public float[] RareEggQualityVariance;
    [FoldoutGroup("Base Eggs")]
    public int[] RareEggFoodVariance;
    [FoldoutGroup("Base Eggs")]
    public int[] RareEggWaterVariance;
    [FoldoutGroup("Base Eggs")]
    public int[] RareEggHappinessVariance;

    /// <summary>
    /// An egg slot is in use while IsActive is true; LoadFromData replaces this whole array with
    /// the saved one.
    /// </summary>
    public Egg[] IncubatingEggs;
    /// <summary>
    /// Kept equal to the number of active eggs: AddIncubatingEgg adds one, HatchEgg subtracts one,
    /// LoadFromData recounts.
    /// </summary>
    public int currentIncubatingEggs;
    public int currentIncubatingFoodNeed;
    public int currentIncubatingWaterNeeded;

    public int currentIncubatingNormalEggs;
    public int currentIncubatingRareEggs;
    public int currentIncubatingGoldenEggs;

    /// <summary>
    /// The slot index of the chicken hatched most recently. It is passed to OnHatch listeners when
    /// FinishedHatchingChicken runs.
    /// </summary>
    private int TempHatchedChickenID;
    #endregion

    #region Chicken Leaving

    [Tooltip("The Minimum Happiness required for Chickens to start leaving.")]
    public int LeaveMinHappiness;
    [Tooltip("The base time for how fast chickens should leave the farm after being selected to leave.")]
    public float LeaveTimeBase;
    float LeaveTimeMultiplier = 1;
    /// <summary>
    /// An absolute Time.time deadline that WaitForChickenLeave compares against.
    /// </summary>
    float LeaveTimeCurrent;
    [ReadOnly]
    float LeaveTimeAdditive;
    /// <summary>
    /// The Chickens slot chosen to leave; RemoveChicken compares against it to cancel a pending
    /// leave.
    /// </summary>
    int LeaveChickenID;
    bool WaitingForChickenToLeave = false;

    [Range(0, 100)]
    public float LeaveChanceBase;
    [ReadOnly]
    public float LeaveChanceCurrent;
    float LeaveChanceMultiplier = 1;

    float tempHappinessFloat;
    float tempMinHappinessFloat;

    [Tooltip("The game will check if a chicken will leave every x seconds. Where x is this variable.")]
    public float LeaveChanceCheckTimeBase;
    /// <summary>
    /// The next Time.time a leave roll is allowed; it starts at zero, so the first roll happens in
    /// the first frame in which happiness is low.
    /// </summary>
    float LeaveChanceCheckTimeCurrent;

    #endregion

    #region chicken naming
    public string TextFilePath;
    /// <summary>
    /// RandomName removes each name it picks from this list and refills it from NameList once it
    /// runs low.
    /// </summary>
    public List<string> AvaliableNames; //The curernt names that haven't been used.
    public string[] NameList; //The Base text file that holds all the different avaliable names
    #endregion

    private float chickenListLength;
    private float eggListLength;

    private TimeSpan timeSpan;

    private int _legendaryChookCount;

    [HideInInspector]
    public int ActiveHash;
    [HideInInspector]
    public int TappedHash;

    /// <summary>
    /// Set by the first ChickenHandler to run Start; a later instance does not replace it.
    /// </summary>
    public static ChickenHandler instance;

    public ChickenMenu chickenMenu;

    void Start()
    {
        _legendaryChookCount = LegendaryChooks.Length;
        ActiveHash = Animator.StringToHash("Active");
        TappedHash = Animator.StringToHash("Tapped");
        chickenListLength = Chickens.Length;
        eggListLength = IncubatingEggs.Length;
        // Shows egg costs in the shop.
        uiHandler.UpdateEggCost();
       

        if (!instance)
        {
            instance = this;
        }
        Debug.Log(Chickens.Length);
    }

    void Update()
    {
        // When happiness is above the threshold, a chicken already picked to leave is let off (the
        // else branch below).
        if (GameController.CurrentOverallHappiness <= LeaveMinHappiness)
        {
            if (WaitingForChickenToLeave == true)
            {
                WaitForChickenLeave();
            }
            // The two checks are separate ifs, so in the frame a leave completes, a new roll may
            // also run if its interval has passed.
            if (WaitingForChickenToLeave == false)
            {
                CheckChickenLeaveUpdate();
            }
        }
        else
        {
            WaitingForChickenToLeave = false;
        }
     
        // Only eggs that are active and not yet flagged Hatched tick; LoadFromData flags eggs that
        // finished while the game was closed, so they stop ticking here.
        for (int i = 0; i < eggListLength; i++)
        {
            if (IncubatingEggs[i].IsActive == true && IncubatingEggs[i].Hatched == false)
            {
                IncubatingEggs[i].UpdateHatchTimer();
            }
        }
    }

    /// <summary>
    /// For each assigned chicken, advances its lay timer. When it has laid, adds one egg to its
    /// coop's egg storage, starts a new lay time at the current speed and clears the flag so the
    /// egg is counted once.
    /// </summary>
    public void LayEggs()
    {
        for (int i = 0; i < chickenListLength; i++)
        {
            if (Chickens[i].isAssigned == false)
            {
                continue;
            }
            Chickens[i].UpdateLayTime();

            if (Chickens[i].LayedEgg == true)
            {
                GameController.Buildings[Chickens[i].AssignedCoopID].UpdateUsedAmount
                    (1, Building.GiveType.EggStorage);
                Chickens[i].CalculateLayTime(CurrentEggLaySpeed);
                Chickens[i].LayedEgg = false;
            }
        }
    }

    /// <summary>
    /// Dispatches by rarity; any rarity without a case here does nothing.
    /// </summary>
    public void BuyEggFromRarity(Chicken.ChickenRarity rarity)
    {
        switch (rarity)
        {
            case Chicken.ChickenRarity.Normal:
                BuyNormalEgg();
                break;
            case Chicken.ChickenRarity.Rare:
                BuyRareEgg();
                break;
            case Chicken.ChickenRarity.Golden:
                BuyGoldenEgg();
                break;
        }
    }

    public void BuyNormalEgg()
    {
        BuyEgg(BaseEggNormal);
    }
    public void BuyRareEgg()
    {
        BuyEgg(BaseEggRare);
    }
    public void BuyGoldenEgg()
    {
        BuyEgg(BaseEggGolden);
    }

    /// <summary>
    /// Each check alerts and returns in turn, and cash is taken only after every check passes, so a
    /// refused purchase costs nothing.
    /// </summary>
    private void BuyEgg(Egg baseEgg)
    {
        if (GameController.CurrentCash < baseEgg.currentCost)
        {
            Debug.Log("Not Enough Cash to buy " + baseEgg.EggRarity + " egg!");
            AlertManager.instance.ActivateWarningAlert("Not Enough Cash!", "You don't have enough cash to buy a " + baseEgg.EggRarity + " Egg!");
            return;
        }
        // At least one free space is needed for the chicken the egg will become.
        if (GameController.AvaliableSpace - 1 < 0)
        {
            Debug.Log("Not Enough Space to buy " + baseEgg.EggRarity + " egg!");
            AlertManager.instance.ActivateWarningAlert("Not Enough Space!", "You don't have enough space to buy a " + baseEgg.EggRarity + " Egg!");
            return;
        }
        // Water or food exactly equal to the egg's need is enough, since only a negative remainder
        // is refused.
        if (GameController.CurrentWaterAvaliable - baseEgg.WaterNeeded < 0)
        {
            Debug.Log("Not Enough Water to buy " + baseEgg.EggRarity + " egg!");
            AlertManager.instance.ActivateWarningAlert("Not Enough Water!", "You don't have enough water to buy a " + baseEgg.EggRarity + " Egg!");
            return;
        }
        if (GameController.CurrentFoodAvaliable - baseEgg.FoodNeeded < 0)
        {
            Debug.Log("Not Enough Food to buy " + baseEgg.EggRarity + " egg!");
            AlertManager.instance.ActivateWarningAlert("Not Enough Food!", "You don't have enough food to buy a " + baseEgg.EggRarity + " Egg!");
            return;
        }
        // An egg with HappinessNeeded of zero or less skips the happiness check.
        if (baseEgg.HappinessNeeded > 0 && GameController.CurrentOverallHappiness < baseEgg.HappinessNeeded)
        {
            Debug.Log("Not Enough Happiness to buy " + baseEgg.EggRarity + " egg!");
            AlertManager.instance.ActivateWarningAlert("Not Enough Happiness!", "You don't have enough Happiness to buy a " + baseEgg.EggRarity + " Egg!");
            return;
        }

        // IncEggID of -1 marks an empty incubator; AddIncubatingEgg sets it and HatchEgg resets
        // it.
        if (InfoRing.SelectedBuildingInScene.thisBuilding.IncEggID != -1)
        {
            Debug.Log("Incubator is already incubating an egg!");
            AlertManager.instance.ActivateWarningAlert("Already Incubating!", "This incubator is already incubating an Egg!");
            return;
        }

        // For example, with 100 slots, 98 chickens and 2 eggs incubating, the total is 100 and the
        // purchase is refused.
        if (ChickenAmountTotalWithEggs >= Chickens.Length)
        {
            AlertManager.instance.ActivateWarningAlert("Chook Cap!", "You have reached the maximum amount of chooks!");
            return;
        }

        GameController.RemoveCash(baseEgg.currentCost);

       
        // The egg goes into whichever incubator is selected in the info ring.
        AddIncubatingEgg(InfoRing.SelectedBuildingInScene, baseEgg.EggRarity);
        uiHandler.UpdateIncubatorPanel(InfoRing.SelectedBuildingInScene);
        InfoRing.SelectedBuildingInScene.ShowEgg(baseEgg.EggRarity);
    }

    /// <summary>
    /// Creates an Egg from the base template for the rarity, stores it in the first inactive slot,
    /// links it to the incubator and adds its food and water needs to the incubating totals.
    /// </summary>
    public void AddIncubatingEgg(BuildingInScene sceneIncubator, Chicken.ChickenRarity whatRarity)
    {
        int LastAvaliableEggSlot = -1;

        // LastAvaliableEggSlot ends as the first inactive slot, not the last.
        for (int i = 0; i < eggListLength; i++)
        { 
            if (IncubatingEggs[i].IsActive == true)
            {
                continue;
            }

            LastAvaliableEggSlot = i;
            break;
        }

        // Counted before the costs below, so ChickenAmountTotalWithEggs already includes the new
        // egg.
        currentIncubatingEggs++;
        Egg tempEgg = new Egg();
        switch (whatRarity)
        {
            case Chicken.ChickenRarity.Normal:
                tempEgg.SetToDefault(BaseEggNormal);
                // Hatch time depends on how many chickens of this rarity are owned and on the
                // incubator's multiplier.
                tempEgg.CalculateHatchTime(ChickenAmountNormal, sceneIncubator.thisBuilding.Multiplier.Multi);
                currentIncubatingNormalEggs++;
                break;
            case Chicken.ChickenRarity.Rare:
                tempEgg.SetToDefault(BaseEggRare);

                // A rare egg's food, water, happiness and quality each come from an independent
                // random pick of the variance tables.
                int randomWater = RareEggWaterVariance[Random.Range(0, 10)];
                int randomFood = RareEggFoodVariance[Random.Range(0, 10)];
                int randomHappiness = RareEggHappinessVariance[Random.Range(0, 10)];

                float randomQuality = RareEggQualityVariance[Random.Range(0, 10)];

                tempEgg.SetVariance(randomFood, randomWater, randomHappiness, randomQuality);
                currentIncubatingRareEggs++;

                tempEgg.CalculateHatchTime(ChickenAmountRare, sceneIncubator.thisBuilding.Multiplier.Multi);

                break;
            case Chicken.ChickenRarity.Golden:
                tempEgg.SetToDefault(BaseEggGolden);
                currentIncubatingGoldenEggs++;
                tempEgg.CalculateHatchTime(ChickenAmountGolden, sceneIncubator.thisBuilding.Multiplier.Multi);
                break;
        }

        // The count passed includes eggs of the rarity still incubating. For example, 3 normal
        // chickens plus 1 normal egg (the new one) gives 4.
        BaseEggNormal.CalculateCurrentCost(ChickenAmountNormal + currentIncubatingNormalEggs, ChickenAmountTotalWithEggs);
        BaseEggRare.CalculateCurrentCost(ChickenAmountRare + currentIncubatingRareEggs, ChickenAmountTotalWithEggs);
        BaseEggGolden.CalculateCurrentCost(ChickenAmountGolden + currentIncubatingGoldenEggs, ChickenAmountTotalWithEggs);
        uiHandler.UpdateEggCost();
        uiHandler.UpdateEggShopValues(uiHandler.selectedEgg);

        tempEgg.EggID = LastAvaliableEggSlot;
        tempEgg.IncubatorID = sceneIncubator.thisBuilding.ID;

        // Linking the incubator to the slot lets BuyEgg refuse a second egg there and lets
        // HatchEgg free the incubator later.
        sceneIncubator.thisBuilding.IncEggID = tempEgg.EggID;

        // These totals are removed again in HatchEgg and rebuilt from active eggs in LoadFromData.
        currentIncubatingFoodNeed += tempEgg.FoodNeeded;
        currentIncubatingWaterNeeded += tempEgg.WaterNeeded;

        GameController.CalcAllResources();
        IncubatingEggs[LastAvaliableEggSlot] = tempEgg;
    }

    /// <summary>
    /// Undoes the egg's share of the incubating counters, then hands the egg to AddChicken, which
    /// places the chicken in an empty coop and spawns it at the egg's incubator. Finally frees the
    /// incubator and the egg slot.
    /// </summary>
    public void HatchEgg(int EggID)
    {
        switch (IncubatingEggs[EggID].EggRarity)
        {
            case Chicken.ChickenRarity.Normal:
                currentIncubatingNormalEggs--;
                break;
            case Chicken.ChickenRarity.Rare:
                currentIncubatingRareEggs--;
                break;
            case Chicken.ChickenRarity.Golden:
                currentIncubatingGoldenEggs--;
                break;
        }

        currentIncubatingEggs--;
        currentIncubatingFoodNeed -= IncubatingEggs[EggID].FoodNeeded;
        currentIncubatingWaterNeeded -= IncubatingEggs[EggID].WaterNeeded;

        // The incubating counters are already lowered here, so this egg is no longer counted twice
        // when AddChicken raises the chicken count.
        AddChicken(GameController.GrabEmptyCoop(), IncubatingEggs[EggID],
            GameController.GetBuildingInScene(GameController.Buildings[IncubatingEggs[EggID].IncubatorID]));
        
        // tempChickObj was just set by AddChicken, so this reads the chicken hatched from this
        // egg.
        ChickenAI newChickenAI = tempChickObj.GetComponent<ChickenAI>();
        newChickenAI.ThisChicken.myBio = ChickenAssigner.AssignFavouriteObject(newChickenAI, newChickenAI.ThisChicken.Name);

        // Resetting IncEggID to -1 and IsActive to false lets both the incubator and the slot take
        // a new egg. Hatched is set to false so the reused slot starts clean.
        GameController.Buildings[IncubatingEggs[EggID].IncubatorID].IncEggID = -1;
        IncubatingEggs[EggID].IsActive = false;
        IncubatingEggs[EggID].Hatched = false;

        // The incubator panel refreshes only if the shop is open on this same incubator.
        if (uiHandler.EggShopOpen == true)
        {
            if (InfoRing.SelectedBuildingInScene.thisBuilding.ID ==
                IncubatingEggs[EggID].IncubatorID)
            {
                uiHandler.UpdateIncubatorPanel(GameController.Buildings[IncubatingEggs[EggID].IncubatorID]);
            }
        }
    }

    /// <summary>
    /// Raises the rarity count, then fills only the first unassigned Chickens slot, because of the
    /// return at the end of the loop body. The slot index becomes the chicken's ID, and the new
    /// Chicken object replaces the old one in that slot.
    /// </summary>
    public void AddChicken(Building whatCoop, Egg fromEgg, BuildingInScene whatIncubator)
    {
        switch (fromEgg.EggRarity)
        {
            case Chicken.ChickenRarity.Normal:
                ChickenAmountNormal++;
                break;
            case Chicken.ChickenRarity.Rare:
                ChickenAmountRare++;
                break;
            case Chicken.ChickenRarity.Golden:
                ChickenAmountGolden++;
                break;
        }
      
        for (int i = 0; i < chickenListLength; i++)
        {                 
            if (Chickens[i].isAssigned == true)
            {
                continue;
            }

            Chicken tempChicken = new Chicken(RandomName(), i, whatCoop.ID, fromEgg.EggRarity, fromEgg.FoodNeeded, fromEgg.WaterNeeded, fromEgg.HappinessAffector, fromEgg.EggQuality);
            // The material index is drawn within the array for this rarity, and
            // GrabChickenMaterial uses it below.
            tempChicken.AssignedMaterialID = RandomMaterialID(tempChicken.Rarity);
            Chickens[i] = tempChicken;
            
            tempChickObj = AIManager.SpawnAI(tempChicken, ChickenPrefab, whatIncubator);

            // Kept for FinishedHatchingChicken, which reports this slot to OnHatch listeners.
            TempHatchedChickenID = i;
            InfoRing.ShowHatchedEggInfo(tempChicken, tempChickObj.GetComponent<ChickenAI>());
          
            tempChickObj.name = tempChickObj.name + " ID " + i;
            tempChickObj.GetComponentInChildren<Renderer>().material = GrabChickenMaterial(tempChicken.Rarity, tempChicken.AssignedMaterialID);
            tempChickObj.transform.parent = AIManager.AIManagerTransform();
          
            // Takes one space in the coop; RemoveChicken gives it back through the same coop's
            // Space entry.
            whatCoop.UpdateUsedAmount(1, Building.GiveType.Space);

            Chickens[i].CalculateLayTime(CurrentEggLaySpeed);
            // Lay time is set before the slot is marked assigned, so LayEggs never sees an
            // assigned chicken without a lay time.
            Chickens[i].isAssigned = true;

            GameController.CalcAllResources();
            GameController.CalcCurrentIncome();
            uiHandler.UpdateFarmInfoStats();

            chickenMenu.AddChicken(tempChicken);


            SteamAchievementHelper.Instance.SetStat("CHOOKS_OVERALL", ChickenAmountTotal);
            SteamAchievementHelper.Instance.SetStat("CHOOKS_RARE", ChickenAmountRare);
            SteamAchievementHelper.Instance.SetStat("CHOOKS_GOLDEN", ChickenAmountGolden);

            // Progress is shown each time the total reaches exactly 50, such as after losing and
            // regaining a chicken.
            if (ChickenAmountTotal == 50)
            {
                SteamAchievementHelper.Instance.ShowAchievementProgress("ACHIEVEMENT_100_CHOOKS", 50, 100);
            }
            if (ChickenAmountGolden == 10)
            {
                // The PlayerPrefs flag makes the golden progress popup show once, even if the
                // golden count reaches 10 again.
                if (!PlayerPrefs.HasKey("ACHIEVEMENT_20_GOLDEN_CHOOKS_PROGRESS"))
                {
                    PlayerPrefs.SetInt("ACHIEVEMENT_20_GOLDEN_CHOOKS_PROGRESS", 0);
                }

                if (PlayerPrefs.GetInt("ACHIEVEMENT_20_GOLDEN_CHOOKS_PROGRESS") == 0)
                {
                    SteamAchievementHelper.Instance.ShowAchievementProgress("ACHIEVEMENT_20_GOLDEN_CHOOKS", 10, 20);
                    PlayerPrefs.SetInt("ACHIEVEMENT_20_GOLDEN_CHOOKS_PROGRESS", 1);
                }
            }


            return;
        }  
      
    }

    /// <summary>
    /// Finds the chicken's AI by reference to the slot's Chicken object. An active AI walks off the
    /// farm; an inactive one is removed and destroyed now. The slot is then cleared but keeps its
    /// Chicken object.
    /// </summary>
    public void RemoveChicken(int ChickenID)
    {
        ChickenAI tempChickAI = null;

        // Captured before the fields are cleared so the chicken menu receives the same object.
        var _chicken = Chickens[ChickenID];

        for (int i = 0; i < AIManager.allAIInScene.Count; i++)
        {
            if (AIManager.allAIInScene[i].ThisChicken == _chicken)
            {
                tempChickAI = AIManager.allAIInScene[i];
                break;
            }
        }

        if (tempChickAI != null)
        {
            // An AI object that is not active cannot play the leave behaviour, so it is removed
            // from the manager and destroyed immediately.
            if(tempChickAI.gameObject.activeSelf)
            {
                tempChickAI.BeginLeaveFarm();
            }
            else
            {
                AIManager.RemoveChickenFromFarm(tempChickAI);
                Destroy(tempChickAI.gameObject);
            }
        }

        // Must run before AssignedCoopID is reset to 0, or the space would be returned to the
        // wrong building.
        GameController.Buildings[Chickens[ChickenID].AssignedCoopID].
            GrabGiveClass(Building.GiveType.Space).UsedAmount--;

        // A chicken picked to leave that is removed first no longer leaves later.
        if (ChickenID == LeaveChickenID)
        {
            WaitingForChickenToLeave = false;
        }

        Chickens[ChickenID].isAssigned = false;
        Chickens[ChickenID].AssignedCoopID = 0;
        Chickens[ChickenID].SavePosition = null;
        Chickens[ChickenID].Name = string.Empty;

        // Rarity is not cleared with the other fields, so the right counter is lowered.
        switch (Chickens[ChickenID].Rarity)
        {
            case Chicken.ChickenRarity.Normal:
                ChickenAmountNormal--;
                break;
            case Chicken.ChickenRarity.Rare:
                ChickenAmountRare--;
                break;
            case Chicken.ChickenRarity.Golden:
                ChickenAmountGolden--;
                break;
            default:
                break;
        }
        // Egg costs follow the counts down, as they follow them up in AddIncubatingEgg.
        BaseEggNormal.CalculateCurrentCost(ChickenAmountNormal + currentIncubatingNormalEggs, ChickenAmountTotalWithEggs);
        BaseEggRare.CalculateCurrentCost(ChickenAmountRare + currentIncubatingRareEggs, ChickenAmountTotalWithEggs);
        BaseEggGolden.CalculateCurrentCost(ChickenAmountGolden + currentIncubatingGoldenEggs, ChickenAmountTotalWithEggs);
        uiHandler.UpdateEggCost();
        uiHandler.UpdateEggShopValues(uiHandler.selectedEgg);
        GameController.CalcAllResources();

        SteamAchievementHelper.Instance.SetStat("CHOOKS_OVERALL", ChickenAmountTotal);
        SteamAchievementHelper.Instance.SetStat("CHOOKS_RARE", ChickenAmountRare);
        SteamAchievementHelper.Instance.SetStat("CHOOKS_GOLDEN", ChickenAmountGolden);
        
        chickenMenu.ChickenRemoved(_chicken);
    }

    /// <summary>
    /// Passes the slot recorded by the last AddChicken; before any hatch it passes 0.
    /// </summary>
    public void FinishedHatchingChicken()
    {
        if (OnHatch != null)
        {
            OnHatch(TempHatchedChickenID);
        }
    }

    #region Egg Laying Speed
    /// <summary>
    /// Takes the larger of a floor and BaseEggLaySpeed minus happiness over 25. The floor is 0.1 or
    /// 1 minus the legendary cap effect, whichever is greater. For example, base 10, happiness 100
    /// and cap effect 0.5 give max(0.5, 10 - 4) = 6; at happiness 250 the floor of 0.5 wins.
    /// </summary>
    public void CalculateEggLaySpeed()
    {
        // Copying happiness into a float keeps the division by 25 from being integer division.
        float HappinessLayValue = GameController.CurrentOverallHappiness;

        CurrentEggLaySpeed = Mathf.Max(Mathf.Max
            (0.1f, 1 - GameController.LegendaryEggLaySpeedCapEffect), (BaseEggLaySpeed - HappinessLayValue / 25));
    }
    #endregion

    #region Chicken Leaving Code
    public void CheckChickenLeaveUpdate()
    {
        if (Time.time > LeaveChanceCheckTimeCurrent)
        {
            CheckChickenLeave();

            // The next roll is scheduled only after a roll, so at most one roll runs per
            // LeaveChanceCheckTimeBase seconds.
            LeaveChanceCheckTimeCurrent = Time.time + LeaveChanceCheckTimeBase;
        }
    }
    public void CheckChickenLeave()
    {
        tempHappinessFloat = GameController.CurrentOverallHappiness;
        tempMinHappinessFloat = LeaveMinHappiness;

        // For example, minimum 20 and happiness 0 give 1 + 20 / 10 = 3, so a base chance of 5
        // becomes 15.
        LeaveChanceMultiplier = 1 + Mathf.Abs(tempHappinessFloat - tempMinHappinessFloat) / 10;
        LeaveChanceCurrent = LeaveChanceBase * LeaveChanceMultiplier;

        // With int arguments, Random.Range returns 0 to 99. With a chance of 15, the sixteen
        // values 0 to 15 pass, which is 16 percent.
        float ChanceToLeave = Random.Range(0, 100);

        if (ChanceToLeave <= LeaveChanceCurrent)
        {
            SelectChickenLeave();
        }
    }
    public void SelectChickenLeave()
    {
        tempHappinessFloat = GameController.CurrentOverallHappiness;
        tempMinHappinessFloat = LeaveMinHappiness;

        // Works out to 1 - |happiness + minimum| / 50. For example, happiness 10 and minimum 20
        // give 1 - 30 / 50 = 0.4, so a base of 30 seconds becomes 12. A sum above 50 makes the
        // delay negative, and the chicken leaves on the next check.
        LeaveTimeMultiplier = 2 - (1 * (1 + Mathf.Abs(tempHappinessFloat + tempMinHappinessFloat) / 50));
        LeaveTimeAdditive = LeaveTimeBase * LeaveTimeMultiplier;

        List<int> assignedChickenIDs = new List<int>();

        for (int i = 0; i < Chickens.Length; i++)
        {
            if (Chickens[i].isAssigned == false)
            {
                continue;
            }

            // Stores Chickens[i].ID rather than i; the index below only works while ID matches the
            // slot index, which AddChicken and LoadFromData keep.
            assignedChickenIDs.Add(Chickens[i].ID);
        }

        if (assignedChickenIDs.Count > 0)
        {
            LeaveChickenID = assignedChickenIDs[Random.Range(0, assignedChickenIDs.Count)];

            LeaveTimeCurrent = Time.time + LeaveTimeAdditive;

            if (OnChickenAboutToLeave != null)
            {
                // Listeners are told before the waiting flag is set, and this event carries the
                // chicken's name.
                OnChickenAboutToLeave(Chickens[LeaveChickenID].Name);
            }

            WaitingForChickenToLeave = true;
        }
    }
    /// <summary>
    /// Runs every frame from Update while a leave is pending; it leaves the chicken once Time.time
    /// passes the deadline set in SelectChickenLeave.
    /// </summary>
    public void WaitForChickenLeave()
    {
        if (WaitingForChickenToLeave == false)
        {
            return;
        }
        if (Time.time > LeaveTimeCurrent)
        {
            MakeChickenLeave();
        }
    }
    public void MakeChickenLeave()
    {

        // Raised before RemoveChicken because removal clears the slot's Name, and listeners would
        // otherwise get an empty name.
        if (OnChickenLeft != null)
        {
            OnChickenLeft(Chickens[LeaveChickenID].Name);

        }
        RemoveChicken(LeaveChickenID);


        WaitingForChickenToLeave = false;
        Debug.Log("Made Chicken " + LeaveChickenID + "leave the farm!");

    }
    #endregion

    /// <summary>
    /// Any rarity without a case falls back to the normal count.
    /// </summary>
    public int RetrieveChickenAmount(Chicken.ChickenRarity rarity)
    {
        switch (rarity)
        {
            case Chicken.ChickenRarity.Normal:
                return ChickenAmountNormal;
            case Chicken.ChickenRarity.Rare:
                return ChickenAmountRare;
            case Chicken.ChickenRarity.Golden:
                return ChickenAmountGolden;
        }
        return ChickenAmountNormal;
    }

    #region Naming Stuff
    public string RandomName()
    {
        // Refills once one name or none is left. A single leftover name is dropped and the full
        // list comes back, so names repeat only across refills.
        if(AvaliableNames.Count <= 1)
        {
            AvaliableNames.Clear();

            for (int i = 0; i < NameList.Length; i++)
            {
                AvaliableNames.Add(NameList[i]);
            }
        }

        // The int Random.Range excludes the upper bound, so every index is valid.
        int nameIndex = UnityEngine.Random.Range(0, AvaliableNames.Count);
        string ChosenName = AvaliableNames[nameIndex];

        AvaliableNames.RemoveAt(nameIndex);

        return ChosenName;
    }
    #endregion

    #region ChickenMaterials
    /// <summary>
    /// Picks a random index within the material array for the rarity; other rarities get 0.
    /// </summary>
    public int RandomMaterialID(Chicken.ChickenRarity whatRarity)
    {
        int materialID = 0;
        switch (whatRarity)
        {
            case Chicken.ChickenRarity.Normal:
                materialID = UnityEngine.Random.Range(0, ChickenNormalMaterials.Length);
                break;
            case Chicken.ChickenRarity.Rare:
                materialID = UnityEngine.Random.Range(0, ChickenRareMaterials.Length);
                break;
            case Chicken.ChickenRarity.Golden:
                materialID = UnityEngine.Random.Range(0, ChickenGoldenMaterials.Length);
                break;
        }

        return materialID;
    }

    /// <summary>
    /// Returns null for any rarity without a material array here.
    /// </summary>
    public Material GrabChickenMaterial(Chicken.ChickenRarity whatRarity, int materialID)
    {
        switch (whatRarity)
        {
            case Chicken.ChickenRarity.Normal:
                return ChickenNormalMaterials[materialID];
            case Chicken.ChickenRarity.Rare:
                return ChickenRareMaterials[materialID];
            case Chicken.ChickenRarity.Golden:
                return ChickenGoldenMaterials[materialID];
        }

        return null;
    }
    #endregion

    /// <summary>
    /// Hatches every active egg at once whatever its timer says, going through HatchEgg so the
    /// counters stay consistent.
    /// </summary>
    public void DebugHatchAllEggs()
    {
        for (int i = 0; i < IncubatingEggs.Length; i++)
        {
            if (IncubatingEggs[i].IsActive == false)
            {
                continue;
            }

            HatchEgg(i);
        }

        uiHandler.UpdateFarmInfoStats();
        return;
    }

    /// <summary>
    /// Rebuilds state from a save. It restores chicken slots by index, respawns unlocked
    /// legendaries, swaps in the saved eggs and names, recounts the incubating totals, advances
    /// hatch timers by the time spent offline, and then spawns each assigned chicken. Saved
    /// chickenData must be at least as long as Chickens.
    /// </summary>
    public void LoadFromData(UserData data)
    {
        Egg tempEgg = null;
      
        for (int i = 0; i < Chickens.Length; i++)
        {
            if (data.iUser.chickenData[i].IsAssigned == true)
            {
                // The base egg for the rarity fills in food or water needs that are zero after
                // FromSave.
                switch (data.iUser.chickenData[i].Rarity)
                {
                    case Chicken.ChickenRarity.Normal:
                        tempEgg = BaseEggNormal;
                        break;
                    case Chicken.ChickenRarity.Rare:
                        tempEgg = BaseEggRare;
                        break;
                    case Chicken.ChickenRarity.Golden:
                        tempEgg = BaseEggGolden;
                        break;
                }

                Chickens[i].FromSave(data.iUser.chickenData[i]);

                if (Chickens[i].FoodNeeded == 0)
                {
                    Chickens[i].FoodNeeded = tempEgg.FoodNeeded;
                }
                if (Chickens[i].WaterNeeded == 0)
                {
                    Chickens[i].WaterNeeded = tempEgg.WaterNeeded;
                }
            }
        }

        // The rarity counts come from the saved totals rather than a recount of the slots.
        ChickenAmountNormal = data.iUser.chickenNormalAmountData;
        ChickenAmountRare = data.iUser.chickenRareAmountData;
        ChickenAmountGolden = data.iUser.chickenGoldenAmountData;

        ChickenAmountLegendary = 0;

        for (int i = 0; i < LegendaryChooks.Length; i++)
        {
            // A legendary with no PlayerPrefs key gets 0, so it starts locked. A stored value
            // other than 0 or 1 leaves Unlocked as it was.
            if (!PlayerPrefs.HasKey(LegendaryChooks[i].UnlockString))
            {
                PlayerPrefs.SetInt(LegendaryChooks[i].UnlockString, 0);
            }


            if (PlayerPrefs.GetInt(LegendaryChooks[i].UnlockString) == 0)
            {
                LegendaryChooks[i].Unlocked = false;
            }
            else if (PlayerPrefs.GetInt(LegendaryChooks[i].UnlockString) == 1)
            {
                LegendaryChooks[i].Unlocked = true;
            }

            // OnStart runs for every legendary, locked or not; only unlocked ones are spawned
            // below.
            LegendaryChooks[i].OnStart();

            if (!LegendaryChooks[i].Unlocked)
            {
                continue;
            }

          

            // Unlocked legendaries appear at the centre of the current farm bounds rather than at
            // a saved position.
            LegendaryChooks[i].InScene = Instantiate(LegendaryChooks[i].Prefab, FarmBoundsHandler.instance.CurrentFarmBounds.center, Quaternion.identity);
            var tempChickAI = LegendaryChooks[i].InScene.GetComponent<ChickenAI>();
            tempChickAI.startState = SpawnState.instance;
            tempChickAI.EndSpawnState();
            tempChickAI.ThisChicken = LegendaryChooks[i];

            LegendaryChooks[i].InScene.transform.parent = FindObjectOfType<AIManager>().transform;

            AIManager.AddChickenToFarm(LegendaryChooks[i].InScene.GetComponent<ChickenAI>());
            // The same initial wait of 2 is given to restored normal chickens below.
            tempChickAI._timeToWait = 2;

            ChickenAmountLegendary++;
            chickenMenu.AddChicken(LegendaryChooks[i]);
        }

        IncubatingEggs = data.iUser.incubatingEggs;

        AvaliableNames.Clear();
        for (int i = 0; i < data.iUser.avaliableNamesArray.Length; i++)
        {
            AvaliableNames.Add(data.iUser.avaliableNamesArray[i]);
        }

        // The incubating totals are reset and rebuilt from the loaded eggs, so counts from before
        // the load do not carry over.
        currentIncubatingEggs = 0;
        currentIncubatingNormalEggs = 0;
        currentIncubatingRareEggs = 0;
        currentIncubatingGoldenEggs = 0;
        currentIncubatingFoodNeed = 0;
        currentIncubatingWaterNeeded = 0;

        // Seconds between the save and this load, used to advance hatch timers for the time the
        // game was closed.
        double secDifference = saveLoadHandler.dateDifference.TotalSeconds;

        Building tempBuilding = null;

        for (int i = 0; i < IncubatingEggs.Length; i++)
        {
            if (IncubatingEggs[i].IsActive == true)
            { 
                tempBuilding = GameController.Buildings[IncubatingEggs[i].IncubatorID];
                // Relinks each incubator to its egg so BuyEgg and HatchEgg see it as occupied.
                tempBuilding.IncEggID = IncubatingEggs[i].EggID;

                currentIncubatingEggs++;
                currentIncubatingFoodNeed += IncubatingEggs[i].FoodNeeded;
                currentIncubatingWaterNeeded += IncubatingEggs[i].WaterNeeded;

                switch (IncubatingEggs[i].EggRarity)
                {
                    case Chicken.ChickenRarity.Normal:
                        currentIncubatingNormalEggs++;
                        break;
                    case Chicken.ChickenRarity.Rare:
                        currentIncubatingRareEggs++;
                        break;
                    case Chicken.ChickenRarity.Golden:
                        currentIncubatingGoldenEggs++;
                        break;
                }

                // For example, 300 seconds left with 120 seconds offline leaves 180 to run; with
                // 400 seconds offline the egg is flagged Hatched, and Update stops ticking it.
                if (IncubatingEggs[i].SavedHatchTime - secDifference <= 0)
                {
                    IncubatingEggs[i].Hatched = true;
                }
                else
                {
                    IncubatingEggs[i].SavedHatchTime -= (float)secDifference;
                    IncubatingEggs[i].LoadHatchTime();
                }


            }
        }

        // Recomputed after the recount so costs include eggs still incubating.
        BaseEggNormal.CalculateCurrentCost(ChickenAmountNormal + currentIncubatingNormalEggs, ChickenAmountTotalWithEggs);
        BaseEggRare.CalculateCurrentCost(ChickenAmountRare + currentIncubatingRareEggs, ChickenAmountTotalWithEggs);
        BaseEggGolden.CalculateCurrentCost(ChickenAmountGolden + currentIncubatingGoldenEggs, ChickenAmountTotalWithEggs);

        uiHandler.UpdateEggCost();

        for (int i = 0; i < chickenListLength; i++)
        {
            if (Chickens[i].isAssigned == false)
            {
                continue;
            }

            // A saved ID of -1 is replaced by the slot index, keeping the ID equal to the index
            // that the leave code relies on.
            if (Chickens[i].ID == -1)
            {
                Chickens[i].ID = i;
            }

            // A chicken saved without a position is spawned at a fixed default point.
            if (Chickens[i].SavePosition == null)
            {
                Chickens[i].SavePosition = new Vector3Class();
                Chickens[i].SavePosition.SetVector(new Vector3(0, 0.25f, 5));
            }


            // Lay time is restored before spawning, using CurrentEggLaySpeed as it stands at this
            // moment.
            Chickens[i].LoadLayTime(CurrentEggLaySpeed);

            tempChickObj = Instantiate(ChickenPrefab.gameObject, Chickens[i].SavePosition.Value(), Quaternion.identity);
            tempChickObj.name = tempChickObj.name + " " + i;

            var tempChickAI = tempChickObj.GetComponent<ChickenAI>();
            tempChickAI.startState = SpawnState.instance;
            tempChickAI.EndSpawnState();
            tempChickAI.ThisChicken = Chickens[i];

            tempChickObj.transform.parent = FindObjectOfType<AIManager>().transform;
            tempChickObj.GetComponentInChildren<Renderer>().material = GrabChickenMaterial(Chickens[i].Rarity, (Chickens[i].AssignedMaterialID));

            AIManager.AddChickenToFarm(tempChickObj.GetComponent<ChickenAI>());
            tempChickAI._timeToWait = 2;

            chickenMenu.AddChicken(Chickens[i]);
        }
    }

    [Button]
    public void ResetLegendaries()
    {
        for (int i = 0; i < LegendaryChooks.Length; i++)
        {
            PlayerPrefs.SetInt(LegendaryChooks[i].UnlockString, 0);
        }
    }

    [Button]
    public void EDITORGrabNamesFromFile()
    {
        string fileContents = System.IO.File.ReadAllText(TextFilePath);

        char[] delimiters = new char[] { ';', ' ' };

        NameList = fileContents.Split(delimiters);

        AvaliableNames = new List<string>();

        for (int i = 0; i < NameList.Length; i++)
        {
            AvaliableNames.Add(NameList[i]);
        }
    }
}
