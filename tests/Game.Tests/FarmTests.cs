/*
 * Drives the whole game from the main menu through the Play harness and checks the farm by its
 * screen dump, scene list, player prefs, save files and component fields. Each test starts a new
 * farm, finishes the tutorial, buys buildings through the shop and moves time on with frames,
 * seconds or engine steps. Continue restarts the game and loads whichever save the menu picks.
 * Dispose deletes both save slots, so every test begins without a save.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The farm from the main menu: first play, the tick, saves, weather, options, Steam stats, leaving.</summary>
	public class FarmTests : IDisposable
	{
		/// <summary>
		/// One harness per test object, and xUnit makes a new object for every test, so each test
		/// starts its own game.
		/// </summary>
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
			// File.Delete does nothing for a missing file, so a test that wrote one slot or none
			// still cleans up.
			File.Delete(play.SaveFile(1));
			File.Delete(play.SaveFile(2));
		}

		string Screen()
		{
			return play.Do("screen");
		}

		void Continue()
		{
			// The 90 frames give the loaded farm time to finish loading and raise its popups
			// before the test reads the screen.
			play.Restart();
			play.Do("click Canvas/ContinueButton");
			play.Frames(90);
		}

		/// <summary>Buys a production building from the shop: its ghost appears mid-screen (after a pan of the
		/// camera with the shop closed, for the next one), the placement checkers look it over, then Buy.</summary>
		void Place(string name, bool pan = false)
		{
			// The pan frees the middle for the next ghost. The shop is closed first and given 15
			// frames, then a drag from right of centre to centre moves the view.
			if (pan)
			{
				play.Do("click Canvas/ShopPanel/ExitButton");
				play.Frames(15);
				play.Do("drag 1440 540 960 540");
			}
			// ShopButton toggles the panel, so it is clicked only while the shop is closed; the
			// production tab is opened the same way, only if it is hidden.
			if (!play.Find("Canvas/ShopPanel").activeSelf)
			{
				play.Do("click Canvas/ShopButton");
			}
			if (!play.Find("Canvas/ShopPanel/Production").activeSelf)
			{
				play.Do("click Canvas/ShopPanel/Main/ProductionButton");
			}
			play.Do("click Canvas/ShopPanel/Production/" + name);
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
		}

		/// <summary>Frames of game time a second long (the fixed steps still run every 0.02 s, a third of a second
		/// a frame at most).</summary>
		[Fact]
		public void FirstPlayStartsTheDefaultFarmWithTheTutorialAndContinueLoadsIt()
		{
			play.NewFarm();

			Assert.Equal(new[] { "Farm", "FarmBorder0", "AIScene" }, Enumerable.Range(0, SceneManager.sceneCount).Select(i => SceneManager.GetSceneAt(i).name));
			string screen = Screen();
			Assert.Contains("text   Canvas/Counters/Cash: $1,000", screen);
			Assert.Contains("text   Canvas/TutorialPopup/Title: Welcome to the farm!", screen);
			Assert.Contains("Description: Welcome to your very own chicken farm!", screen);
			Assert.Equal(0, play.Get<FarmBoundsHandler>("FarmBounds").CurrentFarmLevel);
			Assert.True(play.Get<MissionsHandler>("MissionsHandler").Tiers[0].Unlocked);
			Assert.False(play.Get<MissionsHandler>("MissionsHandler").Tiers[1].Unlocked);
			Assert.True(play.Get<GameController>("GameController").finishedLoading);
			Assert.Equal(1, PlayerPrefs.GetInt("FirstPlay"));

			play.FinishTutorial();
			Assert.False(play.Find("Canvas/TutorialPopup").activeSelf);
			// Cash is $1,000 at the start and $850 in the save below, and the feeder is the only
			// purchase between them.
			Place("Feeder");
			Play.Seconds(9);
			// The save is called directly because 9 seconds is short of the auto-save that the
			// save test reaches with 61 seconds.
			play.Do("call SaveLoadHandler:SaveLoadHandler.Save");

			// The loaded cash shows as soon as the save is loaded, with no count from $0.
			play.Restart();
			play.Do("click Canvas/ContinueButton");
			GameController loaded = play.Get<GameController>("GameController");
			// Up to 60 single frames, stopping as soon as finishedLoading is true, so the cash is
			// read on the first loaded frame.
			for (int i = 0; i < 60 && !loaded.finishedLoading; i++)
			{
				play.Frames(1);
			}
			Assert.Contains("text   Canvas/Counters/Cash: $850", Screen());
			// After 90 more frames the cash still reads $850 and food reads 10, and the finished
			// tutorial does not come back.
			play.Frames(90);
			screen = Screen();
			Assert.Contains("text   Canvas/Counters/Cash: $850", screen);
			Assert.Contains("text   Canvas/Counters/Food: 10", screen);
			Assert.DoesNotContain("TutorialPopup", screen);
			Assert.NotNull(play.Find("Feeder(Clone)"));
		}

		[Fact]
		public void TheTickDrainsBuildingsAndTheTotalsCountersAndBarsFollow()
		{
			play.NewFarm();
			play.FinishTutorial();
			Place("Feeder");
			// The pan keeps the trough from landing on the feeder.
			Place("WaterTrough", true);
			GameController game = play.Get<GameController>("GameController");
			Assert.Contains("text   Canvas/Counters/Food: 10", Screen());
			Assert.Contains("text   Canvas/Counters/Water: 10", Screen());
			Assert.Equal(0, game.CurrentUnhappiness);

			// One step of 30 leaves the feeder at 9 of its 10 food; ten more steps of 31 (310
			// seconds in all) bring it to 0.
			EngineLoop.Step(30f);
			Assert.Equal(9, game.Buildings[0].Gives[0].UsedAmount);
			for (int i = 0; i < 10; i++)
			{
				EngineLoop.Step(31f);
			}

			Assert.Equal(0, game.Buildings[0].Gives[0].UsedAmount);
			// With both buildings empty, unhappiness is 10, overall happiness is -10, the bar
			// reads 0.1 and the feeder's alert canvas turns on.
			Assert.Equal(2, game.EmptyResourceBuildings);
			Assert.Equal(10, game.CurrentUnhappiness);
			Assert.Equal(-10, game.CurrentOverallHappiness);
			Assert.Contains("bar    Canvas/Counters/UnhappinessBar: 0.1", Screen());
			Assert.True(play.Find("Feeder(Clone)/AlertCanvas").activeSelf);
		}

		[Fact]
		public void SavesTakeTurnsAndContinueLoadsTheNewestOrFallsBackWithOfflineEarnings()
		{
			play.NewFarm();
			play.FinishTutorial();
			Place("Feeder");
			// The 61 seconds pass the first auto-save. It writes slot 1 and marks it as LastSave,
			// and the next save, after the trough, goes to slot 2.
			Play.Seconds(61);
			Assert.True(File.Exists(play.SaveFile(1)));
			Assert.False(File.Exists(play.SaveFile(2)));
			Assert.Equal(1, PlayerPrefs.GetInt("LastSave"));
			Place("WaterTrough", true);
			Play.Seconds(61);
			Assert.True(File.Exists(play.SaveFile(2)));
			Assert.Equal(2, PlayerPrefs.GetInt("LastSave"));
			// The feeder moves to the last slot of the newest file, and is loaded from there.
			XDocument moved = XDocument.Load(play.SaveFile(2));
			// buildingsData holds one element per building slot, each with an ID. The feeder's
			// element is copied over the last slot with that slot's index as its ID, and the first
			// slot's ID becomes -1. The load must therefore place it by ID and not by position:
			// with 10 slots the feeder ends in Buildings[9].
			XElement[] slots = moved.Descendants("buildingsData").Single().Elements().ToArray();
			XElement last = new XElement(slots[0]);
			last.Element("ID").Value = (slots.Length - 1).ToString();
			slots[^1].ReplaceWith(last);
			slots[0].Element("ID").Value = "-1";
			moved.Save(play.SaveFile(2));

			Continue();
			// $700 is $1,000 less the feeder and the trough, so the newest slot was the one
			// loaded.
			Assert.Contains("text   Canvas/Counters/Cash: $700", Screen());
			Assert.Equal("Feeder", play.Get<GameController>("GameController").Buildings[slots.Length - 1].Name);
			Assert.NotNull(play.Find("Feeder(Clone)"));

			// The newest file breaks; the other one is two hours old.
			File.WriteAllText(play.SaveFile(2), "<UserData />");
			string first = File.ReadAllText(play.SaveFile(1));
			// timeOfSave holds DateTime.ToBinary ticks. The number between the tag and the next
			// '<' is swapped for a time two hours back, and the rest of slot 1 stays as saved.
			long saved = long.Parse(first.Split("<timeOfSave>")[1].Split("<")[0]);
			File.WriteAllText(play.SaveFile(1), first.Replace("<timeOfSave>" + saved + "<", "<timeOfSave>" + DateTime.Now.AddHours(-2).ToBinary() + "<"));
			// Slot 2 no longer holds a full save, so Continue falls back to slot 1. That gives
			// $850 and the offline popup for two hours.
			Continue();

			string screen = Screen();
			Assert.Contains("text   Canvas/Counters/Cash: $850", screen);
			Assert.Contains("text   Canvas/AlertPopup/Name: Offline Earnings!", screen);
			Assert.Contains("You were offline for 2 hours, offline generation is capped at 3 hours.", screen);
			// Offline draining stops at 1 without a drone (and the tick may have taken that one since).
			Assert.InRange(play.Get<GameController>("GameController").Buildings[0].Gives[0].UsedAmount, 0, 1);

			// An empty newest file (cut off between delete and write) or a truncated one falls back the same way.
			foreach (string broken in new[] { "", first.Substring(0, first.Length / 2) })
			{
				// The empty text and the first half of slot 1's text each replace slot 2 in turn,
				// and slot 1 still loads both times.
				File.WriteAllText(play.SaveFile(2), broken);
				Continue();
				Assert.Contains("text   Canvas/Counters/Cash: $850", Screen());
			}
		}

		[Fact]
		public void DayTurnsToNightAndBackCountingDaysWithNewForecasts()
		{
			// Seeding Unity's random generator makes its draws repeat from run to run.
			UnityEngine.Random.InitState(3);
			play.NewFarm();
			WeatherHandler weather = play.Get<WeatherHandler>("WeatherHandler");
			// Day still holds at 239 seconds and night has begun by 241.
			EngineLoop.Step(239f);
			Assert.Equal(WeatherTimeOfDayProperties.Time.Day, weather.AllWeather[weather.CurrentWeather].TimeOfDay);
			EngineLoop.Step(2f);
			Assert.Equal(WeatherTimeOfDayProperties.Time.Night, weather.AllWeather[weather.CurrentWeather].TimeOfDay);
			// LightA takes the colour of the period now running, index 1 in AllWeather.
			Assert.Equal((Vector4)weather.AllWeather[1].LightColor, Shader.GlobalVectors["LightA"]);

			bool rained = false;
			// Each pass moves the farm 360 seconds on and samples the forecast once; ten passes
			// count ten days.
			for (int day = 1; day <= 10; day++)
			{
				EngineLoop.Step(120f);
				EngineLoop.Step(240f);
				rained |= weather.CurrentForecast == WeatherProperties.Forecast.Raining;
			}
			Assert.Equal(10, play.Get<GameController>("GameController").TotalDays);
			Assert.True(rained);
			play.FinishTutorial();
			play.Do("click Canvas/FarmInfoButton");
			// The farm-info panel shows the same count as TotalDays.
			Assert.Contains("text   Canvas/FarmInfoPanel/Days: Day 10", Screen());
		}

		[Fact]
		public void OptionsTogglesWriteTheirPrefsAndFlagsAndShowThemNextTime()
		{
			play.NewFarm();
			play.Do("click Canvas/OptionsButton");
			// Each toggle starts off on a new farm. One click turns it on, writes 1 to its pref
			// and sets its flag, and the shadow toggle also sets the shadow distance to 200.
			play.Do("toggle Canvas/OptionsPanel/ShadowToggle");
			play.Do("toggle Canvas/OptionsPanel/HatchSkipToggle");
			play.Do("toggle Canvas/OptionsPanel/DeletionSkipToggle");

			GameController game = play.Get<GameController>("GameController");
			Assert.Equal(1, PlayerPrefs.GetInt("ShadowsOn"));
			Assert.Equal(200f, QualitySettings.shadowDistance);
			Assert.Equal(1, PlayerPrefs.GetInt("HatchSkip"));
			Assert.True(game.SkipHatchAnims);
			Assert.Equal(1, PlayerPrefs.GetInt("DeleteSkip"));
			Assert.True(game.SkipDeleteMessages);

			// Prefs outlive the restart, so a second new farm starts with both skip flags on and
			// every toggle showing on.
			play.Restart();
			play.NewFarm();
			game = play.Get<GameController>("GameController");
			Assert.True(game.SkipHatchAnims && game.SkipDeleteMessages);
			play.Do("click Canvas/OptionsButton");
			string screen = Screen();
			Assert.Contains("toggle Canvas/OptionsPanel/ShadowToggle: on", screen);
			Assert.Contains("toggle Canvas/OptionsPanel/HatchSkipToggle: on", screen);
			Assert.Contains("toggle Canvas/OptionsPanel/DeletionSkipToggle: on", screen);

			// Turning a toggle off writes 0 and clears its flag at once, with no restart.
			play.Do("toggle Canvas/OptionsPanel/HatchSkipToggle");
			Assert.Equal(0, PlayerPrefs.GetInt("HatchSkip"));
			Assert.False(game.SkipHatchAnims);
		}

		[Fact]
		public void TheSteamStandInReceivesTheFarmsStats()
		{
			play.NewFarm();
			play.FinishTutorial();
			Place("Feeder");
			SteamAchievementHelper steam = SteamAchievementHelper.Instance;
			// With one feeder placed, happiness reads 0 and spare resources read 10, the same as
			// the Food counter.
			Assert.Equal(0, steam.Stats["HAPPINESS"]);
			Assert.Equal(10, steam.Stats["SPARE_RESOURCES"]);
			Play.Seconds(9);
			play.Do("call SaveLoadHandler:SaveLoadHandler.Save");

			// The loaded farm sends its stats again, so the static Instance shows the same values
			// after Continue.
			Continue();
			Assert.Equal(0, SteamAchievementHelper.Instance.Stats["FARM_LEVEL"]);
			Assert.Equal(10, SteamAchievementHelper.Instance.Stats["SPARE_RESOURCES"]);
		}

		[Fact]
		public void LeavingSavesFirstThenOpensTheTrainingCentreAndExitSavesAndQuitsStoringTheStatsOnce()
		{
			play.NewFarm();
			play.FinishTutorial();
			Place("Feeder");
			Play.Seconds(9);
			// The save file exists right after the click, before any frame runs, so leaving saves
			// first; the scene change needs the 50 frames that follow.
			play.Do("click Canvas/TrainingCentreButton");
			Assert.True(File.Exists(play.SaveFile(1)));
			play.Frames(50);
			Assert.Equal("TrainingCenterScene", SceneManager.GetSceneAt(0).name);

			// Slot 1 holds the last save, so the save made on exit goes to slot 2.
			Continue();
			Play.Seconds(9);
			// Standard error is captured so the stats-stored lines can be counted, and the finally
			// puts it back even if a click throws.
			StringWriter log = new StringWriter();
			TextWriter error = Console.Error;
			Console.SetError(log);
			try
			{
				play.Do("click Canvas/OptionsButton");
				play.Do("click Canvas/OptionsPanel/ExitButton");
				play.Frames(20);
			}
			finally
			{
				Console.SetError(error);
			}
			Assert.True(File.Exists(play.SaveFile(2)));
			Assert.Equal(2, PlayerPrefs.GetInt("LastSave"));
			Assert.True(EngineLoop.QuitRequested);
			// Exactly one line may mention storing Steam stats, so saving and quitting store them
			// only once between them.
			Assert.Single(log.ToString().Split('\n'), line => line.Contains("Steam stats stored"));
		}
	}
}
