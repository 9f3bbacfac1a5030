/*
 * Saves and loads the training center's cash, racers and weather as XML, in one of two files under
 * the persistent data path. Start reads the slot numbers from PlayerPrefs and loads at once. After
 * that, Update saves every SaveInterval seconds, and one more save runs on quit. A save serialises
 * UserData to a string and writes the file chosen by CurrentSave. It then records that slot as
 * LastSave, which the next load reads. IsSaving and IsLoading keep saves from overlapping with
 * each other or with a load.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System;
using System.Text;
using System.Xml;
using System.Security.Cryptography;

public class SaveLoadHandlerTrainingCenter : MonoBehaviour
{
    public TrainingCenter trainingCenter;
    public WeatherHandler weatherHandler;

    // Objects
    public GameObject SaveImage;

    private bool _ShouldSave;
    private bool _ShouldLoad;
    private bool _SwitchSave;
    private bool _SwitchLoad;
    private string _FileLocation;
    private string _FileName;
    private string _SecondFileName;
    private UserData myData;

    // Save Specific Vars
    public int CurrentSave;
    /// <summary>
    /// 1 or 2 names the file last written. LoadXML opens that file, and any other value means
    /// nothing is loaded.
    /// </summary>
    public int LastSuccessfulSave;
    private bool _triedSaveOne;
    private bool _triedSaveTwo;
    private string _data;

    /// <summary>
    /// Seconds between autosaves. _curSaveTime holds the next deadline.
    /// </summary>
    public float SaveInterval;
    private float _curSaveTime;

    public bool IsSaving;
    public bool IsLoading;

    void Start()
    {
        // Setup the file location.
        _FileLocation = Application.persistentDataPath;

        // A missing LastSave reads as 0, and then neither file is opened, so a first run loads
        // nothing; a missing CurrentSave is the first file, as the farm takes it.
        LastSuccessfulSave = PlayerPrefs.GetInt("LastSave");
        CurrentSave = PlayerPrefs.GetInt("CurrentSave", 1);
        myData = new UserData();
        _FileName = "SaveData"+ Environment.UserName + ".xml";
        _SecondFileName = "SecondSaveData"+ Environment.UserName + ".xml";

        _curSaveTime = Time.time + SaveInterval;

        LoadTC();
    }

    /// <summary>
    /// SaveTC moves the deadline forward only when it gets past its guards. While it is blocked,
    /// this check calls it again every frame.
    /// </summary>
    public void Update()
    {
        if (Time.time >= _curSaveTime)
        {
            SaveTC();
        }
    }

    public void OnApplicationQuit()
    {
        SaveTC();
    }

    // this is used by the player when they want to save their data. Calling the Create XML method will do that.
    public void SaveTC()
    {
        // Saves are skipped during a load, while the previous save's one-second panel is still up,
        // and in the first five seconds after the scene loads. A save at 3 seconds is dropped, and
        // the autosave retries each frame until 5 seconds.
        if (IsLoading)
        {
            return;
        }

        if (IsSaving)
        {
            return;
        }

        if (Time.timeSinceLevelLoad< 5)
        {
            return;
        }

        // IsSaving is set here and cleared by ShowSavePanel after one second. This allows at most
        // one save per second.
        IsSaving = true;

        StartCoroutine(ShowSavePanel());

        // Only cash and racers are refreshed from the training center. Other UserData fields, such
        // as the weather, keep the values last loaded.
        myData.iUser.currentCashData = trainingCenter.CurrentCash;
        myData.iUser.racersData = trainingCenter.Racers;


        _data = SerializeObject(myData);
        Debug.Log("Saving to save " + CurrentSave);
        CreateXML();
        _curSaveTime = Time.time + SaveInterval;
    }

    // the player will call this method when loading in their game.
    public void LoadTC()
    {
        LoadXML();
        IsLoading = true;


        // An empty string means no file was opened, and then the current scene state is left
        // untouched.
        if (_data.ToString() != string.Empty)
        {
            myData = (UserData)(DeserializeObject(_data));
            Debug.Log("Loading from save " + CurrentSave);

            // Missing or zero-length racer data is replaced by the training center's own Racers,
            // so LoadFromData always receives a racer array.
            if (myData.iUser.racersData == null)
            {
                myData.iUser.racersData = trainingCenter.Racers;
            }

            if (myData.iUser.racersData.Length <= 0)
            {
                myData.iUser.racersData = trainingCenter.Racers;
            }


            _triedSaveOne = false;
            _triedSaveTwo = false;

            // The weather is restored before the training center reads the rest of the data.
            weatherHandler.LoadWeather(myData.iUser.currentWeather, myData.iUser.currentForecast);
            trainingCenter.LoadFromData(myData);

        }

        IsLoading = false;
    }

    #region File Methods

    private string UTF8ByteArrayToString(byte[] characters)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        string constructedString = encoding.GetString(characters);
        return constructedString;
    }

    private Byte[] StringToUTF8ByteArray(string pXmlString)
    {
        UTF8Encoding encoding = new UTF8Encoding();
        Byte[] byteArray = encoding.GetBytes(pXmlString);
        return byteArray;
    }

    // Here we serialize our UserData object of myData
    private string SerializeObject(object pObject)
    {
        // XmlSerializer writes UserData through a UTF-8 XmlTextWriter into memory. The buffer
        // bytes are then decoded back into a string for the file.
        string XmlizedString = null;
        MemoryStream memoryStream = new MemoryStream();
        XmlSerializer xs = new XmlSerializer(typeof(UserData));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        xs.Serialize(xmlTextWriter, pObject);
        memoryStream = (MemoryStream)xmlTextWriter.BaseStream;
        XmlizedString = UTF8ByteArrayToString(memoryStream.ToArray());
        return XmlizedString;
    }

    // Here we Deserialize it back into its original form
    private object DeserializeObject(string pXmlizedString)
    {
        // The string is encoded to UTF-8 bytes, and XmlSerializer reads them straight from the
        // memory stream.
        XmlSerializer xs = new XmlSerializer(typeof(UserData));
        MemoryStream memoryStream = new MemoryStream(StringToUTF8ByteArray(pXmlizedString));
        XmlTextWriter xmlTextWriter = new XmlTextWriter(memoryStream, Encoding.UTF8);
        return xs.Deserialize(memoryStream);
    }

    // Finally our save and load methods for the file itself
    private void CreateXML()
    {

        FileInfo fi = null; 
        StreamWriter sw;
        // CurrentSave 1 selects the first file and 2 selects the second.
        if (CurrentSave == 1)
        {
            fi = new FileInfo(_FileLocation + "\\" + _FileName);
        }
        else if (CurrentSave == 2)
        {

            fi = new FileInfo(_FileLocation + "\\" + _SecondFileName);
        }



        // An existing file is deleted and recreated, so each save fully replaces the earlier
        // contents.
        if (!fi.Exists)
        {
            sw = fi.CreateText();
        }
        else
        {
            fi.Delete();
            sw = fi.CreateText();;
        }



        sw.Write(_data);
        sw.Close();

        // LastSave is recorded only after the write and close finish, so the next start loads the
        // file that was just written.
        LastSuccessfulSave = CurrentSave;

        PlayerPrefs.SetInt("LastSave", LastSuccessfulSave);
        PlayerPrefs.SetInt("CurrentSave", CurrentSave);
    }

    private void LoadXML()
    {

        StreamReader r = null;

        // The file is chosen by LastSuccessfulSave, not CurrentSave, so a load reads the file that
        // was last saved.
        if (LastSuccessfulSave == 1)
        {
            r = File.OpenText(_FileLocation + "\\" + _FileName);
        }
        else if (LastSuccessfulSave == 2)
        {
            r = File.OpenText(_FileLocation + "\\" + _SecondFileName);
        }

        if (r == null)
        {
            _data = string.Empty;
            return;
        }

        string _info = r.ReadToEnd();


        r.Close();

        _data = _info;
    }
    #endregion



    #region Show Save

    /// <summary>
    /// Shows the save indicator for one second. Clearing IsSaving at the end is what lets the next
    /// SaveTC run.
    /// </summary>
    public IEnumerator ShowSavePanel()
    {
        SaveImage.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        IsSaving = false;
        SaveImage.SetActive(false);
    }


    #endregion


}
