/*
 * Tests two managers with no scene loaded: the missions handler's ready, turn-in and unlock rules,
 * and the weather handler's day and night cycle. Each component is added to an inactive GameObject
 * so the test can fill its fields first. The object is then activated and the first-play setup
 * runs. EngineLoop.Reset in the constructor and in Dispose gives each test a fresh loop, and
 * Frames steps it a given number of plain frames.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The rules of the farm's managers: missions and the weather's day.</summary>
	public class ManagerRulesTests : IDisposable
	{
		// Only the counters, cash and day count are used: GameController is not started.
		readonly GameController game;

		/// <summary>
		/// AddComponent on an inactive object holds back Awake until the object is activated.
		/// </summary>
		static GameObject Unstarted(string name)
		{
			GameObject go = new GameObject(name);
			go.SetActive(false);
			return go;
		}

		public ManagerRulesTests()
		{
			EngineLoop.Reset();
			game = Unstarted("GameController").AddComponent<GameController>();
		}

		public void Dispose()
		{
			EngineLoop.Reset();
		}

		static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EngineLoop.Step();
			}
		}

		/// <summary>
		/// UnlockID points at the mission before, so turning in one mission opens the next; mission
		/// 0 gets -1. Every mission pays $100 cash.
		/// </summary>
		static Mission EggMission(int id, int tier, int eggs, bool unlocked)
		{
			return new Mission
			{
				ID = id, Name = "Sell " + eggs + " eggs", Tier = tier, Unlocked = unlocked, UnlockID = id - 1,
				Requirements = new MissionRequirements { Type = MissionRequirements.MissionType.EggsSold, NeededAmount = eggs },
				Rewards = new MissionRewards { Type = MissionRewards.RewardType.Cash, CashReward = 100 }
			};
		}

		[Fact]
		public void MetMissionBecomesReadyPaysOnceAndUnlocksTheNext()
		{
			// The handler gets a static AudioManager with a UI source and one UI sound.
			AudioManager.instance = Unstarted("Audio").AddComponent<AudioManager>();
			AudioManager.instance.UIAudioSource = AudioManager.instance.gameObject.AddComponent<AudioSource>();
			AudioManager.instance.UISounds = new[] { new AudioClass() };
			GameObject holder = Unstarted("Missions");
			MissionsHandler missions = holder.AddComponent<MissionsHandler>();
			missions.gameController = game;
			missions.MissionsText = new GameObject("MissionsText").AddComponent<TextMeshProUGUI>();
			// Missions 0 and 1 are in tier 0 and mission 2 in tier 1; only 0 and 2 start unlocked.
			missions.AllMissions = new List<Mission> { EggMission(0, 0, 5, true), EggMission(1, 0, 10, false), EggMission(2, 1, 1, true) };
			missions.Tiers = new[] { new Tier { TierNumber = 0, ReadyUI = Unstarted("Ready0") }, new Tier { TierNumber = 1, ReadyUI = Unstarted("Ready1") } };
			holder.SetActive(true);
			missions.FirstPlaySetUp();

			// Selling 5 eggs meets mission 0 (needs 5) and mission 2 (needs 1), but not mission 1
			// (needs 10).
			game.TotalEggsSold = 5;
			Frames(20);
			Assert.True(missions.AllMissions[0].Ready);
			Assert.True(missions.MissionSaves[0].Ready);
			Assert.True(missions.Tiers[0].ReadyUI.activeSelf);
			// Tier 1 is met as well but not open yet.
			Assert.False(missions.AllMissions[2].Ready);

			// Completing twice pays $100 once and counts one mission. It also opens mission 1,
			// which with 5 of 10 eggs is not Ready.
			missions.CompleteMission(0);
			missions.CompleteMission(0);
			Assert.Equal(100, game.CurrentCash);
			Assert.Equal(1, missions.CompletedMissionAmount);
			Assert.True(missions.MissionSaves[0].Completed);
			Assert.False(missions.AllMissions[0].Ready);
			Assert.True(missions.AllMissions[1].Unlocked);
			Assert.True(missions.MissionSaves[1].Unlocked);
			Assert.False(missions.AllMissions[1].Ready);
			Assert.False(missions.Tiers[0].ReadyUI.activeSelf);

			// Opening tier 1 makes mission 2 Ready at once, with no frame run.
			missions.UnlockTier(1);
			Assert.True(missions.AllMissions[2].Ready);
		}

		[Fact]
		public void WeatherTurnsDayToNightAndCountsADay()
		{
			GameObject sky = Unstarted("Weather");
			WeatherHandler weather = sky.AddComponent<WeatherHandler>();
			weather.gameController = game;
			weather.AllWeather = new[]
			{
				new WeatherTimeOfDayProperties { TimeOfDay = WeatherTimeOfDayProperties.Time.Day, Duration = 1, LightColor = Color.white },
				new WeatherTimeOfDayProperties { TimeOfDay = WeatherTimeOfDayProperties.Time.Night, Duration = 1, LightColor = Color.black }
			};
			// A single Sunny forecast with chance 1 means every draw gives the same forecast.
			weather.Forecasts = new[] { new WeatherProperties { forecast = WeatherProperties.Forecast.Sunny, Chance = 1 } };
			sky.SetActive(true);
			weather.FirstPlaySetup();

			// Both periods have Duration 1. After 20 frames the day still runs; after 40 it is
			// night, LightA is black, LightB is the white of the day before, and no day is counted
			// yet.
			Frames(20);
			Assert.Equal(0, weather.CurrentWeather);
			Frames(20);
			Assert.Equal(WeatherTimeOfDayProperties.Time.Night, weather.AllWeather[weather.CurrentWeather].TimeOfDay);
			Assert.Equal((Vector4)Color.black, Shader.GlobalVectors["LightA"]);
			Assert.Equal((Vector4)Color.white, Shader.GlobalVectors["LightB"]);
			Assert.Equal(0, game.TotalDays);

			// 40 more frames bring day back, and only that turn from night to day counts the day.
			Frames(40);
			Assert.Equal(0, weather.CurrentWeather);
			Assert.Equal(1, game.TotalDays);
			Assert.Equal((Vector4)Color.white, Shader.GlobalVectors["LightA"]);
		}
	}
}
