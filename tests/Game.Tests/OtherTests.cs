/*
 * Drives several game scenes through one Play harness and checks their behaviour from outside.
 * Text commands passed to play.Do click, drag, tap, press keys, move sliders and call named
 * component methods. The tests then read UI text, component fields, PlayerPrefs and the clips each
 * AudioSource has played. Small helpers build the state a test needs: Open loads a scene by build
 * index, NewFarm starts a farm past its tutorial, Place buys buildings through the shop, TapOn
 * taps an object on screen, and Logged captures what a command writes to standard error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// xUnit creates a fresh instance for each test and calls Dispose afterwards, so every test
	/// gets its own Play and tears it down even when an assertion fails.
	/// </summary>
	public class OtherTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		/// <summary>
		/// Loads the scene with this build index as the first scene, then runs one frame before
		/// returning, so callers read the scene after a frame has passed rather than straight after
		/// the load.
		/// </summary>
		void Open(int buildIndex)
		{
			EngineLoop.LoadFirstScene(buildIndex);
			play.Frames(1);
		}

		string Text(string path)
		{
			// The object at path must exist and carry a TMP_Text component; the displayed string
			// is returned as it stands, formatting included.
			return play.Find(path).GetComponent<TMPro.TMP_Text>().text;
		}

		/// <summary>A new farm past its tutorial.</summary>
		void NewFarm()
		{
			play.NewFarm();
			play.FinishTutorial();
		}

		/// <summary>
		/// Drop points for Place, used in call order: two to either side of the 960,540 middle
		/// horizontally, then two to either side vertically. There are four, so Place can take at
		/// most four names; a fifth would index past the array.
		/// </summary>
		static readonly int[][] Spots = { new[] { 1300, 540 }, new[] { 620, 540 }, new[] { 960, 280 }, new[] { 960, 800 } };

		/// <summary>Buys the production buildings named from the shop, each dragged aside from the middle.</summary>
		void Place(params string[] names)
		{
			// On each pass the shop and its production tab are opened only when closed, because
			// clicking the shop button toggles the panel. The new building starts at the screen
			// middle, is dragged to its spot, and the 0.3 s wait comes before Buy is pressed.
			for (int i = 0; i < names.Length; i++)
			{
				if (!play.Find("Canvas/ShopPanel").activeSelf)
				{
					play.Do("click Canvas/ShopButton");
				}
				if (!play.Find("Canvas/ShopPanel/Production").activeSelf)
				{
					play.Do("click Canvas/ShopPanel/Main/ProductionButton");
				}
				play.Do("click Canvas/ShopPanel/Production/" + names[i]);
				play.Do("drag 960 540 " + Spots[i][0] + " " + Spots[i][1]);
				play.Do("wait 0.3");
				play.Do("click Canvas/ConstructionUI/BuyButton");
			}
			// Ends with the shop closed, clicking its button only when the panel is open so the
			// toggle can't reopen it.
			if (play.Find("Canvas/ShopPanel").activeSelf)
			{
				play.Do("click Canvas/ShopButton");
			}
		}

		void TapOn(GameObject target)
		{
			// The target's world position goes through the main camera, and only the screen x and
			// y are used for the tap, so Camera.main must exist.
			Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
			play.Do("tap " + screen.x + " " + screen.y);
		}

		/// <summary>What a command writes to the game's log.</summary>
		string Logged(string command)
		{
			// Console.Error is swapped for a StringWriter for just this command. The finally block
			// restores the previous writer even if the command throws, so later output isn't
			// captured and other tests see the normal stream.
			TextWriter error = Console.Error;
			StringWriter log = new StringWriter();
			Console.SetError(log);
			try
			{
				play.Do(command);
			}
			finally
			{
				Console.SetError(error);
			}
			return log.ToString();
		}

		[Fact]
		public void KeypadEnterHatchesTheEggsOneByOneIntoChicks()
		{
			Open(1);
			// Thirty frames after the scene opens, the first egg must still be in its Idle
			// animator state.
			play.Frames(30);
			Assert.Equal("Idle", play.Find("Eggs/Egg0").GetComponent<Animator>().State);

			play.Do("key KeypadEnter");
			List<int> chicks = new List<int>();
			// Counts MeshRenderers every 0.1 s until the last egg deactivates. The loop is capped
			// at 80 samples (8 s), so a hatch that never finishes ends the loop and fails on the
			// assertion below instead of hanging.
			while (play.Find("Eggs/Egg2").activeSelf && chicks.Count < 80)
			{
				play.Do("wait 0.1");
				chicks.Add(UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Length);
			}
			// The distinct non-zero counts must be exactly 1, 2, 3, which means chicks appear one
			// at a time and never two in the same sample.
			Assert.Equal(new[] { 1, 2, 3 }, chicks.Distinct().Where(n => n > 0));
			Assert.True(play.Find("Fracture").activeSelf);
			Assert.Equal(new[] { "White", "Brown", "Black" }, UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Select(r => r.material.name));
			Assert.True(EggSceneManager.dance);
		}

		[Fact]
		public void IdleClickerTicksIncomeAndSellsUpgrades()
		{
			Open(40);
			Assert.Equal("1", Text("Canvas/Income"));
			play.Frames(90);
			// After 90 frames the counter reads 10 with income at 1.
			Assert.Equal("10", Text("Canvas/Number"));

			// Two buys take the counter from 10 down to 2, raise income and owned count to 2, and
			// set the next cost to 23.
			play.Do("click Canvas/Upgrade0/BuyButton");
			play.Do("click Canvas/Upgrade0/BuyButton");
			play.Frames(8);
			Assert.Equal("2", Text("Canvas/Number"));
			Assert.Equal("2", Text("Canvas/Income"));
			Assert.Equal("2", Text("Canvas/Upgrade0/Owned"));
			Assert.Equal("23", Text("Canvas/Upgrade0/Cost"));

			// Lets 9 * 24 frames pass before the upgrade click, which the asserts then require to
			// have gone through: income 3, one upgrade owned, next upgrade cost 100.
			play.Frames(9 * 24);
			play.Do("click Canvas/Upgrade0/UpgradeButton");
			play.Frames(9);
			Assert.Equal("3", Text("Canvas/Income"));
			Assert.Equal("100", Text("Canvas/Upgrade0/UpgradeCost"));
			Assert.Equal("1", Text("Canvas/Upgrade0/UpgradesOwned"));
		}

		[Fact]
		public void ShowcaseSetsLightGlobalsKeepsItsFpsReadoutAndFadesToTheMenu()
		{
			// The global shader values are cleared first, so the LightB vector and LightTime read
			// below can only have been set by opening scene 1.
			Shader.GlobalVectors.Clear();
			Open(1);
			Assert.Equal(new Vector4(0.5f, 0.33f, 0.5f, 1f), Shader.GlobalVectors["LightB"]);
			Assert.Equal(0f, Shader.GlobalFloats["LightTime"]);

			// Calls the fade's animation-event handlers directly, in the order an animation would
			// fire them: the image and its raycast blocking go off and the logo child comes on.
			play.Do("call Canvas/Fade:AnimationEventHelper.DisableImage");
			play.Do("call Canvas/Fade:AnimationEventHelper.DisableImageRaycast");
			play.Do("call Canvas/Fade:AnimationEventHelper.EnableWantedGameObject");
			UnityEngine.UI.Image fade = play.Find("Canvas/Fade").GetComponent<UnityEngine.UI.Image>();
			Assert.False(fade.enabled || fade.raycastTarget);
			Assert.True(play.Find("Canvas/Fade/Logo").activeSelf);

			FPS_Display fps = play.Find("FPS").GetComponent<FPS_Display>();
			// The FPS readout is disabled before the load, so the asserts can show that after
			// LoadScene the same component instance carries into the main menu and is enabled
			// again.
			fps.enabled = false;
			play.Do("call Canvas/Fade:AnimationEventHelper.LoadScene");
			Assert.True(SceneManager.GetSceneByName(Scenes.MainMenu).isLoaded);
			Assert.Same(fps, play.Find("FPS").GetComponent<FPS_Display>());
			Assert.True(fps.enabled);
		}

		[Fact]
		public void HierarchyToolsWrapTheDirectChildrenAndRenameThem()
		{
			Open(1);
			// GrabChildren then MassParent wrap each direct child of Eggs in a new object named
			// after it plus Parent. Egg1's wrapper sits at (2,0,0), and each child keeps its own
			// children, such as Fracture.
			play.Do("call Eggs:MassParenter.GrabChildren");
			play.Do("call Eggs:MassParenter.MassParent");
			Assert.Equal(new Vector3(2f, 0f, 0f), play.Find("Eggs/Egg1Parent").transform.position);
			Assert.NotNull(play.Find("Eggs/Egg1Parent/Egg1/Fracture"));

			// RenameChildren adds a Showcase prefix to the root, to the wrappers and to the eggs,
			// leaving grandchildren such as Fracture as they are.
			play.Do("call Eggs:RenameChildObjects.RenameChildren");
			Assert.NotNull(play.Find("ShowcaseEggs/ShowcaseEgg1Parent/ShowcaseEgg1"));
			Assert.NotNull(play.Find("ShowcaseEggs/ShowcaseEgg1Parent/ShowcaseEgg1/Fracture"));
		}

		[Fact]
		public void TheFarmManagersInspectorButtonsDoWhatTheySay()
		{
			NewFarm();
			GameController game = play.Get<GameController>("GameController");
			// Each inspector-button method is called through play.Do by name. Fields are first
			// spoiled by hand so each assert shows the method put them right.
			play.Do("call GameController:GameController.SetIDSToNeg1");
			Assert.All(game.Buildings, b => Assert.Equal(-1, b.ID));
			// PrefabPointID is knocked to 0 so the assert can show AssignBuildingValues writes
			// back index 3 and logs that assignment.
			game.BaseBuildings[3].PrefabPointID = 0;
			Assert.Contains("Feeder is being assigned 3", Logged("call GameController:GameController.AssignBuildingValues"));
			Assert.Equal(3, game.BaseBuildings[3].PrefabPointID);
			Assert.Contains("Building ID 3, Feeder is using Prefab ID 3, Feeder", Logged("call GameController:GameController.CheckPrefabs"));
			Assert.Contains("Water Trough does give Water", Logged("call GameController:GameController.CheckWhatGives Water"));
			play.Do("call GameController:GameController.ResetFirstPlay");
			Assert.Equal(0, PlayerPrefs.GetInt("FirstPlay"));

			TutorialHandler tutorial = play.Get<TutorialHandler>("TutorialHandler");
			PlayerPrefs.SetInt("FirstLoad", 1);
			play.Do("call TutorialHandler:TutorialHandler.ResetFirstPlayPref");
			Assert.Equal(0, PlayerPrefs.GetInt("FirstLoad"));
			// Resetting the first-play pref also clears every step's FinishedStep in section 0.
			Assert.All(tutorial.Sections[0].Steps, step => Assert.False(step.FinishedStep));
			play.Do("call TutorialHandler:TutorialHandler.AssignAllSections");
			// AssignAllSections must leave one default SectionStorage per section, which equals a
			// fresh array of the same length.
			Assert.Equal(new SectionStorage[tutorial.Sections.Length], tutorial.SectionsStorage);
			play.Do("call TutorialHandler:TutorialHandler.GetAllButtons");
			Assert.Contains(play.Find("Canvas/OptionsButton").GetComponent<UnityEngine.UI.Button>(), tutorial.AllButtons);
			Assert.Empty(tutorial.AllShopButtons);
			// Step 0 is made to wait for a button while having none, a case WhoNeedsAssigning must
			// report by section and step.
			tutorial.Sections[0].Steps[0].WaitFor = TutorialStep.WaitForType.ButtonPress;
			tutorial.Sections[0].Steps[0].WaitForButton = null;
			Assert.Contains("Section 0's Step 0", Logged("call TutorialHandler:TutorialHandler.WhoNeedsAssigning"));

			AlertManager alerts = play.Get<AlertManager>("AlertManager");
			// With AlertSaves nulled, SetupAlertSaves has to rebuild it with one entry per
			// potential alert, IDs in the same order.
			alerts.AlertSaves = null;
			play.Do("call AlertManager:AlertManager.SetupAlertSaves");
			Assert.Equal(alerts.AllPotentialAlerts.Select(a => a.AlertID), alerts.AlertSaves.Select(a => a.AlertID));
			PlayerPrefs.SetInt("HalloweenAlert", 1);
			play.Do("call AlertManager:AlertManager.ResetHalloweenAlert");
			Assert.Equal(0, PlayerPrefs.GetInt("HalloweenAlert"));

			ChickenHandler chickens = play.Get<ChickenHandler>("ChickenHandler");
			PlayerPrefs.SetInt(chickens.LegendaryChooks[0].UnlockString, 1);
			play.Do("call ChickenHandler:ChickenHandler.ResetLegendaries");
			Assert.Equal(0, PlayerPrefs.GetInt(chickens.LegendaryChooks[0].UnlockString));
			// The names file holds "Clucky;Henrietta Pecky", and the grab yields three names, so
			// both ';' and spaces end a name.
			chickens.TextFilePath = Path.Combine(play.DataPath, "names.txt");
			File.WriteAllText(chickens.TextFilePath, "Clucky;Henrietta Pecky");
			play.Do("call ChickenHandler:ChickenHandler.EDITORGrabNamesFromFile");
			Assert.Equal(new[] { "Clucky", "Henrietta", "Pecky" }, chickens.AvaliableNames);

			play.Do("call SaveLoadHandler:SaveLoadHandler.ForceToLoad 2");
			Assert.Equal(2, PlayerPrefs.GetInt("LastSave"));
			play.Do("call AudioManager:AudioManager.TestUISounds true 0");
			// TestUISounds with true and 0 leaves Submit as the last clip played on the UI source.
			Assert.Equal("Submit", play.Get<AudioSource>("AudioManager/UI").Played.Last());
			play.Do("call SteamAchievements:SteamAchiSO.GetMissionsToAchievements");
			Assert.Contains("0: \"ACHIEVEMENT_FIRST_CHOOKS\"", play.Do("show SteamAchievements:SteamAchiSO"));

			Place("Feeder");
			BuildingInScene feeder = play.Get<BuildingInScene>("Feeder(Clone)");
			// Clears what SetVariables fills. The asserts then show it finds the BoxCollider and
			// the AlertCanvas child, fills three level models, and gives an empty building name
			// the object's own name.
			feeder.thisCollider = null;
			feeder.AlertCanvas = null;
			feeder.LevelModels = new GameObject[3];
			feeder.thisBuilding.Name = "";
			play.Do("call Feeder(Clone):BuildingInScene.SetVariables");
			Assert.Same(feeder.GetComponent<BoxCollider>(), feeder.thisCollider);
			Assert.Same(play.Find("Feeder(Clone)/AlertCanvas"), feeder.AlertCanvas);
			// Any child with the level's digit in its name matches, the last one kept: the feeder's spots Point1-3.
			Assert.Equal(new[] { "Point1", "Point2", "Point3" }, feeder.LevelModels.Select(m => m.name));
			Assert.Equal("Feeder(Clone)", feeder.thisBuilding.Name);
		}

		[Fact]
		public void TheRaceInspectorButtonsRebuildTheTierButtonsAndSizeTheTeams()
		{
			Open(30);
			RaceMenuHandler races = play.Get<RaceMenuHandler>("TCCanvas/RacePanel");
			// Kept from before the rebuild to prove that CreateTierButtons makes new button
			// objects rather than reusing old ones.
			RaceMenuButton old = races.TierRaceButtons[1].RaceMenuButtons[0];
			play.Do("call TCCanvas/RacePanel:RaceMenuHandler.CreateTierButtons");
			// Buttons joined per tier: tier 0 gets races 0 and 1, tier 1 gets race 2, and the last
			// two tiers are empty. New buttons hang under OffScreenUIHolder and point back to the
			// handler.
			Assert.Equal(new[] { "Race 0 Button,Race 1 Button", "Race 2 Button", "", "" }, races.TierRaceButtons.Select(t => string.Join(",", t.RaceMenuButtons.Select(b => b.name))));
			RaceMenuButton made = races.TierRaceButtons[1].RaceMenuButtons[0];
			Assert.NotSame(old, made);
			Assert.Same(races, made.raceMenuHandler);
			Assert.Same(races.OffScreenUIHolder, made.transform.parent);
			Assert.Equal("Race 2", made.buttonText.text);

			// The second RaceSO under Resources/Races is switched to a two-leg relay with two
			// opponents. UpdateList then gives two teams with two levels each, the first team's
			// stamina being 150 then 0.
			RaceSO race = Resources.LoadAll<RaceSO>("Races")[1];
			race.isRelay = true;
			race.minimumRelayLengths = 2;
			race.numberOfOpponents = 2;
			play.Do("call Races/Race1:RaceSO.UpdateList");
			Assert.Equal(new[] { 2, 2 }, race.opponentTeams.Select(t => t.levels.Count));
			Assert.Equal(new[] { 150, 0 }, race.opponentTeams[0].stamina);
			// After a second UpdateList, every team also holds two chook materials.
			play.Do("call Races/Race1:RaceSO.UpdateList");
			Assert.All(race.opponentTeams, t => Assert.Equal(2, t.chooksMats.Count));
			// Back to one opponent and no relay, ChangeRelay drops the minimum length to 1 and
			// shrinks the race to a single team with one stamina and one ChickenBlue material.
			race.isRelay = false;
			race.numberOfOpponents = 1;
			play.Do("call Races/Race1:RaceSO.ChangeRelay");
			Assert.Equal(1, race.minimumRelayLengths);
			Assert.Equal(new[] { 150 }, race.opponentTeams.Single().stamina);
			Assert.Equal("ChickenBlue", race.opponentTeams[0].chooksMats.Single().name);
		}

		[Fact]
		public void TheFarmsBillboardsDialSpinnersAndLoadPanelDoTheirJobs()
		{
			NewFarm();
			Place("Feeder");
			// With the feeder's first product's used amount at 0, its alert canvas is shown two
			// frames later.
			play.Get<BuildingInScene>("Feeder(Clone)").thisBuilding.Gives[0].UsedAmount = 0;
			play.Frames(2);
			Transform camera = Camera.main.transform, alert = play.Find("Feeder(Clone)/AlertCanvas").transform;
			Assert.True(alert.gameObject.activeSelf);
			// The alert canvas faces away from the camera along the line from camera to alert,
			// while the income label's forward is the camera's forward reversed.
			Assert.True(alert.forward == (alert.position - camera.position).normalized);
			Assert.True(play.Find("Feeder(Clone)/Income").transform.forward == -camera.forward);

			// The game starts on touch controls, where the dial only takes the press; with the mouse it turns.
			play.Get<GameController>("GameController").useTouchControls = false;
			Transform pointer = play.Find("Canvas/RotateDial/Pointer").transform;
			// Pressing the dial and moving the mouse to 1900,150 turns the pointer to 270°. After
			// the mouse-button frame set here and one frame, a move to 1700,150 leaves it at 0°.
			play.Do("press Canvas/RotateDial");
			play.Do("mouse 1900 150");
			Assert.Equal(270f, pointer.localRotation.eulerAngles.z, 1);
			Input.SetMouseButtonForFrame(0, false, false, true);
			play.Frames(1);
			play.Do("mouse 1700 150");
			Assert.Equal(0f, pointer.localRotation.eulerAngles.z, 1);

			// Nine seconds of one-second engine steps pass before Save is called.
			for (int i = 0; i < 9; i++)
			{
				EngineLoop.Step(1f);
			}
			play.Do("call SaveLoadHandler:SaveLoadHandler.Save");
			Transform spinner = play.Find("Canvas/SavePanel/Spinner").transform;
			float turned = spinner.localRotation.eulerAngles.z;
			play.Frames(15);
			// The save spinner turns 1.5° in 15 frames, measured from wherever it stood when the
			// save began, and is hidden within another 20 frames.
			Assert.Equal(1.5f, spinner.localRotation.eulerAngles.z - turned, 2);
			play.Frames(20);
			Assert.False(spinner.gameObject.activeInHierarchy);

			// After a restart, Continue loads the saved farm. The load panel's spinner is showing
			// after 45 frames and the panel is gone after 105.
			play.Restart();
			play.Do("click Canvas/ContinueButton");
			play.Frames(45);
			Assert.True(play.Find("Canvas/LoadPanel/Spinner").activeInHierarchy);
			play.Frames(60);
			Assert.False(play.Find("Canvas/LoadPanel").activeSelf);
		}

		[Fact]
		public void AudioPlaysMusicClicksVoicesAndAmbientAtTheSlidersVolumes()
		{
			NewFarm();
			// Four buildings fill all four Spots.
			Place("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			AudioPerformer[] voices = UnityEngine.Object.FindObjectsOfType<AudioPerformer>();
			Assert.Contains(voices, v => v.name.StartsWith("Building") && v.source.Played.Contains("BuildingPlaced"));
			Assert.DoesNotContain(voices, v => v.name.StartsWith("Chook") && v.source.Played.Count > 0);
			AudioSource music = play.Get<AudioSource>("AudioManager/Music"), ui = play.Get<AudioSource>("AudioManager/UI"), ambient = play.Get<AudioSource>("AudioManager/Ambient");
			Assert.Equal(new[] { "FarmTheme" }, music.Played);
			Assert.True(music.loop);
			Assert.Equal(0.5f, music.volume);
			play.Do("click Canvas/OptionsButton");
			play.Do("slide Canvas/OptionsPanel/UISlider 0.3");
			// Counted after the UI slider move, so the assert measures only the one click the
			// toggle plays.
			int clicks = ui.Played.Count;
			play.Do("toggle Canvas/OptionsPanel/ShadowToggle");
			Assert.Equal(clicks + 1, ui.Played.Count);
			Assert.Equal(0.3f, ui.volume);
			play.Do("slide Canvas/OptionsPanel/MusicSlider 0.2");
			Assert.Equal(0.2f, music.volume);
			play.Do("slide Canvas/OptionsPanel/SoundEffectSlider 0.4");
			// The sound-effect slider stores its value in the SEVol pref, which the ambient source
			// then plays at.
			Assert.Equal(0.4f, PlayerPrefs.GetFloat("SEVol"));
			play.Do("click Canvas/OptionsPanel/CloseButton");

			WeatherHandler weather = play.Get<WeatherHandler>("WeatherHandler");
			weather.CurrentForecast = WeatherProperties.Forecast.Raining;
			play.Frames(1);
			// One frame after rain starts, the ambient source loops Rain at the 0.4 effect volume.
			// Once Sunny returns, the volume is near half after 31 frames, and after 61 the source
			// is stopped with its volume reset to 0.4 for the next play.
			Assert.Equal("Rain", ambient.Played.Last());
			Assert.True(ambient.isPlaying && ambient.loop);
			Assert.Equal(0.4f, ambient.volume);
			weather.CurrentForecast = WeatherProperties.Forecast.Sunny;
			play.Frames(31);
			Assert.InRange(ambient.volume, 0.15f, 0.25f);
			play.Frames(30);
			Assert.False(ambient.isPlaying);
			Assert.Equal(0.4f, ambient.volume);
			// Rain back while its fade runs plays on at its volume.
			weather.CurrentForecast = WeatherProperties.Forecast.Raining;
			play.Frames(1);
			weather.CurrentForecast = WeatherProperties.Forecast.Sunny;
			play.Frames(10);
			weather.CurrentForecast = WeatherProperties.Forecast.Raining;
			play.Frames(70);
			Assert.True(ambient.isPlaying);
			Assert.Equal(0.4f, ambient.volume);
			weather.CurrentForecast = WeatherProperties.Forecast.Sunny;

			// Tapping the incubator opens its ring to buy a normal egg. Sixty one-second steps
			// then pass before three taps on its ready button, and after 30 frames a hatched chook
			// has clucked.
			TapOn(play.Find("Incubator(Clone)"));
			play.Do("click Canvas/InfoRing/Ring/Buttons/EggShopButton");
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			for (int i = 0; i < 60; i++)
			{
				EngineLoop.Step(1f);
			}
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Incubator(Clone)/EggReady/TapButton");
			}
			play.Frames(30);
			// AudioManager tracks the transforms of the hatched chickens.
			Assert.Contains(play.Get<AudioManager>("AudioManager").ChookTransforms, t => t.GetComponent<ChickenAI>() != null);
			Assert.Contains(voices, v => v.name.StartsWith("Chook") && v.source.Played.Any(clip => clip.StartsWith("Cluck")));
			AnimationTriggers triggers = UnityEngine.Object.FindObjectsOfType<AnimationTriggers>().First();
			// Reads the private myAI field by reflection to check it holds the ChickenAI on the
			// same object.
			Assert.Same(triggers.GetComponent<ChickenAI>(), typeof(AnimationTriggers).GetField("myAI", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(triggers));
		}
	}
}
