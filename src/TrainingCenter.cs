/*
 * Runs the training-centre scene: it holds the player's cash, racer slots, chickens and feed, and
 * turns a tap into a world tap unless UI is under it. LoadFromData fills racers before chickens,
 * reads unlock flags from PlayerPrefs and hands the arrays to the experience panel. Training and
 * feeding charge cash through RemoveCash, whose from/to values Update animates in the cash text,
 * then pass XP to the experience panel. Picking a racer spans StartSelectingRacer and then
 * FinishedSelectingRacer or CancelSelectingRacer, which share _selectingRacerSlot. Leaving saves,
 * sets a PlayerPrefs flag and loads the farm scene after a delay.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TrainingCenter : MonoBehaviour
{

    public long CurrentCash;
    public TextMeshProUGUI CashText;
    public UIHandlerTrainingCenter uiHandlerTC;
    public ChickenMenu chickenMenu;
    public SaveLoadHandlerTrainingCenter saveLoadHandlerTC;
    public RaceMenuHandler raceMenuHandler;
    public ExperiencePanelHandler experiencePanel;
    public int FarmSceneID;

    /// <summary>
    /// Scaled by the square of the racer count in CurrentTrainingCost.
    /// </summary>
    public long BaseTrainingCost = 100;

    [Header("Chickens")]
    public Chicken[] Chickens;
    /// <summary>
    /// Indexed by racer slot, so it lines up index for index with RacerUnlocks and RacerUIs.
    /// </summary>
    public ChickenRacer[] Racers;

    [Header("Raycast Things")]

    public Camera MainCamera;
    public GraphicRaycaster CanvasRaycaster;
    public LayerMask BuildingButtonMask;

    //List to store result of UI raycast.
    List<RaycastResult> _UIRaycastResult = new List<RaycastResult>();

    [Header("Racer System")]

    public RacerUnlock[] RacerUnlocks;

    public RacerUI[] RacerUIs;

    public Color RacerUIUnassignedColor;
    public Color RacerUIAssignedColor;

    [Header("Feed")]

    public FeedClass[] Feed;

    


    //Didn't want to have to add every new chicken model to the new prefabs, so here's how
    //I'm switching the materials between what's stored in the ChickenHandler
    [Header("Materials")]

    public Material[] NormalMaterials;
    public Material[] RareMaterials;
    public Material[] GoldenMaterials;



    /* Private Variables */
    private Ray _inputRay;
    private RaycastHit _inputRayHit;

    private PointerEventData _UIEventData;

    private bool _isMobile;

    /// <summary>
    /// Slot picked by StartSelectingRacer; -1 after a cancel.
    /// </summary>
    private int _selectingRacerSlot;

    /// <summary>
    /// Balance shown in CashText while it counts from FromLerpedCash to ToLerpedCash.
    /// </summary>
    private long LerpedCash;

    private long FromLerpedCash;
    private long ToLerpedCash;

    private float LerpCashTimer;

    private string CashString;

    private void Start()
    {
        _isMobile = true;

        Application.targetFrameRate = -1;

        _UIEventData = new PointerEventData(EventSystem.current);
    }

    void Update()
    {

        //If the target and actual cash is different
        if (LerpedCash != ToLerpedCash)
        {
            // Mathf.Lerp clamps its t to 0..1, so the count reaches the target after about one
            // second and the check above then stops updating.
            LerpCashTimer += Time.deltaTime;

            LerpedCash = (long)Math.Round(Mathf.Lerp(FromLerpedCash, ToLerpedCash, LerpCashTimer));
            CashString = GameController.FormatNumber(LerpedCash);
            CashText.text = CashString;
        }

        // _isMobile is set to true in Start.
        if (_isMobile)
        {
            //If there is only one touch
            if (Input.touchCount == 1)
            {

                //Store the first one in a variable
                Touch touch = Input.GetTouch(0);

                //If the touch just began
                if (touch.phase == TouchPhase.Began)
                {
                    _inputRay = MainCamera.ScreenPointToRay(touch.position);
                    if (RaycastCareForUI(_inputRay, 1000f, BuildingButtonMask.value, out _inputRayHit, touch.position))
                    {
                        // Any component on the hit object with a WasTapped method receives the
                        // tap.
                        _inputRayHit.collider.gameObject.SendMessage("WasTapped");
                    }
                }
            }
        }
        else
        {
            if (Input.GetMouseButtonDown(0))
            {
                _inputRay = MainCamera.ScreenPointToRay(Input.mousePosition);
                if (RaycastCareForUI(_inputRay, 1000f, BuildingButtonMask.value, out _inputRayHit, Input.mousePosition))
                {
                    _inputRayHit.collider.gameObject.SendMessage("WasTapped");
                }
            }
        }
    }

    /// <summary>
    /// Returns true only when no UI graphic lies under UIPos and the physics ray hits a collider in
    /// mask, so taps on UI never reach world objects; on false rayHit is empty or the missed hit.
    /// </summary>
    public bool RaycastCareForUI(Ray theRay, float maxDistance, LayerMask mask, out RaycastHit rayHit, Vector3 UIPos)
    {
        //Set up the new Pointer Event
        _UIEventData.position = UIPos;
        //Raycast using the Graphics Raycaster and mouse click position
        _UIRaycastResult.Clear();
        // Reuses the shared result list and pointer event instead of allocating per tap.
        CanvasRaycaster.Raycast(_UIEventData, _UIRaycastResult);
        if (_UIRaycastResult.Count > 0)
        {
            //UI got clicked, so nothing in the mask counts
            rayHit = new RaycastHit();
            
            return false;
        }

        RaycastHit maskHit;
        if (Physics.Raycast(theRay, out maskHit, maxDistance, mask.value))
        {
            rayHit = maskHit;
            return true;
        }
        else
        {
            rayHit = maskHit;

            //Nothing was clicked in the mask either
            return false;
        }
    }

    /// <summary>
    /// Returns the topmost UI object at the position, or null when nothing is hit.
    /// </summary>
    public GameObject RaycastUI(Vector3 _UIPos)
    {
        //Set required parameters, in this case, mouse position
        _UIEventData.position = _UIPos;


        //Create the list of results and raycast. 


        _UIRaycastResult.Clear();

        CanvasRaycaster.Raycast(_UIEventData, _UIRaycastResult);

        return _UIRaycastResult.Count > 0 ? _UIRaycastResult[0].gameObject : null;
    }

    /// <summary>
    /// Starts the pick: StartSelectingRacer must run before FinishedSelectingRacer, since that
    /// method indexes the slot arrays with the stored slot.
    /// </summary>
    public void StartSelectingRacer(int _slot)
    {
        Debug.Log("Starting Selecting Racer in slot " + _slot);

        _selectingRacerSlot = _slot;

        uiHandlerTC.ToggleChickenPanel();
        chickenMenu.ShowPanel();
    }

    public void CancelSelectingRacer()
    {
        uiHandlerTC.ToggleChickenPanel();

        chickenMenu.ShowNormalList();

        _selectingRacerSlot = -1;
    }

    public void FinishedSelectingRacer(int chickenId)
    {
        // Binds the chicken to the slot, refreshes that slot's UI, then takes the chicken out of
        // the menu list so it can't be picked twice.
        Racers[_selectingRacerSlot].AssignToChicken(chickenId, _selectingRacerSlot);

        RacerUIs[_selectingRacerSlot].ToRacerStats(RacerUnlocks[_selectingRacerSlot]);

        uiHandlerTC.ToggleChickenPanel();

        chickenMenu.ChickenRemoved(Chickens[chickenId]);

        chickenMenu.ChickenSelectedPanel.SetActive(false);

        chickenMenu.ShowNormalList();


        Debug.Log("Selected chicken ");

        // Saved at once so the assignment survives leaving the scene.
        saveLoadHandlerTC.SaveTC();
    }

    public void LoadFromData(UserData data)
    {
        

        // The text is set directly here, so loading does not animate the count.
        CurrentCash = data.iUser.currentCashData;
        CashText.text = GameController.FormatNumber(CurrentCash);

        //Load racers first regardless
        for (int i = 0; i < Racers.Length; i++)
        {
            // Racers must be loaded before chickens, because IsAlreadyRacer reads Racers to keep
            // assigned chickens out of the menu. The ID is forced to the array index so slot and
            // ID agree.
            Racers[i] = new ChickenRacer(data.iUser.racersData[i]);

            if (Racers[i].ID != i)
            {
                Racers[i].ID = i;
            }
        }

        //2. Load Chickens

        for (int i = 0; i < Chickens.Length; i++)
        {
            // Only chickens flagged as assigned in the save are restored; the rest keep their
            // scene state.
            if (data.iUser.chickenData[i].IsAssigned == true)
            {
                Chickens[i].FromSave(data.iUser.chickenData[i]);

                
                if(IsAlreadyRacer(i) == false)
                {
                    chickenMenu.AddChicken(Chickens[i]);
                }
                
            }

        }

        

        CheckUnlockedRacers();

        //Feed

        CheckUnlockedFeed();

        experiencePanel.SetRacers(Racers);
        experiencePanel.SetChickens(Chickens);

        experiencePanel.SetImages(chickenMenu.normalImages, chickenMenu.rareImages, chickenMenu.goldenImages);

        experiencePanel.SetFeed(Feed);
    }

    public void CheckUnlockedRacers()
    {
        for (int i = 0; i < RacerUnlocks.Length; i++)
        {
            // Keys are "Racer0", "Racer1", and so on; a missing key is written as 0 (locked), so
            // every slot ends up with a stored value and a refreshed UI.
            if (PlayerPrefs.HasKey("Racer" + i))
            {
                RacerUnlocks[i].Unlocked = PlayerPrefs.GetInt("Racer" + i);

                RacerUIs[i].ToRacerStats(RacerUnlocks[i]);
            }
            else
            {
                PlayerPrefs.SetInt("Racer" + i, 0);
                RacerUnlocks[i].Unlocked = 0;

                RacerUIs[i].ToRacerStats(RacerUnlocks[i]);
            }
        }
    }

    public bool UnlockRacerSlot(int _slot)
    {
        // On failure nothing is charged or saved and the caller gets false.
        if(CurrentCash >= RacerUnlocks[_slot].Cost)
        {
            // Taken through RemoveCash, so the cash text counts down to the new balance.
            RemoveCash(RacerUnlocks[_slot].Cost);
            RacerUnlocks[_slot].Unlocked = 1;
            PlayerPrefs.SetInt("Racer" + _slot, 1);

            return true;
        }

        return false;
    }

    public bool IsAlreadyRacer(int _chickenID)
    {
        for(int i = 0; i < Racers.Length;i++)
        {
            // Empty slots hold ChickenID -1, so any chicken ID of 0 or above only matches a filled
            // slot.
            if(Racers[i].ChickenID == _chickenID)
            {
                return true;
            }
        }

        return false;
    }

    public void CheckUnlockedFeed()
    {
        // Feed 0 is written as unlocked before the loop, so it always reads back as 1.
        PlayerPrefs.SetInt("Feed" + 0, 1);

        for (int i = 0; i < Feed.Length; i++)
        {
            if (PlayerPrefs.HasKey("Feed" + i))
            {
                Feed[i].Unlocked = PlayerPrefs.GetInt("Feed" + i);
                
            }
            else
            {
                PlayerPrefs.SetInt("Feed" + i, 0);
                Feed[i].Unlocked = 0;
                
            }
        }

        uiHandlerTC.CheckUnlockedFeed();
    }

    public long CurrentTrainingCost(int _amountOfChooks)
    {
        // Four times the base cost times the racer count squared: with base 100 and 3 racers, 100
        // * 4 * 9 = 3600. The count product is int math before widening to long.
        return (BaseTrainingCost) * (4 * (_amountOfChooks * _amountOfChooks));
    }

    public long CurrentFeedingCost(int _amountOfChooks,int _feedID)
    {
        // Linear in racer count: a feed costing 50 for 3 racers is 150.
        return (Feed[_feedID].Cost) * (_amountOfChooks);
    }

    public void DoTraining(List<ChickenRacer> _selectedRacers,ChickenRacer.Stat _selectedStat, long _cost, int _difficulty)
    {
        // The cost comes from the caller and is not recomputed here; too little cash returns with
        // nothing charged.
        if(CurrentCash >= _cost)
        {
            RemoveCash(_cost);

            List<int> _selectedRacerIDs = new List<int>();

            for(int i = 0; i < _selectedRacers.Count;i++)
            {
                _selectedRacerIDs.Add(_selectedRacers[i].ID);
            }

            // Training score is fixed at 20 on this path.
            ApplyTrainingEXP(_selectedStat, _difficulty, _selectedRacerIDs,20);
        }
        else
        {
            return;
        }
    }

    public void ApplyTrainingEXP(ChickenRacer.Stat _trainedStat, int _difficulty, List<int> _selectedRacerIDs,int _score)
    {
        experiencePanel.ShowExperiencePanel(_selectedRacerIDs, CalculateGainedTrainingXP(_difficulty, _selectedRacerIDs.Count,_score), _trainedStat, false, -1);
    }

    public void DoFeedStamina(List<ChickenRacer> _selectedRacers, int _feedID)
    {
        // Stamina gain is the feed's fixed StaminaGive, independent of racer count.
        if (CurrentCash >= CurrentFeedingCost(_selectedRacers.Count, _feedID))
        {
            RemoveCash(CurrentFeedingCost(_selectedRacers.Count, _feedID));

            List<int> _selectedRacerIDs = new List<int>();

            for (int i = 0; i < _selectedRacers.Count; i++)
            {
                _selectedRacerIDs.Add(_selectedRacers[i].ID);
            }

            ApplyStaminaEXP(_selectedRacerIDs, (uint)Feed[_feedID].StaminaGive,_feedID);
        }
        else
        {
            return;
        }
    }

    public void ApplyStaminaEXP(List<int> _selectedRacerIDs,uint _amount,int _feedID)
    {
        // Sent as the Flapping stat with the feed flag set and the feed ID, so the panel treats it
        // as feeding rather than training.
        experiencePanel.ShowExperiencePanel(_selectedRacerIDs, _amount, ChickenRacer.Stat.Flapping,true,_feedID);
    }



    #region CASH
    public void AddCash(long amount)
    {
        // The count restarts from the real balance, not the displayed one, so a call during a
        // running count jumps the text to the old balance first.
        FromLerpedCash = CurrentCash;

        CurrentCash += amount;

        ToLerpedCash = CurrentCash;

        LerpCashTimer = 0f;
    }

    public void RemoveCash(long amount)
    {
        FromLerpedCash = CurrentCash;

        CurrentCash -= amount;

        ToLerpedCash = CurrentCash;

        LerpCashTimer = 0f;
    }
    #endregion

    public void BackToFarm()
    {
        // Save runs before the scene change; the coroutine waits 1.5 scaled seconds, then loads
        // the farm scene, replacing this one.
        saveLoadHandlerTC.SaveTC();

        GlobalEventManager.instance.ExitTrainingCentre();

        // Flag read elsewhere to know the farm was entered from here.
        PlayerPrefs.SetInt("FromTrainingCenter", 1);

        StartCoroutine(WaitForSaveToLoadScene());

        
    }

    IEnumerator WaitForSaveToLoadScene()
    {
        yield return new WaitForSeconds(1.5f);

        SceneManager.LoadScene(FarmSceneID, LoadSceneMode.Single);
    }

    #region Training

    /// <summary>
    /// Odin inspector button for logging the XP formula with chosen inputs.
    /// </summary>
    [Button(ButtonStyle.FoldoutButton)]
    public void TestTrainingXPCalc(int _trainingDifficulty, int _amountOfChickens,int _score)
    {
        Debug.Log(CalculateGainedTrainingXP(_trainingDifficulty, _amountOfChickens,_score));
    }

    /// <summary>
    /// Returns training experience by difficulty training selected, # racers and score
    /// </summary>
    /// <returns></returns>
    public static uint CalculateGainedTrainingXP(int _trainingDifficulty, int _amountOfChickens,int _score)
    {
        float value = 0;

        value = _trainingDifficulty;

        // Integer arithmetic before the float add: difficulty 2, score 20 gives 20 * 3 / 2 = 30,
        // so value is 32; score 5 at difficulty 0 gives 5 / 2 = 2.
        value += (_score) * (_trainingDifficulty + 1) / 2;



        // Each racer beyond the first adds 17.5%: 3 racers gives 1.35, so 32 becomes 43.2, floored
        // to 43.
        value *= 1f + (_amountOfChickens - 1f) * 0.175f;

        return (uint)Mathf.Floor(value);
    }

    [Button(ButtonStyle.FoldoutButton)]
    public void TestMultiLevelUps(uint ExperienceAmount)
    {
        ChickenRacer racer = new ChickenRacer();

        racer.AssignToChicken(0, 0);

        uint finalRemainder;
        // Uses a throwaway racer bound to chicken 0 in slot 0, so no scene data changes.
        int levelUps = racer.HowManyLevels(racer.Running, ExperienceAmount, out finalRemainder);

        Debug.Log("Running could level up " + (levelUps) + " times, leaving " + finalRemainder + " leftover");
    }

    [Button(ButtonStyle.FoldoutButton)]
    public void TestXPNeededToLevel(int howManyLevels)
    {
        ChickenRacer racer = new ChickenRacer();

        racer.AssignToChicken(0, 0);

        for(int i = 0; i < howManyLevels;i++)
        {
            if(i+1 == 1)
            {
                Debug.Log("Chook stats begin at level 1");
            }
            else
            {
                // Level 1 is the starting level, so the loop asks for the XP of level i + 1 from
                // index i.
                Debug.Log("Level " + (i + 1) + " will require " + (racer.HowMuchXPNeededForLevels(racer.Running,i)));
            }
            
        }
    }

    #endregion

    #region RACERS

    [Button]
    public void ResetRacerSlots()
    {
        // Loops over RacerUnlocks but indexes Racers and RacerUIs too, so all three arrays need at
        // least that length. Clears the stored flag, the chicken binding and the slot UI.
        for(int i =0; i < RacerUnlocks.Length; i++)
        {
            PlayerPrefs.SetInt("Racer" + i, 0);

            Racers[i].ChickenID = -1;

            RacerUIs[i].ToRacerStats(RacerUnlocks[i]);
            RacerUnlocks[i].Unlocked = 0;

            RacerUIs[i].ToRacerStats(RacerUnlocks[i]);
        } 
    }

    [Button]
    public void RemoveAllRacers()
    {
        for(int i =0; i < Racers.Length; i++)
        {
            // Fresh racers with ChickenID -1 count as empty slots for IsAlreadyRacer; the slot UI
            // is redrawn but unlock flags are left as they are.
            Racers[i] = new ChickenRacer();
            Racers[i].ChickenID = -1;

            RacerUIs[i].ToRacerStats(RacerUnlocks[i]);
        }
    }

    [Serializable]
    public struct RacerUnlock
    {
        /// <summary>
        /// 1 when the slot is bought, 0 when locked; mirrors the "Racer" + index PlayerPrefs value.
        /// </summary>
        public int Unlocked;
        public long Cost;
    }
    #endregion

    #region Chicken Models
    [Button]
    public void GetMaterials()
    {
        // Does nothing when no ChickenHandler is in the open scene; otherwise takes its three
        // material arrays.
        if (FindObjectOfType<ChickenHandler>())
        {
            NormalMaterials = FindObjectOfType<ChickenHandler>().ChickenNormalMaterials;
            RareMaterials = FindObjectOfType<ChickenHandler>().ChickenRareMaterials;
            GoldenMaterials = FindObjectOfType<ChickenHandler>().ChickenGoldenMaterials;
        }
    }
    #endregion

}
