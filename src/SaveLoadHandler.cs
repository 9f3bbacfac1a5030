/*
 * Keeps the farm in two alternating XML save slots under the persistent data path and restores it
 * when the scene starts. Save gathers state from the game handlers into one UserData object,
 * serializes it with XmlSerializer, and writes it to the slot named by CurrentSave. It then flips
 * CurrentSave and stores the written slot as LastSuccessfulSave in PlayerPrefs. Load reads the
 * LastSuccessfulSave slot; when IsBrokenSave rejects it, RetryLoad marks that slot as tried and
 * reads the other one, stopping once both have failed. ParseLoadData pads shorter arrays from
 * older files with current defaults and recounts totals before GameController.LoadFromUserData
 * applies the data. IsSaving and IsLoading are cleared by the screen coroutines after a delay, and
 * until then they stop a save from overlapping a load or another save.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Xml.Serialization;
using System.Xml;
using System.Text;
using System.IO;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;
using Sirenix.OdinInspector;

public class SaveLoadHandler : MonoBehaviour
{
    public GameController gameController;
    public ChickenHandler chickenHandler;
    public FarmBoundsHandler farmBoundsHandler;
    public TutorialHandler tutorialHandler;
    public AlertManager alertManager;
    public MissionsHandler missionsHandler;
    public WeatherHandler weatherHander;

    public GameObject SavePanel;
    public GameObject LoadPanel;
    public Animator LoadPanelAnimator;

    bool _ShouldSave;
    bool _ShouldLoad;


    bool _SwitchSave;
    bool _SwitchLoad;

    /// <summary>
    /// Set in Start to Application.persistentDataPath. Both file names include
    /// Environment.UserName, so each OS account gets its own pair of slot files.
    /// </summary>
    string _FileLocation;
    string _FileName;
    string _SecondFileName;

    /// <summary>
    /// A single UserData object is reused: Save overwrites its fields in place, and Load replaces
    /// it with the deserialized object, so a later save starts from the loaded arrays.
    /// </summary>
    UserData myData;

    /// <summary>
    /// Slot (1 or 2) that the next Save writes, persisted as "CurrentSave". LastSuccessfulSave is
    /// the slot last written, persisted as "LastSave", and Load reads it first. For example, after
    /// slot 1 is written, LastSuccessfulSave is 1 and CurrentSave is 2.
    /// </summary>
    public int CurrentSave;
    public int LastSuccessfulSave;

    /// <summary>
    /// Set when a slot fails IsBrokenSave, so RetryLoad knows which slot to try next. Both are
    /// cleared after a good load.
    /// </summary>
    bool _triedSaveOne;
    bool _triedSaveTwo;

    /// <summary>
    /// Holds the XML text: SerializeObject fills it for CreateXML to write, and LoadXML fills it
    /// from disk for DeserializeObject.
    /// </summary>
    string _data;

    /// <summary>
    /// IsSaving is set by Save and cleared one second later by ShowSaveScreen, so Save calls in
    /// that second are dropped. IsLoading is set by Load or RetryLoad and cleared 1.5 seconds later
    /// by ShowLoadScreen.
    /// </summary>
    public bool IsSaving;
    public bool IsLoading;

    public bool LoadAtStart;
    public bool SaveOnExit;
    public bool SaveOnPause;
    public bool SaveOnLossFocus;
    public bool AutoSave;

    [Tooltip("Save every x seconds.")]
    public float AutoSaveTime;
    /// <summary>
    /// Absolute Time.time of the next autosave. For example, with AutoSaveTime 60 and a save at t =
    /// 100, the next autosave is due at t = 160.
    /// </summary>
    float actualAutoSaveTime;

    public DateTime currentDate;
    public DateTime oldDate;
    /// <summary>
    /// Set on load as the time between the save's timestamp and now.
    /// </summary>
    public TimeSpan dateDifference;

    /// <summary>
    /// Counts saves so that analytics are sent at most every third save.
    /// </summary>
    int waitForSaveAmount;

    void Start()
    {
        // Pause and focus-loss saving are switched on here, whatever the inspector values are.
        SaveOnPause = true;
        SaveOnLossFocus = true;
        _FileLocation = Application.persistentDataPath;
        // On a fresh install both slot keys default to 1, so the first load and the first save
        // both use the first file.
        if (!PlayerPrefs.HasKey("CurrentSave"))
        {
            PlayerPrefs.SetInt("CurrentSave", 1);
        }

        if (!PlayerPrefs.HasKey("LastSave"))
        {
            PlayerPrefs.SetInt("LastSave", 1);
        }


        LastSuccessfulSave = PlayerPrefs.GetInt("LastSave");
        CurrentSave = PlayerPrefs.GetInt("CurrentSave");

        myData = new UserData();

        _FileName = "SaveData" + Environment.UserName + ".xml";
        _SecondFileName = "SecondSaveData" + Environment.UserName + ".xml";
        // If the first slot's file is not on disk, FirstLoad and FirstPlay are reset to 0, so the
        // block below sets up a new farm even if PlayerPrefs say a game was played before.
        if (!(File.Exists(_FileLocation + "\\" + _FileName)))
        {
            if (!PlayerPrefs.HasKey("FirstLoad"))
            {
                PlayerPrefs.SetInt("FirstLoad", 0);
            }
            else
            {
                PlayerPrefs.SetInt("FirstLoad", 0);
            }

            if (!PlayerPrefs.HasKey("FirstPlay"))
            {
                PlayerPrefs.SetInt("FirstPlay", 0);
            }
            else
            {
                PlayerPrefs.SetInt("FirstPlay", 0);
            }
        }

        if (AutoSave)
        {
            actualAutoSaveTime = Time.time + AutoSaveTime;
        }

        if (!PlayerPrefs.HasKey("FirstLoad"))
        {
            PlayerPrefs.SetInt("FirstLoad", 0);
        }

        // FirstLoad 0 means a new farm. Missions, farm level and weather are set up, the global
        // light shader values start at time 0, and the PlayerPrefs counters are zeroed. FirstLoad
        // is then set to 1 so the next launch takes the load path.
        if (PlayerPrefs.GetInt("FirstLoad") == 0)
        {
            missionsHandler.FirstPlaySetUp();
            farmBoundsHandler.SetFarmLevelFirstLoad();

            Shader.SetGlobalColor("LightA", weatherHander.fromWeatherColor);
            Shader.SetGlobalFloat("LightTime", 0f);

            weatherHander.FirstPlaySetup();

            // A new farm has nothing to load, so it is ready at once, as at the end of a load.
            gameController.finishedLoading = true;
            InteractionPointManager.instance.BeginCheckingPoints();

            LoadPanel.SetActive(false);

            // Keys are reset by index, for example "Racer0" through "Racer5" and "Feed0" through
            // "Feed3".
            for (int i = 0; i < 6; i++)
            {
                PlayerPrefs.SetInt("Racer" + i, 0);
            }

            for (int i = 0; i < 4; i++)
            {
                PlayerPrefs.SetInt("Feed" + i, 0);
            }

            for (int i = 0; i < chickenHandler.LegendaryChooks.Length; i++)
            {
                PlayerPrefs.SetInt(chickenHandler.LegendaryChooks[i].UnlockString, 0);
            }

            // Zeroed because IsBrokenSave rejects any save whose mission count is below this
            // stored value.
            PlayerPrefs.SetInt("completedMissions", 0);
            PlayerPrefs.SetInt("FirstLoad", 1);
            
            PlayerPrefs.SetInt("HalloweenAlert", 0);

            PlayerPrefs.SetInt("ACHIEVEMENT_100_HAPPINESS_PROGRESS", 0);
            PlayerPrefs.SetInt("ACHIEVEMENT_20_GOLDEN_CHOOKS_PROGRESS", 0);
        }

        else if (LoadAtStart)
        {
            // Load runs after WaitToLoad's 0.5 second delay, not in Start itself.
            StartCoroutine(WaitToLoad());
        }
    }

    void Update()
    {
        if (AutoSave)
        {
            // While building or rehoming is in progress, the timer is pushed back a full interval
            // instead of saving. If Save returns early through its own guards, the timer is not
            // reset, so Update calls Save again every frame until one goes through.
            if (Time.time > actualAutoSaveTime)
            {
                if (gameController.constructionHandler.IsConstructing)
                {
                    actualAutoSaveTime = Time.time + AutoSaveTime;

                    return;
                }
                else if (gameController.chickenMenu.RehomingChicken)
                {
                    actualAutoSaveTime = Time.time + AutoSaveTime;

                    return;
                }

                Save();
            }
        }
    }

    public void OnApplicationQuit()
    {
        if (SaveOnExit)
        {
            Save();
        }
    }

    public void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            if (SaveOnPause)
            {
                Save();
            }
        }
    }

    public void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            if (SaveOnLossFocus)
            {
                Save();
            }
        }
    }

    public void Save()
    {
        // Saves are dropped while a load is in progress, within the one-second window of a
        // previous save, and during the first 8 seconds after a scene loads. That 8-second window
        // covers the 0.5 second WaitToLoad delay before Load runs.
        if (IsLoading)
        {
            return;
        }
        if (IsSaving)
        {
            return;
        }

        if (Time.timeSinceLevelLoad < 8f)
        {
            return;
        }

        IsSaving = true;

        waitForSaveAmount++;

        StartCoroutine(ShowSaveScreen());

        // Stores a reference to the GameController array itself, not a copy.
        myData.iUser.baseBuildingsData = gameController.BaseBuildings;

        BuildingsToSaveData(gameController.Buildings);

        myData.iUser.incubatingEggs = chickenHandler.IncubatingEggs;

        // Active eggs call SaveHatchTime before serialization; null slots and inactive eggs are
        // left as they are.
        for (int i = 0; i < myData.iUser.incubatingEggs.Length; i++)
        {
            if (myData.iUser.incubatingEggs[i] != null)
            {
                if (myData.iUser.incubatingEggs[i].IsActive)
                {
                    myData.iUser.incubatingEggs[i].SaveHatchTime();
                }
            }
        }

        // The names list is copied into a fresh array of the same size on every save.
        myData.iUser.avaliableNamesArray = new string[chickenHandler.AvaliableNames.Count];

        for (int i = 0; i < chickenHandler.AvaliableNames.Count; i++)
        {
            myData.iUser.avaliableNamesArray[i] = chickenHandler.AvaliableNames[i];
        }

        // Each live AI's world position is written into its chicken's SavePosition, and an AI that
        // is inactive in the hierarchy is marked as in its coop. An exception stops this loop, but
        // the save carries on with the positions written so far.
        try
        {
            for (int aiSize = AIManager.allAIInScene.Count, i = 0; i < aiSize; i++)
            {
                if (AIManager.allAIInScene[i] == null)
                {
                    continue;
                }

                AIManager.allAIInScene[i].ThisChicken.SavePosition = new Vector3Class();
                AIManager.allAIInScene[i].ThisChicken.SavePosition.SetVector(AIManager.allAIInScene[i].transform.position);

                if (!AIManager.allAIInScene[i].gameObject.activeInHierarchy)
                {
                    AIManager.allAIInScene[i].ThisChicken.isInCoop = true;
                }
                else
                {
                    AIManager.allAIInScene[i].ThisChicken.isInCoop = false;
                }
            }
        }
        catch(Exception e)
        {
            Debug.Log("Saving AI Error " + e);
        }

        // Runs after the position pass, so the chicken records carry the new positions.
        ChickensToSaveData(chickenHandler.Chickens);

        myData.iUser.chickenNormalAmountData = chickenHandler.ChickenAmountNormal;
        myData.iUser.chickenRareAmountData = chickenHandler.ChickenAmountRare;
        myData.iUser.chickenGoldenAmountData = chickenHandler.ChickenAmountGolden;

        myData.iUser.farmBoundsLevel = farmBoundsHandler.CurrentFarmLevel;

        myData.iUser.currentCashData = gameController.CurrentCash;

        myData.iUser.tutorialSections = tutorialHandler.SectionsStorage;

        // SaveAlerts must run before AlertSaves is read on the next lines.
        alertManager.SaveAlerts();

        myData.iUser.alertSaves = alertManager.AlertSaves;

        myData.iUser.farmName = gameController.uiHandler.FarmNameInputField.text;

        currentDate = DateTime.Now;
        // Stored as DateTime.ToBinary; Load reads it back with FromBinary to work out
        // dateDifference.
        myData.iUser.timeOfSave = currentDate.ToBinary();

        myData.iUser.totalEggsSold = gameController.TotalEggsSold;
        myData.iUser.totalMaxUpgrades = gameController.TotalMaxUpgrades;

        myData.iUser.missionSaves = missionsHandler.MissionSaves;

        myData.iUser.completedMissions = missionsHandler.CompletedMissionAmount;

        // Mirrors the saved count into PlayerPrefs, which IsBrokenSave later compares against the
        // file's count.
        PlayerPrefs.SetInt("completedMissions", myData.iUser.completedMissions);

        myData.iUser.totalDays = gameController.TotalDays;

        myData.iUser.currentWeather = weatherHander.CurrentWeather;
        myData.iUser.currentForecast = weatherHander.CurrentForecast;

        myData.iUser.totalPumpkinSmashScore = gameController.TotalPumpkinSmashScore;
        myData.iUser.lastPumpkinSmashScore = gameController.LastPumpkinSmashScore;
        myData.iUser.halloween_GhostsDestroyed = gameController.Halloween_GhostsDestroyed;

        if (!gameController.IsQuitting)
        {
            if (PlayerPrefs.GetInt("Analytics") == 1)
            {
                // Sent only when not quitting and when the "Analytics" pref is 1. The counter goes
                // 1, 2, 3, then the event is sent and the counter resets to 0. With analytics off
                // the counter keeps rising, so the first save after analytics is switched back on
                // sends an event.
                if (waitForSaveAmount >= 3)
                {
                    var chickens = myData.iUser.chickenNormalAmountData + myData.iUser.chickenRareAmountData + myData.iUser.chickenGoldenAmountData;

                    try
                    {
                        AnalyticsEvent.Custom("save_data", new Dictionary<string, object>
                        {
                            { "total_days", myData.iUser.totalDays },
                            { "current_cash", myData.iUser.currentCashData },
                            { "current_happiness", gameController.CurrentOverallHappiness },
                            { "current_eggworth", gameController.EggWorth },
                            { "total_eggs", myData.iUser.totalEggsSold },
                            { "total_chickens", chickens },
                            { "farm_level", myData.iUser.farmBoundsLevel },
                            { "missions_completed",  missionsHandler.CompletedMissionAmount }
                        });
                    }
                    catch(Exception e)
                    {
                        Debug.LogWarning("Couldn't do analytics because: " + e);
                    }

                    waitForSaveAmount = 0;
                }
            }
        }

        if (!gameController.IsQuitting)
        {
            // Steam stats are stored on every save except while quitting.
            SteamAchievementHelper.Instance.StoreStats();
        }

        try
        {
            // If serialization throws, _data still holds the previous text, and CreateXML below
            // writes that text.
            _data = SerializeObject(myData);
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't Serialize! " + e);
        }

        try
        {
            CreateXML();
        }
        catch (Exception e)
        {
            Debug.LogError("Couldn't create XML! " + e);
        }

        // The autosave timer restarts from when this save began; ShowSaveScreen clears IsSaving
        // later.
        actualAutoSaveTime = Time.time + AutoSaveTime;
    }

    public void Load()
    {
        // Once finishedLoading is true this returns at once. Start sets that flag for a new farm,
        // so Load only runs for a farm that has not been loaded yet.
        if (gameController.finishedLoading)
        {
            return;
        }

        IsLoading = true;

        StartCoroutine(ShowLoadScreen());
        LoadXML();

        // An empty file, like a malformed one, deserializes to null and so fails IsBrokenSave.
        if (_data != null)//We're loading from a save that exists, we load everything from here.
        {
            myData = (UserData)DeserializeObject(_data);

            // Trace: slot 1 fails, so _triedSaveOne is set. RetryLoad then switches
            // LastSuccessfulSave to 2 and reads the second file. If that also fails, both flags
            // are set and RetryLoad stops.
            if (IsBrokenSave(myData))
            {
                Debug.Log("Save" + LastSuccessfulSave + "is BORKED");

                if (LastSuccessfulSave == 1)
                {
                    _triedSaveOne = true;
                }
                if (LastSuccessfulSave == 2)
                {
                    _triedSaveTwo = true;
                }

                RetryLoad();

                return;
            }

            Debug.Log("Loading from save " + LastSuccessfulSave);

            // ParseLoadData normalizes the data before the timestamp is read and before
            // GameController receives it.
            ParseLoadData(myData);

            currentDate = DateTime.Now;
            oldDate = DateTime.FromBinary(myData.iUser.timeOfSave);
            // For example, a save made at 10:00 and loaded at 12:30 gives a dateDifference of 2 h
            // 30 min.
            dateDifference = currentDate.Subtract(oldDate);

            _triedSaveOne = false;
            _triedSaveTwo = false;

            gameController.LoadFromUserData(myData);
        }
    }

    /// <summary>
    /// Recursion through this method ends: each failing pass sets one more flag, and once both
    /// flags are set it returns before reading. If it gives up, IsLoading stays set until
    /// ShowLoadScreen clears it.
    /// </summary>
    public void RetryLoad()
    {
        if (gameController.finishedLoading)
        {
            return;
        }

        IsLoading = true;

        // A slot that was tried sends the read to the other slot. When both are set, the second
        // assignment wins, but the check below returns first.
        if (_triedSaveOne)
        {
            LastSuccessfulSave = 2;
        }

        if (_triedSaveTwo)
        {
            LastSuccessfulSave = 1;
        }

        if (_triedSaveOne && _triedSaveTwo)
        {
            Debug.LogError("Both saves are broken!!!");

            return;
        }

        LoadXML();

        // On success this repeats Load's steps, in the same order, for the other slot.
        if (_data != null)//We're loading from a save that exists, we load everything from here.
        {
            myData = (UserData)DeserializeObject(_data);

            if (IsBrokenSave(myData))
            {
                if (LastSuccessfulSave == 1)
                {
                    _triedSaveOne = true;
                }
                if (LastSuccessfulSave == 2)
                {
                    _triedSaveTwo = true;
                }

                RetryLoad();

                return;
            }

            Debug.Log("Retried load, successfully loaded Save" + LastSuccessfulSave);

            ParseLoadData(myData);

            currentDate = DateTime.Now;
            oldDate = DateTime.FromBinary(myData.iUser.timeOfSave);
            dateDifference = currentDate.Subtract(oldDate);

            _triedSaveOne = false;
            _triedSaveTwo = false;

            gameController.LoadFromUserData(myData);
        }
    }

    /// <summary>
    /// Decodes the serialized bytes with a UTF8Encoding.
    /// </summary>
    string UTF8ByteArrayToString(Byte[] characters)
    {
        UTF8Encoding utf8 = new UTF8Encoding();
        String constructedString = utf8.GetString(characters);
        return (constructedString);

    }

    /// <summary>
    /// Encodes the XML text to bytes so DeserializeObject can read it back from a MemoryStream.
    /// </summary>
    Byte[] StringToUTF8ByteArray(String pXmlString)
    {
        UTF8Encoding utf8 = new UTF8Encoding();
        Byte[] encodedString = utf8.GetBytes(pXmlString);
        return encodedString;
    }

    /// <summary>
    /// Writes UserData through an XmlTextWriter into a MemoryStream as UTF-8, then turns the
    /// stream's bytes back into a string for CreateXML.
    /// </summary>
    String SerializeObject(object pObject)
    {
        String XmlizedString = null;
        MemoryStream memoryStream = new MemoryStream();

        XmlSerializer xs = new XmlSerializer(typeof(UserData));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        // BaseStream is the same MemoryStream created above.
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());

        return XmlizedString;
    }
    object DeserializeObject(string pXmlizedString)
    {
        XmlSerializer xs = new XmlSerializer(typeof(UserData));
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);

        // A malformed or cut-off file gives null, which IsBrokenSave takes as broken.
        try
        {
            return xs.Deserialize(memoryStream);
        }
        catch (InvalidOperationException)
        {
            return null;
        }
    }

    /// <summary>
    /// Only the slot named by CurrentSave is touched. The other file keeps the previous save, and
    /// RetryLoad falls back to it if this one is rejected.
    /// </summary>
    void CreateXML()
    {
        StreamWriter writer;
        FileInfo t = null;

        if (CurrentSave == 1)
        {
            t = new FileInfo(_FileLocation + "\\" + _FileName);
        }

        else if (CurrentSave == 2)
        {
            t = new FileInfo(_FileLocation + "\\" + _SecondFileName);
        }

        // An existing file is deleted and created again, so the new text fully replaces the old.
        if (!t.Exists)
        {
            writer = t.CreateText();
        }
        else
        {
            t.Delete();
            writer = t.CreateText();
        }

        writer.Write(_data);
        writer.Close();

        // Updated only after the writer closes. If the write throws, Save catches it, and the slot
        // numbers and PlayerPrefs keep their earlier values.
        LastSuccessfulSave = CurrentSave;

        // Alternates slots. For example, writing slot 2 makes LastSuccessfulSave 2 and CurrentSave
        // 1, so the next save overwrites the first file.
        if (CurrentSave == 1)
        {
            CurrentSave = 2;
        }
        else if (CurrentSave == 2)
        {
            CurrentSave = 1;
        }

        PlayerPrefs.SetInt("LastSave", LastSuccessfulSave);
        PlayerPrefs.SetInt("CurrentSave", CurrentSave);
    }
    void LoadXML()
    {
        StreamReader r = null;

        // Reads the slot last written; RetryLoad changes LastSuccessfulSave first when it needs
        // the other file.
        if (LastSuccessfulSave == 1)
        {
            r = File.OpenText(_FileLocation + "\\" + _FileName);
        }
        else if (LastSuccessfulSave == 2 && File.Exists(_FileLocation + "\\" + _SecondFileName))
        {
            r = File.OpenText(_FileLocation + "\\" + _SecondFileName);
        }

        // Until a second save is written there is no second file; it reads as empty.
        string _info = r != null ? r.ReadToEnd() : string.Empty;
        r?.Close();

        _data = _info;
    }

    /// <summary>
    /// The save array is replaced when it is null, shorter than buildings, or empty. Otherwise it
    /// is reused, and any entries past buildings.Length stay as they were.
    /// </summary>
    void BuildingsToSaveData(Building[] buildings)
    {
        if (myData.iUser.buildingsData == null)
        {
            myData.iUser.buildingsData = new BuildingSave[buildings.Length];
        }

        if (myData.iUser.buildingsData.Length < buildings.Length)
        {
            myData.iUser.buildingsData = new BuildingSave[buildings.Length];
        }

        if(myData.iUser.buildingsData.Length <= 0)
        {
            myData.iUser.buildingsData = new BuildingSave[buildings.Length];
        }

        for (int i = 0; i < buildings.Length; i++)
        {
            // A null entry is replaced in the caller's array itself, with fresh position and
            // rotation objects, so GrabBuildingData has something to read.
            if (buildings[i] == null)
            {
                Debug.Log("Building at position " + i + " was null!");

                buildings[i] = new Building();

                buildings[i].buildingPosition = new Vector3Class();
                buildings[i].buildingRotation = new Vector3Class();
            }

            // ID -1 marks an empty building slot, saved as a record that carries only that ID.
            if (buildings[i].ID != -1)
            {
                if (myData.iUser.buildingsData[i] == null)
                {
                    myData.iUser.buildingsData[i] = new BuildingSave();
                }

                myData.iUser.buildingsData[i].GrabBuildingData(buildings[i]);

            }
            else
            {
                if (myData.iUser.buildingsData[i] == null)
                {
                    myData.iUser.buildingsData[i] = new BuildingSave();
                }

                myData.iUser.buildingsData[i].ID = -1;
            }
        }
    }

    /// <summary>
    /// Works like BuildingsToSaveData: index i of chickenData always matches chickens[i], and an
    /// array that is already long enough is reused.
    /// </summary>
    void ChickensToSaveData(Chicken[] chickens)
    {
        if (myData.iUser.chickenData == null)
        {
            myData.iUser.chickenData = new ChickenSave[chickens.Length];
        }

        if (myData.iUser.chickenData.Length < chickens.Length)
        {
            myData.iUser.chickenData = new ChickenSave[chickens.Length];
        }

        for (int i = 0; i < chickens.Length; i++)
        {
            if (chickens[i] == null)
            {
                Debug.Log("Chook at position " + i + " was null!");
                chickens[i] = new Chicken();
            }

            // A chicken with no position is placed at the centre of the current farm bounds.
            if (chickens[i].SavePosition == null)
            {
                Debug.Log("Chook's save position at position " + i + " was null!");
                chickens[i].SavePosition = new Vector3Class();
                chickens[i].SavePosition.SetVector(farmBoundsHandler.CurrentFarmBounds.center);
            }

            if (chickens[i].isAssigned)
            {
                if (myData.iUser.chickenData[i] == null)
                {
                    myData.iUser.chickenData[i] = new ChickenSave();
                }

                myData.iUser.chickenData[i].GrabChickenData(chickens[i]);

            }
            else
            {
                if (myData.iUser.chickenData[i] == null)
                {
                    myData.iUser.chickenData[i] = new ChickenSave();
                }

                myData.iUser.chickenData[i].IsAssigned = false;
                myData.iUser.chickenData[i].ID = -1;
            }
        }
    }

    /// <summary>
    /// Brings the loaded data into line with the current game. When a saved array is shorter than
    /// the game's, a new array is built: saved entries are kept by index, and the game's current
    /// entries fill the rest. For example, 10 saved base buildings against 12 in the game take
    /// indexes 10 and 11 from gameController.BaseBuildings. Stored totals are then recounted from
    /// the records.
    /// </summary>
    void ParseLoadData(UserData data)
    {
        if (data.iUser.baseBuildingsData.Length < gameController.BaseBuildings.Length)
        {
            Building[] BuildingData = new Building[gameController.BaseBuildings.Length];

            for (int i = 0; i < BuildingData.Length; i++)
            {
                if (i < data.iUser.baseBuildingsData.Length)
                {
                    BuildingData[i] = data.iUser.baseBuildingsData[i];
                }
                else
                {
                    BuildingData[i] = gameController.BaseBuildings[i];
                }
            }

            data.iUser.baseBuildingsData = BuildingData;
        }


        // A locked building unlocks once the saved farm level reaches its requirement. For
        // example, with a requirement of 3 and a farm level of 4, it becomes unlocked.
        for (int i = 0; i < data.iUser.baseBuildingsData.Length; i++)
        {
            if (data.iUser.baseBuildingsData[i].RequiredFarmLevel > 0)
            {
                if (!data.iUser.baseBuildingsData[i].Unlocked)
                {
                    if (data.iUser.farmBoundsLevel >= data.iUser.baseBuildingsData[i].RequiredFarmLevel)
                    {
                        data.iUser.baseBuildingsData[i].Unlocked = true;
                    }
                }
            }
        }

        if (data.iUser.incubatingEggs != null)
        {
            if (data.iUser.incubatingEggs.Length < chickenHandler.IncubatingEggs.Length)
            {
                Egg[] IncubatingEggData = new Egg[chickenHandler.IncubatingEggs.Length];

                for (int i = 0; i < IncubatingEggData.Length; i++)
                {
                    if (i < data.iUser.incubatingEggs.Length)
                    {
                        IncubatingEggData[i] = data.iUser.incubatingEggs[i];
                    }
                    else
                    {
                        IncubatingEggData[i] = chickenHandler.IncubatingEggs[i];
                    }
                }

                data.iUser.incubatingEggs = IncubatingEggData;
            }
        }
        else
        {
            data.iUser.incubatingEggs = chickenHandler.IncubatingEggs;
        }


        // Rarity counts come only from assigned chicken records, and they replace the totals
        // stored in the file.
        int normalAmount = 0;
        int rareAmount = 0;
        int goldenAmount = 0;
        for (int i = 0; i < data.iUser.chickenData.Length; i++)
        {
            if (!data.iUser.chickenData[i].IsAssigned)
            {
                continue;
            }

            switch(data.iUser.chickenData[i].Rarity)
            {
                case Chicken.ChickenRarity.Normal:

                    normalAmount++;
                    break;

                case Chicken.ChickenRarity.Rare:

                    rareAmount++;
                    break;

                case Chicken.ChickenRarity.Golden:

                    goldenAmount++;
                    break;

                default:

                    break;
            }
        }


        if (data.iUser.chickenNormalAmountData != normalAmount)
        {
            data.iUser.chickenNormalAmountData = normalAmount;
        }

        if (data.iUser.chickenRareAmountData != rareAmount)
        {
            data.iUser.chickenRareAmountData = rareAmount;
        }

        if (data.iUser.chickenGoldenAmountData != goldenAmount)
        {
            data.iUser.chickenGoldenAmountData = goldenAmount;
        }

        // Tutorial sections and alerts are always rebuilt at the handler's length, so a longer
        // saved array is cut short and a shorter one is padded.
        if (data.iUser.tutorialSections != null)
        {
            SectionStorage[] SectionStorageData = new SectionStorage[tutorialHandler.SectionsStorage.Length];

            for (int i = 0; i < SectionStorageData.Length; i++)
            {
                if (i < data.iUser.tutorialSections.Length)
                {
                    SectionStorageData[i] = data.iUser.tutorialSections[i];
                }
                else
                {
                    SectionStorageData[i] = tutorialHandler.SectionsStorage[i];
                }
            }

            data.iUser.tutorialSections = SectionStorageData;
        }
        else
        {
            data.iUser.tutorialSections = tutorialHandler.SectionsStorage;
        }

        if (data.iUser.alertSaves != null)
        {
            AlertSave[] AlertSaveData = new AlertSave[alertManager.AlertSaves.Length];

            for (int i = 0; i < AlertSaveData.Length; i++)
            {
                if (i < data.iUser.alertSaves.Length)
                {
                    AlertSaveData[i] = data.iUser.alertSaves[i];
                }
                else
                {
                    AlertSaveData[i] = alertManager.AlertSaves[i];
                }
            }

            data.iUser.alertSaves = AlertSaveData;
        }
        else
        {
            data.iUser.alertSaves = alertManager.AlertSaves;
        }

        // A file with no timestamp reads as 0 and is stamped with the current time, so
        // dateDifference comes out close to zero.
        if (data.iUser.timeOfSave == 0)
        {
            currentDate = DateTime.Now;
            data.iUser.timeOfSave = currentDate.ToBinary();
        }

        // Missing or empty mission data takes the handler's array. A shorter array is padded, and
        // the completed count is recounted from the Completed flags. When the saved array is null,
        // completedMissions is left as it was.
        if (data.iUser.missionSaves == null)
        {
            data.iUser.missionSaves = missionsHandler.MissionSaves;
        }
        else
        {
            if (data.iUser.missionSaves.Length <= 0)
            {
                data.iUser.missionSaves = missionsHandler.MissionSaves;
            }

            if (data.iUser.missionSaves.Length < missionsHandler.MissionSaves.Length)
            {
                MissionSave[] MissionSaveData = new MissionSave[missionsHandler.MissionSaves.Length];

                for (int i = 0; i < MissionSaveData.Length; i++)
                {
                    if (i < data.iUser.missionSaves.Length)
                    {
                        MissionSaveData[i] = data.iUser.missionSaves[i];
                    }
                    else
                    {
                        MissionSaveData[i] = missionsHandler.MissionSaves[i];
                    }
                }

                data.iUser.missionSaves = MissionSaveData;
            }

            int totalCompleted = 0;
            for(int i = 0; i < data.iUser.missionSaves.Length; i++)
            {
                if(data.iUser.missionSaves[i].Completed)
                {
                    totalCompleted++;
                }
            }

            if(data.iUser.completedMissions != totalCompleted)
            {
                data.iUser.completedMissions = totalCompleted;
            }
        }
    }

    /// <summary>
    /// Counts the assigned chicken records whose CoopID matches the given coop.
    /// </summary>
    int GrabChickensAssignedToCoop(UserData data, int CoopID)
    {
        int total = 0;

        for (int i = 0; i < data.iUser.chickenData.Length; i++)
        {
            if (data.iUser.chickenData[i].IsAssigned)
            {
                if (data.iUser.chickenData[i].CoopID == CoopID)
                {
                    total++;
                }
            }
        }

        return total;
    }

    /// <summary>
    /// The one-second wait is what keeps IsSaving set, blocking further saves until it ends.
    /// </summary>
    IEnumerator ShowSaveScreen()
    {
        SavePanel.SetActive(true);

        yield return new WaitForSeconds(1f);

        SavePanel.SetActive(false);

        IsSaving = false;
    }

    /// <summary>
    /// After 1.5 seconds the panel is sent the "FinishLoad" animation trigger rather than being
    /// hidden, and saving is allowed again.
    /// </summary>
    IEnumerator ShowLoadScreen()
    {
        LoadPanel.SetActive(true);

        yield return new WaitForSeconds(1.5f);

        LoadPanelAnimator.SetTrigger("FinishLoad");

        IsLoading = false;
    }

    /// <summary>
    /// Shows the load panel first, so it is visible during the 0.5 second delay before Load.
    /// </summary>
    IEnumerator WaitToLoad()
    {
        LoadPanel.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        Load();
    }

    /// <summary>
    /// Judges the deserialized data before ParseLoadData changes it. Null data, missing or empty
    /// building or chicken arrays, cash of exactly 1000 with zero chickens of every rarity, or a
    /// mission count below the "completedMissions" pref all mark the save as broken. For example, a
    /// file with 5 completed missions is rejected when the pref holds 6.
    /// </summary>
    public bool IsBrokenSave(UserData saveData)
    {
        if (saveData == null)
        {
            return true;
        }

        if (saveData.iUser.buildingsData == null)
        {
            return true;
        }

        if (saveData.iUser.buildingsData.Length == 0)
        {
            return true;
        }

        if (saveData.iUser.chickenData == null)
        {
            return true;
        }

        if (saveData.iUser.chickenData.Length == 0)
        {
            return true;
        }

        if (saveData.iUser.currentCashData == 1000 && saveData.iUser.chickenNormalAmountData == 0 && saveData.iUser.chickenRareAmountData == 0 && saveData.iUser.chickenGoldenAmountData == 0)
        {
            return true;
        }

        if(PlayerPrefs.HasKey("completedMissions"))
        {
            if (saveData.iUser.completedMissions < PlayerPrefs.GetInt("completedMissions"))
            {
                Debug.Log("COMPLETED MISSION INCONSISTENCY! BROKEN SAVE!");
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Shown as an inspector button through Odin. It only sets the "LastSave" pref, which takes
    /// effect when Start next reads it.
    /// </summary>
    [Button()]
    public void ForceToLoad(int saveToLoad)
    {
        PlayerPrefs.SetInt("LastSave", saveToLoad);
    }
}

/// <summary>
/// Root object for XmlSerializer. Everything that is saved lives in the iUser struct. Fields
/// missing from an older file deserialize to 0 or null, and ParseLoadData fills those in.
/// </summary>
public class UserData
{
    public Data iUser;

    public struct Data
    {
        public Building[] baseBuildingsData;
        public BuildingSave[] buildingsData;

        public Egg[] incubatingEggs;        

        public ChickenSave[] chickenData;

        public long currentCashData;

        public int chickenNormalAmountData;
        public int chickenRareAmountData;
        public int chickenGoldenAmountData;

        public int farmBoundsLevel;

        public SectionStorage[] tutorialSections;
        public string[] avaliableNamesArray;
        public AlertSave[] alertSaves;

        public string farmName;

        /// <summary>
        /// DateTime.ToBinary value from Save; it reads as 0 when the file has no timestamp.
        /// </summary>
        public long timeOfSave;

        public int totalEggsSold;
        public int totalMaxUpgrades;

        public MissionSave[] missionSaves;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public int totalDays;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public int currentWeather;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 2)]
        public WeatherProperties.Forecast currentForecast;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 3)]
        public int completedMissions;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 4)]
        public ChickenRacer[] racersData;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 4)]
        public int totalPumpkinSmashScore;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 4)]
        public int lastPumpkinSmashScore;

        [System.Runtime.Serialization.OptionalField(VersionAdded = 4)]
        public int halloween_GhostsDestroyed;


    }
}
