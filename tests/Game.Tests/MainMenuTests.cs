/*
 * Checks the main menu on its own: which start button shows, and how New Game and Overwrite clear
 * the first-run flags and load the farm once. It also covers Reset, options kept in player prefs
 * across starts, and the exit panel. A save is faked by writing a bare UserData document where the
 * menu looks. A sceneLoaded handler counts farm loads and records the two flags as they are when
 * the farm arrives. Restart brings the menu up again so it reads the prefs and the save afresh.
 */
using System;
using System.IO;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class MainMenuTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		void WriteSave()
		{
			// Only the file's presence matters to the menu, so its content is a bare root element.
			File.WriteAllText(play.DataPath + "\\" + "SaveData" + Environment.UserName + ".xml", "<UserData />");
		}

		int farmLoads;

		/// <summary>FirstLoad and FirstPlay as the farm found them when it loaded (its start then moves them on).</summary>
		string flagsAtFarm;

		void CountFarmLoads()
		{
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				if (scene.name == Scenes.Farm)
				{
					farmLoads++;
					flagsAtFarm = PlayerPrefs.GetInt("FirstLoad") + "," + PlayerPrefs.GetInt("FirstPlay");
				}
			};
		}

		[Fact]
		public void StartShowsNewGameOrContinueBySaveAndSetsDefaultPrefs()
		{
			Assert.True(play.Find("Canvas/NewGameButton").activeSelf);
			Assert.False(play.Find("Canvas/ContinueButton").activeSelf);
			// A first start writes the default prefs: analytics on, shadows off.
			Assert.Equal(1, PlayerPrefs.GetInt("Analytics"));
			Assert.Equal(0, PlayerPrefs.GetInt("ShadowsOn"));

			WriteSave();
			play.Restart();
			Assert.False(play.Find("Canvas/NewGameButton").activeSelf);
			Assert.True(play.Find("Canvas/ContinueButton").activeSelf);
		}

		[Fact]
		public void NewGameClearsFlagsAndLoadsTheFarmOnce()
		{
			CountFarmLoads();
			PlayerPrefs.SetInt("FirstLoad", 1);
			PlayerPrefs.SetInt("FirstPlay", 1);
			PlayerPrefs.SetInt("FirstPlay", 1);

			play.Do("click Canvas/NewGameButton");
			// The second click must not load the farm again, so farmLoads ends at 1.
			play.Do("click Canvas/NewGameButton");
			play.Frames(3);

			Assert.Equal("0,0", flagsAtFarm);
			Assert.Equal(1, farmLoads);
		}

		[Fact]
		public void OverwritingTheSaveStartsAFreshFarm()
		{
			WriteSave();
			play.Restart();
			CountFarmLoads();
			PlayerPrefs.SetInt("FirstLoad", 1);
			PlayerPrefs.SetInt("FirstPlay", 1);

			play.Do("click Canvas/OptionsButton");
			play.Do("click Canvas/OptionsPanel/ResetButton");
			// Overwrite on the warning panel starts a new farm with both flags cleared, the same
			// as New Game.
			play.Do("click Canvas/NewGameWarningPanel/OverwriteButton");
			play.Frames(3);

			Assert.Equal("0,0", flagsAtFarm);
			Assert.Equal(1, farmLoads);
		}

		[Fact]
		public void ResetClearsFlagsAndShowsNewGame()
		{
			WriteSave();
			play.Restart();
			PlayerPrefs.SetInt("FirstLoad", 1);

			play.Do("click Canvas/OptionsButton");
			play.Do("click Canvas/OptionsPanel/ResetButton");
			Assert.True(play.Find("Canvas/NewGameWarningPanel").activeSelf);
			// The panel's Reset clears FirstLoad and closes both panels, leaving New Game showing
			// and Continue hidden.
			play.Do("click Canvas/NewGameWarningPanel/ResetButton");

			Assert.Equal(0, PlayerPrefs.GetInt("FirstLoad"));
			Assert.False(play.Find("Canvas/NewGameWarningPanel").activeSelf);
			Assert.False(play.Find("Canvas/OptionsPanel").activeSelf);
			Assert.True(play.Find("Canvas/NewGameButton").activeSelf);
			Assert.False(play.Find("Canvas/ContinueButton").activeSelf);
		}

		[Fact]
		public void OptionsAreKeptInPrefsAcrossStarts()
		{
			play.Do("click Canvas/OptionsButton");
			Assert.True(play.Find("Canvas/OptionsPanel").activeSelf);
			play.Do("toggle Canvas/OptionsPanel/ShadowToggle");
			play.Do("toggle Canvas/OptionsPanel/AnalyticsToggle");
			// Each slider sets its volume. Music drives Audio/Music at once and is kept as
			// MusicVol, and sound effects drive Audio/Chooks.
			play.Do("slide Canvas/OptionsPanel/MusicSlider 0.2");
			play.Do("slide Canvas/OptionsPanel/UISlider 0.3");
			play.Do("slide Canvas/OptionsPanel/SoundEffectSlider 0.4");

			Assert.Equal(1, PlayerPrefs.GetInt("ShadowsOn"));
			Assert.Equal(200f, QualitySettings.shadowDistance);
			Assert.Equal(0, PlayerPrefs.GetInt("Analytics"));
			Assert.Equal(0.2f, play.Find("Audio/Music").GetComponent<AudioSource>().volume);
			play.Do("click Canvas/OptionsPanel/CloseButton");
			Assert.False(play.Find("Canvas/OptionsPanel").activeSelf);

			play.Restart();
			play.Do("click Canvas/OptionsButton");
			// After Restart the controls and audio sources are set again from the prefs.
			Assert.True(play.Find("Canvas/OptionsPanel/ShadowToggle").GetComponent<UnityEngine.UI.Toggle>().isOn);
			Assert.Equal(0.3f, play.Find("Canvas/OptionsPanel/UISlider").GetComponent<UnityEngine.UI.Slider>().value);
			Assert.Equal(0.4f, play.Find("Audio/Chooks").GetComponent<AudioSource>().volume);
			Assert.Equal(0.2f, PlayerPrefs.GetFloat("MusicVol"));
		}

		[Fact]
		public void ExitPanelShowsHidesAndQuits()
		{
			play.Do("click Canvas/ExitButton");
			Assert.True(play.Find("Canvas/ExitWarningPanel").activeSelf);
			play.Do("click Canvas/ExitWarningPanel/NoButton");
			Assert.False(play.Find("Canvas/ExitWarningPanel").activeSelf);
			play.Do("click Canvas/ExitButton");
			play.Do("click Canvas/ExitWarningPanel/YesButton");
			Assert.True(EngineLoop.QuitRequested);
		}
	}
}
