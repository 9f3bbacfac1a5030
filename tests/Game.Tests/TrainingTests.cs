/*
 * Runs the training centre end to end through the Play harness. Each test builds a new farm with
 * chosen chickens and cash, enters the centre, recruits racers, then trains, feeds, picks races or
 * runs them, checking UI text, centre state and the loaded scene. The helpers are used in order:
 * EnterTrainingCentre opens the centre, Recruit fills racer slots from farm chickens, and
 * ChooseRace puts recruited racers into race slots. Races become repeatable by seeding
 * UnityEngine.Random before Start and are driven by stepping frames while TapAt taps world
 * positions through the main camera. Dispose deletes the save files the tests write.
 */
using System;
using System.IO;
using System.Linq;
using Host;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>The training centre, entered from a new farm, and its races.</summary>
	public class TrainingTests : IDisposable
	{
		readonly Play play = new Play();

		/// <summary>
		/// Path prefixes end in "/" so child names can be appended directly.
		/// </summary>
		const string Racers = "TCCanvas/RacersPanel/", Training = "TCCanvas/RacerTrainingPanel/", Feeding = "TCCanvas/RacerFeedingPanel/";

		const string Chickens = "TCCanvas/TCChickenPanel/", RaceMenu = "TCCanvas/RacePanel/";

		public void Dispose()
		{
			play.Dispose();
			// Removes both the plain and the Second-prefixed save file for the current user,
			// joined to DataPath with a backslash. File.Delete does nothing when a file is
			// missing, so tests that never saved pass through.
			foreach (string second in new[] { "", "Second" })
			{
				File.Delete(play.DataPath + "\\" + second + "SaveData" + Environment.UserName + ".xml");
			}
		}

		/// <summary>A new farm, its tutorial done, with these chickens (as hatched eggs leave them), that much more
		/// cash and a rainy night; then, once it may save, its training centre button.</summary>
		void EnterTrainingCentre(int moreCash, params string[] chickens)
		{
			play.NewFarm();
			play.FinishTutorial();
			// Overwrites the handler's first entries in place, so the list must already hold at
			// least as many chickens as are named. Each chicken gets its index as material, a lay
			// time from the current egg speed, and is marked assigned.
			for (int i = 0; i < chickens.Length; i++)
			{
				Chicken hen = ChickenHandler.instance.Chickens[i] = new Chicken(chickens[i], i, 0, Chicken.ChickenRarity.Normal, 1, 1, 0, 1f);
				hen.AssignedMaterialID = i;
				hen.CalculateLayTime(ChickenHandler.instance.CurrentEggLaySpeed);
				hen.isAssigned = true;
			}
			GameController.instance.AddCash(moreCash);
			// Weather 1 with rain, which the first test expects the centre's own weather object to
			// carry over.
			WeatherHandler.instance.LoadWeather(1, WeatherProperties.Forecast.Raining);
			Play.Seconds(9);
			play.Do("click Canvas/TrainingCentreButton");
			play.Frames(50);
		}

		/// <summary>Unlocks racer slot i, puts the first chicken of the list in it and waits for the centre's autosave
		/// (none in its first five seconds).</summary>
		void Recruit(int slot)
		{
			play.Do("tap 420 540");
			play.Do("click " + Racers + "Racer" + slot + "/LockedParent/UnlockButton");
			play.Do("click " + Racers + "Racer" + slot + "/SelectChookButton");
			play.Do("click " + Chickens + "ChickenGrid/TCChickenEntry(Clone)");
			play.Do("click " + Chickens + "ChickenSelectedPanel/SelectRacerButtonText");
			play.Do("tap 420 540");
			Play.Seconds(5);
		}

		/// <summary>Picks a race of the shown tier and fills its slots with racers 0, 1...</summary>
		void ChooseRace(int race, int racers)
		{
			// Slot i always takes racer i, so racers must not exceed the recruited count.
			play.Do("click " + RaceMenu + "Races/Race " + race + " Button");
			for (int i = 0; i < racers; i++)
			{
				play.Do("click " + RaceMenu + "InfoPanel/Slot" + i);
				play.Do("click " + RaceMenu + "SelectRacerPanel/Racer" + i);
			}
		}

		string Text(string path)
		{
			return play.Find(path).GetComponent<TMP_Text>().text;
		}

		static ChickenAI Runner(int lane, int leg)
		{
			// Lane is the team index on the track; leg is the chicken's position in that team's
			// relay order.
			return RacingTrack.instance.teams[lane].insChicken[leg];
		}

		static void TapAt(Vector3 world)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(world);
			// Taps straight through Commands.Tap at the world point's screen x and y, without
			// going through play.Do.
			Commands.Tap(new Vector2(screen.x, screen.y));
		}

		[Fact]
		public void EnteringFromTheFarmLoadsItsCashChickensWeatherRacersAndFeed()
		{
			EnterTrainingCentre(0, "Henny", "Penny");

			Assert.Equal(Scenes.TrainingCenterScene, SceneManager.GetSceneAt(0).name);
			// No extra cash was added, so the farm's $1,000 shows; all racer slots are empty (-1),
			// and only the first feed is unlocked.
			Assert.Equal("$1,000", Text("TCCanvas/CashText"));
			Assert.Equal(new[] { "Henny", "Penny" }, play.Find("TCCanvas/TCChickenPanel/ChickenGrid").GetComponentsInChildren<ChickenUIInfoHolder>(true).Select(c => c.NameField.text));
			WeatherHandler weather = play.Find("TCWeather").GetComponent<WeatherHandler>();
			Assert.Equal(1, weather.CurrentWeather);
			Assert.Equal(WeatherProperties.Forecast.Raining, weather.CurrentForecast);
			TrainingCenter center = UnityEngine.Object.FindObjectOfType<TrainingCenter>();
			Assert.All(center.Racers, racer => Assert.Equal(-1, racer.ChickenID));
			Assert.Equal(new[] { 1, 0 }, center.Feed.Select(feed => feed.Unlocked));
			Assert.True(play.Find(Feeding + "Feed1/Locked").activeSelf);
		}

		[Fact]
		public void RosterUnlocksForItsPriceTakesAFarmChickenAndShowsTheRacer()
		{
			EnterTrainingCentre(0, "Henny", "Penny");
			TrainingCenter center = UnityEngine.Object.FindObjectOfType<TrainingCenter>();
			play.Do("tap 420 540");
			// Racer1 can't be unlocked before Racer0, so its lock stays. Unlocking Racer0 costs
			// 500 of the 1,000, leaving 500.
			play.Do("click " + Racers + "Racer1/LockedParent/UnlockButton");
			Assert.True(play.Find(Racers + "Racer1/LockedParent").activeSelf);
			play.Do("click " + Racers + "Racer0/LockedParent/UnlockButton");
			Assert.False(play.Find(Racers + "Racer0/LockedParent").activeSelf);
			Assert.Equal(500, center.CurrentCash);

			play.Do("click " + Racers + "Racer0/SelectChookButton");
			play.Do("click " + Chickens + "ChickenGrid/TCChickenEntry(Clone)");
			// Tapping away at 100,1000 closes the selected-chicken panel without choosing anyone.
			play.Do("tap 100 1000");
			Assert.False(play.Find(Chickens + "ChickenSelectedPanel").activeSelf);
			play.Do("click " + Chickens + "ChickenGrid/TCChickenEntry(Clone)");
			play.Do("click " + Chickens + "ChickenSelectedPanel/SelectRacerButtonText");
			play.Frames(2);
			Assert.Equal("Henny", Text(Racers + "Racer0/NameText"));
			Assert.Equal("100", Text(Racers + "Racer0/StaminaText"));
			// The chosen chicken leaves the grid, so only Penny remains.
			Assert.Equal(new[] { "Penny" }, play.Find(Chickens + "ChickenGrid").GetComponentsInChildren<ChickenUIInfoHolder>(true).Select(c => c.NameField.text));

			play.Do("click " + Racers + "Racer0/ViewInfoButton");
			string screen = play.Do("screen");
			Assert.Contains("RacerInfoPanel/RacerNameText: Henny", screen);
			Assert.Contains("RacerInfoPanel/RacerRunningLvlText: Running Level 1", screen);
			Assert.Contains("RacerInfoPanel/RacerJumpingXPText: 0/20", screen);
		}

		[Fact]
		public void TrainingPaysForExperienceThatLevelsUpAndFeedingRaisesStaminaForItsPrice()
		{
			// Cash runs 1,000 + 400 = 1,400, less 500 for the slot = 900, less 400 for jumping =
			// the $500 shown after training.
			EnterTrainingCentre(400, "Henny");
			Recruit(0);
			play.Do("tap 690 540");
			play.Do("click " + Training + "Racer0");
			play.Do("click " + Training + "JumpingButton");
			Assert.Equal("Train Henny in Jumping", Text(Training + "TrainingPanelDescriptionText"));
			Assert.Equal("$400", Text(Training + "TrainingPanelCostText"));
			play.Do("click " + Training + "StartButton");
			play.Frames(70);
			string screen = play.Do("screen");
			Assert.Contains("TCCanvas/CashText: $500", screen);
			// The first jumping level needs 20 XP (0/20 before), so +21 reaches level 2 with 21 -
			// 20 = 1 of the next 40.
			Assert.Contains("ExperiencePanel/Racer0/ExperienceGainedText: +21 Exp", screen);
			Assert.Contains("ExperiencePanel/Racer0/CurrentStatLevelText: Lvl 2", screen);
			Assert.Contains("ExperiencePanel/Racer0/ExperiencePercentageText: 1/40", screen);

			// Long trained, a level short of the cap: the next session (Henny is still selected) ends at level 50.
			TrainingCenter center = UnityEngine.Object.FindObjectOfType<TrainingCenter>();
			ChickenRacer henny = center.Racers[0];
			// A session of difficulty 2 (score 20) pays 2 + 20 * 3 / 2.
			center.DoTraining(new System.Collections.Generic.List<ChickenRacer> { henny }, ChickenRacer.Stat.Running, 0, 2);
			play.Frames(70);
			Assert.Equal("+32 Exp", Text("TCCanvas/ExperiencePanel/Racer0/ExperienceGainedText"));
			// Jumping is set 10 XP short of level 50, so any session worth more than 10 reaches
			// it.
			henny.Jumping.Level = 49;
			henny.Jumping.NeededXP = henny.HowMuchXPNeededAtLevel(henny.Jumping, 49);
			henny.Jumping.CurrentXP = henny.Jumping.NeededXP - 10;
			play.Do("tap 690 540");
			play.Do("click " + Training + "StartButton");
			play.Frames(70);
			Assert.Equal(50, henny.Jumping.Level);
			Assert.Equal("Lvl 50", Text("TCCanvas/ExperiencePanel/Racer0/CurrentStatLevelText"));

			play.Do("click TCCanvas/ExperiencePanel/CloseButton");
			play.Do("tap 960 540");
			play.Do("click " + Feeding + "Racer0");
			// Corn unlocked: choosing it shows its price.
			PlayerPrefs.SetInt("Feed1", 1);
			center.CheckUnlockedFeed();
			play.Do("click " + Feeding + "Feed1");
			Assert.Equal("$400", Text(Feeding + "FeedingPanelCostText"));
			play.Do("click " + Feeding + "Feed0");
			Assert.Equal("Give Henny Seed", Text(Feeding + "FeedingPanelDescriptionText"));
			// Start is clicked twice; the result is stamina raised from 100 to 120, cash at 0, and
			// the panel showing the new stamina in its level text.
			play.Do("click " + Feeding + "StartButton");
			play.Do("click " + Feeding + "StartButton");
			play.Frames(70);
			Assert.Equal(120, henny.Stamina);
			Assert.Equal(0, center.CurrentCash);
			Assert.Equal("120", Text("TCCanvas/ExperiencePanel/Racer0/CurrentStatLevelText"));
		}

		[Fact]
		public void RaceMenuSwitchesTiersShowsARaceAndStartsItOnlyWithEverySlotFilled()
		{
			EnterTrainingCentre(3000, "Henny", "Penny");
			Recruit(0);
			Recruit(1);
			play.Do("tap 1230 540");
			Assert.True(play.Find(RaceMenu + "Races/Race 0 Button").activeInHierarchy);
			// Race 1 is a two-chook race, so with one slot filled Start only changes its label and
			// no scene loads.
			ChooseRace(1, 1);
			string screen = play.Do("screen");
			Assert.Contains("InfoPanel/RaceTypeText: 2 Chook Race", screen);
			Assert.Contains("InfoPanel/RunLvlText: Run Lvl 3", screen);
			Assert.Contains("InfoPanel/Slot0/RacerNameUI: Henny", screen);
			play.Do("click " + RaceMenu + "InfoPanel/StartButton");
			play.Frames(5);
			Assert.Equal("Please Select 1 More Chook", Text(RaceMenu + "InfoPanel/StartButton/StartButtonText"));
			Assert.Equal(1, SceneManager.sceneCount);

			// Race 0 shows a single slot and race 1 two; switching to tier 2 shows race 2 and
			// hides the info panel.
			ChooseRace(0, 0);
			Assert.False(play.Find(RaceMenu + "InfoPanel/Slot1").activeSelf);
			ChooseRace(1, 0);
			Assert.True(play.Find(RaceMenu + "InfoPanel/Slot1").activeSelf);
			play.Do("click " + RaceMenu + "Tier2Button");
			Assert.True(play.Find(RaceMenu + "Races/Race 2 Button").activeInHierarchy);
			Assert.False(play.Find(RaceMenu + "InfoPanel").activeSelf);
			play.Do("click " + RaceMenu + "Tier1Button");
			ChooseRace(1, 2);
			Assert.Equal("Start Race!", Text(RaceMenu + "InfoPanel/StartButton/StartButtonText"));
			// A hurdle of chance 0 beside race 1's own is never laid.
			RaceWave race = RaceWavePresets.Instance.waves[1];
			// The extra hurdle reuses the first one's prefab and leaves its spawn chance unset. It
			// is removed once the race starts, so the shared preset isn't left changed for later
			// tests.
			race.obsticlesToJump.Add(new RaceObject { toIns = race.obsticlesToJump[0].toIns, width = 1, widthCheck = Vector3.one });
			UnityEngine.Random.InitState(2);
			play.Do("click " + RaceMenu + "InfoPanel/StartButton");
			play.Frames(10);
			race.obsticlesToJump.RemoveAt(1);
			Assert.DoesNotContain(RaceController.instance.insObjects, o => o.chanceToSpawn == 0);
			Assert.Equal(Scenes.RaceScene, SceneManager.GetSceneAt(0).name);
			Assert.Equal(1, SceneManager.sceneCount);
			// Both racers take their lanes, with Rusty as the opponent.
			Assert.Equal(new[] { "Henny", "Penny", "Rusty" }, RacingTrack.instance.names.Select(n => n.text));
		}

		[Fact]
		public void RaceZeroBuildsTheTrackTakesLaneTapsTeachesAndPaysExperience()
		{
			EnterTrainingCentre(0, "Henny");
			Recruit(0);
			play.Do("tap 690 540");
			play.Do("click " + Training + "Racer0");
			play.Do("click " + Training + "JumpingButton");
			play.Do("click " + Training + "StartButton");
			play.Frames(70);
			play.Do("click TCCanvas/ExperiencePanel/CloseButton");
			Play.Seconds(2);
			play.Do("tap 1230 540");
			ChooseRace(0, 1);
			// This seed lays a crate, then a hurdle, in Henny's lane.
			UnityEngine.Random.InitState(1);
			play.Do("click " + RaceMenu + "InfoPanel/StartButton");
			play.Frames(30);
			string screen = play.Do("screen");
			Assert.Contains("RaceCanvas/RaceInfoPanel/OkButton", screen);
			Assert.Equal(new[] { "Henny", "Dusty", "Pip" }, RacingTrack.instance.names.Select(n => n.text));
			// Lanes are 1.5 apart; the runners may already have stirred a little in theirs.
			Assert.Equal(new[] { 0f, 1f, 2f }, RacingTrack.instance.teams.Select(t => (float)Math.Round(t.insChicken[0].transform.position.z / 1.5f)));
			// Lane 0 lies at z 0, so the object there is the obstacle in Henny's lane.
			RaceObject crate = RaceController.instance.insObjects.First(o => o.instantiated.transform.position.z == 0f);
			Assert.True(crate.destructible);
			play.Do("click RaceCanvas/RaceInfoPanel/OkButton");

			// The race's clock is real time: frames in step with it. Henny (0.25 round) stands before her crate (0.4 either side
			// of its centre) until taps break it, then before her hurdle (0.1) until a tap makes her jump.
			ChickenAI henny = Runner(0, 0);
			RaceObject hurdle = RaceController.instance.insObjects.First(o => !o.destructible && o.instantiated.transform.position.z == 0f);
			Vector3 crateAt = crate.instantiated.transform.position, hurdleAt = hurdle.instantiated.transform.position;
			float running = 0f, last = 0f;
			string prompts = "";
			int taps = 0, still = 0;
			// Capped at 2400 real-time steps so a stuck race ends and fails on the asserts below.
			for (int i = 0; i < 2400 && henny.currentState != "RaceFinished"; i++)
			{
				EngineLoop.StepInRealTime();
				TMP_Text prompt = RaceController.instance.tutChook.GetComponentInChildren<TMP_Text>();
				// Gathers each distinct tutorial prompt once, separated by "|".
				prompts += prompt != null && !prompts.Contains(prompt.text) ? prompt.text + "|" : "";
				float x = henny.transform.position.x;
				// Counts consecutive steps in which Henny moved less than 0.001 along x.
				still = Math.Abs(x - last) < 1e-3f ? still + 1 : 0;
				last = x;
				// Her 0.25 round plus the crate's 0.4 half-width gives 0.65, so she must stay over
				// 0.64 short of the crate's centre. Once the crate is gone and until she jumps,
				// 0.25 + 0.1 gives 0.35, so she must stay over 0.34 short of the hurdle.
				Assert.True(crate.instantiated ? x < crateAt.x - 0.64f : running != 0f || x < hurdleAt.x - 0.34f, x.ToString());
				// Taps the crate only once she is within 1 of it and has stood still for more than
				// 10 steps, and then only on every sixth step.
				if (crate.instantiated && x > crateAt.x - 1f && still > 10 && i % 6 == 0)
				{
					TapAt(crateAt);
					taps++;
				}
				// Jumps once she is stalled before the hurdle. Storing her speed also marks the
				// jump as done, so this runs only once.
				if (running == 0f && x > hurdleAt.x - 1f && still > 10)
				{
					// A tap at the hurdle is still Henny's lane.
					running = henny.Movement.Stats.currentSpeed;
					TapAt(henny.transform.position + Vector3.right);
					Assert.True(henny.isFlying);
				}
			}
			// Three or four taps break the crate.
			Assert.InRange(taps, 3, 4);
			Assert.False(crate.instantiated);
			Assert.NotEqual(0f, running);
			// (Dusty's crate prompt comes in the frames where Pip's hurdle prompt is written over it.)
			Assert.Contains("Tap the Chook to jump!", prompts);
			Assert.NotNull(henny.CurrentInteractionPoint);
			// Six seconds after she finishes, the game is back in the training centre, showing
			// Henny's experience gain.
			play.Do("wait 6");
			screen = play.Do("screen");
			Assert.Contains("scenes: TrainingCenterScene", screen);
			Assert.Contains("ExperiencePanel/Racer0/NameText: Henny", screen);
			Assert.Contains("ExperiencePanel/Racer0/ExperienceGainedText: +", screen);

			// Back in a fresh training centre, a second race starts too.
			play.Do("tap 1230 540");
			ChooseRace(0, 1);
			play.Do("click " + RaceMenu + "InfoPanel/StartButton");
			play.Frames(30);
			Assert.Equal(Scenes.RaceScene, SceneManager.GetSceneAt(0).name);
		}

		[Fact]
		public void RelayLegsWaitInTheirLaneAndHandOver()
		{
			EnterTrainingCentre(3000, "Henny", "Penny");
			Recruit(0);
			Recruit(1);
			play.Do("tap 1230 540");
			play.Do("click " + RaceMenu + "Tier2Button");
			ChooseRace(2, 2);
			play.Do("click " + RaceMenu + "InfoPanel/StartButton");
			play.Frames(30);
			// A relay of two legs per team gives two teams.
			Assert.Equal(2, RacingTrack.instance.teams.Count);
			ChickenAI henny = Runner(0, 0), penny = Runner(0, 1);
			Assert.Equal(new[] { "Henny", "Penny", "Blaze", "Comet" }, RacingTrack.instance.names.Select(n => n.text));
			// Taps just ahead of Henny break or jump what stands in the lane, and Penny jumps Henny, who stops past the line.
			int frames = 0;
			// Advances one frame and, on every sixth frame, taps one unit ahead of Henny.
			Action frame = () =>
			{
				play.Frames(1);
				if (frames++ % 6 == 0)
				{
					TapAt(henny.transform.position + Vector3.right);
				}
			};
			for (int i = 0; i < 1000 && henny.currentState != "RaceFinished"; i++)
			{
				frame();
			}
			// Penny may have taken a step or two by the time Henny's state reads RaceFinished.
			Assert.InRange(penny.transform.position.x, 19.9f, 20.1f);
			// Penny waits about x 20 until Henny finishes, then must pass x 21 within 150 frames
			// and still be racing.
			for (int i = 0; i < 150 && penny.transform.position.x <= 21f; i++)
			{
				frame();
			}
			Assert.True(penny.transform.position.x > 21f);
			Assert.Equal("Race", penny.currentState);
		}

		[Fact]
		public void LeavingSavesTheCentreAndTheFarmShowsWhatChanged()
		{
			EnterTrainingCentre(0, "Henny");
			Recruit(0);
			// Leaving takes the saved centre back to the farm, where the cash shows 1,000 less the
			// 500 paid for the slot.
			play.Do("tap 1500 540");
			play.Frames(150);
			Assert.Equal(Scenes.Farm, SceneManager.GetSceneAt(0).name);
			Assert.Contains("Canvas/Counters/Cash: $500", play.Do("screen"));

			// Re-entering after nine seconds shows Henny still in racer slot 0.
			Play.Seconds(9);
			play.Do("click Canvas/TrainingCentreButton");
			play.Frames(50);
			Assert.Equal("Henny", Text(Racers + "Racer0/NameText"));

			// Started on its own, with no preferences yet, the centre saves to the first file.
			using (Play alone = new Play())
			{
				// Seven seconds after the centre loads on its own, the first save file exists.
				SceneManager.LoadScene(Scenes.TrainingCenterScene);
				Play.Seconds(7);
				Assert.True(File.Exists(alone.SaveFile(1)));
			}
		}
	}
}
