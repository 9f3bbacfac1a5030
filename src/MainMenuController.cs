/*
 * Runs the main menu. On Start it writes default settings into PlayerPrefs and looks for a save
 * file. It shows either New Game or Continue, then loads the stored volumes and toggle states into
 * the sliders, toggles and audio sources. The button handlers write to PlayerPrefs and load scene
 * index 2 asynchronously. Starting a new game only resets two PlayerPrefs flags; it does not touch
 * the save file.
 */
using System.IO;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
	public bool SavePresent;

	public Button NewGameButton;

	public Button ContinueButton;

	public GameObject NewGameWarningPanel;

	public GameObject ExitWarningPanel;

	public GameObject LoadingPanel;

	[FoldoutGroup("Options Menu", 0)]
	public Slider MusicSlider;

	[FoldoutGroup("Options Menu", 0)]
	public Slider UISlider;

	[FoldoutGroup("Options Menu", 0)]
	public Slider SoundEffectSlider;

	[FoldoutGroup("Options Menu", 0)]
	public Toggle ShadowToggle;

	[FoldoutGroup("Options Menu", 0)]
	public Toggle AnalyticsToggle;

	[FoldoutGroup("Options Menu", 0)]
	public GameObject OptionsPanelObject;

	public AudioSource MusicAudioSource;

	public AudioSource ChookAudioSource;

	public AudioSource UIAudioSource;

	public AudioListener mainListener;

	private float MusicVolume;

	private float SpacialSoundVolume;

	private float UISoundVolume;

	private string _FileLocation;

	private string _FileName;

	public bool LoadingScene;

	private void Start()
	{
		// Analytics defaults to on and shadows to off, and only when no value is stored yet.
		if (!PlayerPrefs.HasKey("Analytics"))
		{
			PlayerPrefs.SetInt("Analytics", 1);
		}
		if (!PlayerPrefs.HasKey("ShadowsOn"))
		{
			PlayerPrefs.SetInt("ShadowsOn", 0);
		}
		_FileLocation = Application.persistentDataPath;
		// The OS user name is part of the file name, so each account on the machine has its own
		// save path.
		_FileName = "SaveData" + System.Environment.UserName + ".xml";
		SavePresent = CheckForSave();
		// Exactly one of the two buttons is visible, depending on whether the save file exists.
		NewGameButton.gameObject.SetActive(!SavePresent);
		ContinueButton.gameObject.SetActive(SavePresent);
		SetSliders();
	}

	public void PressedNewGame()
	{
		UIAudioSource.Play();
		SetupNewSave();
		LoadScene();
	}

	/// <summary>
	/// Does the same as PressedNewGame, but without playing the UI click.
	/// </summary>
	public void OverridingSave()
	{
		SetupNewSave();
		LoadScene();
	}

	public void CancelNewGame()
	{
		NewGameWarningPanel.SetActive(false);
		UIAudioSource.Play();
	}

	public void LoadScene()
	{
		// Only the first call starts the load. LoadingScene is never cleared here, so later calls
		// do nothing.
		if (!LoadingScene)
		{
			LoadingPanel.SetActive(true);
			MusicAudioSource.enabled = false;
			ChookAudioSource.enabled = false;
			SceneManager.LoadSceneAsync(2);
			LoadingScene = true;
		}
	}

	public void ShowResetWarning()
	{
		NewGameWarningPanel.SetActive(true);
	}

	public void HideResetWarning()
	{
		NewGameWarningPanel.SetActive(false);
	}

	/// <summary>
	/// Resets the flags and switches the menu to show New Game. The file on disk is left as it is
	/// and SavePresent is not updated, so on the next Start CheckForSave decides the buttons again.
	/// </summary>
	public void AcceptReset()
	{
		SetupNewSave();
		HideResetWarning();
		HideOptions();
		NewGameButton.gameObject.SetActive(true);
		ContinueButton.gameObject.SetActive(false);
	}

	public void ShowExitPanel()
	{
		ExitWarningPanel.SetActive(true);
	}

	public void HideExitPanel()
	{
		ExitWarningPanel.SetActive(false);
	}

	public void Exit()
	{
		Application.Quit();
	}

	public bool CheckForSave()
	{
		// Builds the path by joining the folder and file name with a backslash.
		return File.Exists(_FileLocation + "\\" + _FileName);
	}

	public void SetupNewSave()
	{
		PlayerPrefs.SetInt("FirstLoad", 0);
		PlayerPrefs.SetInt("FirstPlay", 0);
	}

	/// <summary>
	/// The sliders are refreshed before the panel opens, so it shows the values stored in
	/// PlayerPrefs.
	/// </summary>
	public void ToggleOptions()
	{
		UIAudioSource.Play();
		if (OptionsPanelObject.activeSelf)
		{
			OptionsPanelObject.SetActive(false);
			return;
		}
		SetSliders();
		OptionsPanelObject.SetActive(true);
	}

	public void HideOptions()
	{
		UIAudioSource.Play();
		OptionsPanelObject.SetActive(false);
	}

	/// <summary>
	/// Reads the toggle's new state. A shadow distance of 200 turns shadows on, and 0 turns them
	/// off.
	/// </summary>
	public void ToggleShadows()
	{
		UIAudioSource.Play();
		if (ShadowToggle.isOn)
		{
			PlayerPrefs.SetInt("ShadowsOn", 1);
			QualitySettings.shadowDistance = 200f;
		}
		else
		{
			PlayerPrefs.SetInt("ShadowsOn", 0);
			QualitySettings.shadowDistance = 0f;
		}
	}

	public void ToggleAnalytics()
	{
		UIAudioSource.Play();
		if (AnalyticsToggle.isOn)
		{
			PlayerPrefs.SetInt("Analytics", 1);
		}
		else
		{
			PlayerPrefs.SetInt("Analytics", 0);
		}
	}

	/// <summary>
	/// Writes defaults of 1 for UI, 1 for sound effects and 0.5 for music when a key is missing. It
	/// then pushes each stored value into both its slider and its audio source. The shadow setting
	/// is only reflected on the toggle here; QualitySettings is not changed.
	/// </summary>
	public void SetSliders()
	{
		if (!PlayerPrefs.HasKey("UIVol"))
		{
			PlayerPrefs.SetFloat("UIVol", 1f);
		}
		UISoundVolume = PlayerPrefs.GetFloat("UIVol");
		if (!PlayerPrefs.HasKey("SEVol"))
		{
			PlayerPrefs.SetFloat("SEVol", 1f);
		}
		SpacialSoundVolume = PlayerPrefs.GetFloat("SEVol");
		if (!PlayerPrefs.HasKey("MusicVol"))
		{
			PlayerPrefs.SetFloat("MusicVol", 0.5f);
		}
		MusicVolume = PlayerPrefs.GetFloat("MusicVol");
		if (PlayerPrefs.GetInt("ShadowsOn") == 1)
		{
			ShadowToggle.isOn = true;
		}
		else
		{
			ShadowToggle.isOn = false;
		}
		if (!PlayerPrefs.HasKey("Analytics"))
		{
			PlayerPrefs.SetInt("Analytics", 1);
		}
		if (PlayerPrefs.GetInt("Analytics") == 1)
		{
			AnalyticsToggle.isOn = true;
		}
		else
		{
			AnalyticsToggle.isOn = false;
		}
		UISlider.value = UISoundVolume;
		SoundEffectSlider.value = SpacialSoundVolume;
		MusicSlider.value = MusicVolume;
		UIAudioSource.volume = UISoundVolume;
		ChookAudioSource.volume = SpacialSoundVolume;
		MusicAudioSource.volume = MusicVolume;
	}

	/// <summary>
	/// Each of the three volume handlers copies its slider's value into its field, PlayerPrefs and
	/// audio source, so the value is kept for the next session.
	/// </summary>
	public void ChangeVolumeUI()
	{
		UISoundVolume = UISlider.value;
		PlayerPrefs.SetFloat("UIVol", UISoundVolume);
		UIAudioSource.volume = UISoundVolume;
	}

	public void ChangeVolumeSoundEffect()
	{
		SpacialSoundVolume = SoundEffectSlider.value;
		PlayerPrefs.SetFloat("SEVol", SpacialSoundVolume);
		ChookAudioSource.volume = SpacialSoundVolume;
	}

	public void ChangeVolumeMusic()
	{
		MusicVolume = MusicSlider.value;
		PlayerPrefs.SetFloat("MusicVol", MusicVolume);
		MusicAudioSource.volume = MusicVolume;
	}
}
