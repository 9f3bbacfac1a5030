/*
 * Runs the farm's guiding systems from the main menu through the Play harness. These are the alert
 * bar and its popup, missions and their turn-in, the legendary chicken, and the tutorial with its
 * locked buttons. Tests skip or walk the tutorial with presses on its popup, and Place drags each
 * new ghost to the next of four spots around the middle. Results are read from the screen dump,
 * component fields, prefs and the save file, and Dispose deletes both save slots.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The farm's guides from the main menu: alerts and warnings, missions and the legendary chickens, the
	/// tutorial.</summary>
	public class GuideTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
			File.Delete(play.SaveFile(1));
			File.Delete(play.SaveFile(2));
		}

		string Screen()
		{
			return play.Do("screen");
		}

		/// <summary>Every step but the panel's own may also be passed by a press on the panel.</summary>
		void SkipTutorial()
		{
			// The loop stops once the popup hides, and never runs past 40 presses, so a step that
			// a press cannot pass ends the loop instead of holding it.
			for (int i = 0; i < 40 && play.Find("Canvas/TutorialPopup").activeSelf; i++)
			{
				play.Do("click Canvas/TutorialPopup");
			}
		}

		// Screen points around the middle, where each ghost appears: the middle stays free to grab the next one.
		static readonly int[][] Spots = { new[] { 1300, 540 }, new[] { 620, 540 }, new[] { 960, 280 }, new[] { 960, 800 } };

		/// <summary>
		/// Index of the next free entry in Spots. There are four spots, so a test can call Place at
		/// most four times.
		/// </summary>
		int placed;

		/// <summary>Opens the shop's production buildings (in the tutorial, as its steps ask) and places one at the
		/// next spot.</summary>
		void Place(string name)
		{
			if (!play.Find("Canvas/ShopPanel").activeSelf)
			{
				play.Do("click Canvas/ShopButton");
			}
			if (!play.Find("Canvas/ShopPanel/Production").activeSelf)
			{
				play.Do("click Canvas/ShopPanel/Main/ProductionButton");
			}
			play.Do("click Canvas/ShopPanel/Production/" + name);
			// The ghost appears at the middle (960, 540) and is dragged out to the spot before the
			// pause and Buy.
			int[] spot = Spots[placed++];
			play.Do("drag 960 540 " + spot[0] + " " + spot[1]);
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
		}

		[Fact]
		public void AlertsShowByKindBrowseAndDismissClearWhenMendedAndOutlastASave()
		{
			play.NewFarm();
			SkipTutorial();
			// A new farm with the tutorial skipped has three important alerts. The popup opens on
			// No Food, and Next and Prev step through the list.
			play.Do("click Canvas/Alerts/Important");
			Assert.Contains("text   Canvas/AlertPopup/Name: No Food!", Screen());
			play.Do("click Canvas/AlertPopup/NextButton");
			Assert.Contains("text   Canvas/AlertPopup/Name: No Water!", Screen());
			play.Do("click Canvas/AlertPopup/PrevButton");
			Assert.Contains("text   Canvas/AlertPopup/Name: No Food!", Screen());
			// Accept closes the popup but clears no alert, so the count stays 3.
			play.Do("click Canvas/AlertPopup/AcceptButton");
			string screen = Screen();
			Assert.DoesNotContain("Canvas/AlertPopup", screen);
			Assert.Contains("text   Canvas/Alerts/Important/Amount: 3", screen);

			// The feeder mends the food shortage, so that alert clears by itself and the count
			// drops to 2.
			Place("Feeder");
			Assert.Contains("text   Canvas/Alerts/Important/Amount: 2", Screen());

			// Nightfall brings its one-time tip, shown on its own kind of popup.
			Play.Seconds(241);
			play.Do("click Canvas/Alerts/Tips");
			Assert.Contains("text   Canvas/AlertPopup/Name: Night Time", Screen());
			Assert.True(play.Find("Canvas/AlertPopup/Tip").activeSelf);
			Assert.False(play.Find("Canvas/AlertPopup/Important").activeSelf);

			// Quit and Continue: the offline warning shows first and closes alone; the tip is still there.
			play.Do("click Canvas/OptionsButton");
			play.Do("click Canvas/OptionsPanel/ExitButton");
			// Exit saves on the way out, and Continue loads that save.
			play.Restart();
			play.Do("click Canvas/ContinueButton");
			play.Frames(90);
			// After 90 frames the offline popup is the one showing; accepting it leaves the saved
			// tip in the tips count.
			Assert.Contains("text   Canvas/AlertPopup/Name: Offline Earnings!", Screen());
			play.Do("click Canvas/AlertPopup/AcceptButton");
			screen = Screen();
			Assert.DoesNotContain("Canvas/AlertPopup", screen);
			Assert.Contains("text   Canvas/Alerts/Tips/Amount: 1", screen);
			play.Do("click Canvas/Alerts/Tips");
			play.Do("click Canvas/AlertPopup/AcceptButton");
			// Two frames let the tips button hide once its last tip is accepted.
			play.Frames(2);
			Assert.False(play.Find("Canvas/Alerts/Tips").activeSelf);
		}

		[Fact]
		public void AMetMissionIsReadyPaysOnceWhenTurnedInAndOpensTheNext()
		{
			play.NewFarm();
			SkipTutorial();
			play.Do("click Canvas/MissionsButton");
			// Mission 1 shows its progress and reward. Mission 3 is not listed until mission 1 is
			// turned in.
			Assert.Contains("1. Build 2 feeders - 0/2 - $300", Screen());
			Assert.DoesNotContain("3. Reach 20 happiness", Screen());

			Place("Feeder");
			Place("Feeder");
			// The 20 frames let the missions handler see both feeders and mark mission 1 Ready.
			play.Frames(20);
			Assert.Contains("1. Build 2 feeders - Ready! - $300", Screen());
			Assert.True(play.Find("Canvas/MissionsPanel/Tier0/Ready").activeSelf);
			long cash = GameController.instance.CurrentCash;
			// Turn-in is pressed twice, yet cash rises by $300 only once and the mission reads
			// Done.
			play.Do("click Canvas/MissionsPanel/TurnIn1");
			play.Do("click Canvas/MissionsPanel/TurnIn1");
			Assert.Equal(cash + 300, GameController.instance.CurrentCash);
			string screen = Screen();
			Assert.Contains("1. Build 2 feeders - Done - $300", screen);
			Assert.Contains("3. Reach 20 happiness - ", screen);
			Assert.False(play.Find("Canvas/MissionsPanel/Tier0/Ready").activeSelf);
		}

		[Fact]
		public void TheTutorialWalksANewFarmFromBuildingToItsFirstChickenAndTheCameraThenFreesTheButtonsAndSaves()
		{
			play.NewFarm();
			// A last section without hand-hold still frees the buttons held before it, past a missing shop button.
			TutorialHandler tutorial = play.Get<TutorialHandler>("TutorialHandler");
			tutorial.Sections[0].NextConnectedSection.NextConnectedSection.HandHoldMode = false;
			tutorial.AllShopButtons = tutorial.AllShopButtons.Append(null).ToArray();
			// One press passes the welcome step. The placements then follow the tutorial's order:
			// coop, feeder, trough, incubator.
			play.Do("click Canvas/TutorialPopup");
			Place("SmallCoop");
			Place("Feeder");
			Place("WaterTrough");
			Place("Incubator");
			Assert.Contains("Description: Close the shop.", Screen());
			// ShopButton closes the open shop. The incubator is then tapped at its position
			// projected to the screen, which opens its info ring.
			play.Do("click Canvas/ShopButton");
			Vector3 incubator = Camera.main.WorldToScreenPoint(play.Find("Incubator(Clone)").transform.position);
			play.Do("tap " + incubator.x + " " + incubator.y);
			play.Do("click Canvas/InfoRing/Ring/Buttons/EggShopButton");
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Assert.Contains("Description: When the egg is ready, tap it to hatch it.", Screen());
			// After 60 seconds the egg is ready, three taps hatch it, and the tutorial names the
			// first chicken from ChickenHandler.
			Play.Seconds(60);
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Incubator(Clone)/EggReady/TapButton");
			}
			Assert.Contains("Description: Meet " + ChickenHandler.instance.Chickens[0].Name + "! ", Screen());
			// The missions button stays locked until the tutorial ends.
			Assert.Contains("button Canvas/MissionsButton (not interactable)", Screen());

			play.Do("click Canvas/TutorialPopup");
			// The camera steps are passed by a drag, a pinch, a tap and another drag, in that
			// order.
			play.Do("drag 960 540 700 540");
			play.Do("pinch 960 540 200 500");
			play.Do("tap 960 540");
			play.Do("drag 960 540 1200 540");
			Assert.Contains("Description: That's it!", Screen());
			play.Do("click Canvas/TutorialPopup");

			string screen = Screen();
			Assert.DoesNotContain("Canvas/TutorialPopup", screen);
			// Carriage returns are dropped so the line end matches on any platform; the button's
			// line now ends without "(not interactable)".
			Assert.Contains("button Canvas/MissionsButton\n", screen.Replace("\r", ""));
			Assert.True(play.Get<TutorialHandler>("TutorialHandler").SectionsStorage.All(s => s.completedSection));
			// The finished tutorial writes a save. LastSave names its slot, and the file has
			// completedSection true three times.
			string saved = File.ReadAllText(play.SaveFile(PlayerPrefs.GetInt("LastSave")));
			Assert.Equal(3, saved.Split("<completedSection>true").Length - 1);
		}

		[Fact]
		public void PolledAlertsWaitForTheTutorialThenRiseAndClearWithTheirConditions()
		{
			play.NewFarm();
			AlertManager alerts = play.Get<AlertManager>("AlertManager");
			GameController game = GameController.instance;
			// No alert rises while the tutorial runs.
			Assert.Empty(alerts.CurrentAlerts);

			SkipTutorial();
			Assert.Equal(new[] { 0, 1, 2 }, alerts.ImportantAlerts.Select(a => a.AlertID));
			Assert.Contains("text   Canvas/Alerts/Important/Amount: 3", Screen());

			// A "beneath" alert clears only once its amount is passed, and comes back when it falls again.
			game.CurrentFoodAvaliable = 1;
			// One frame is enough for the poll: food at 1 clears alert 0 and marks its save
			// inactive.
			play.Frames(1);
			Assert.Equal(new[] { 1, 2 }, alerts.ImportantAlerts.Select(a => a.AlertID));
			Assert.False(alerts.AlertSaves[0].AlertActive);
			game.CurrentFoodAvaliable = 0;
			play.Frames(1);
			// With food back at 0, the alert's activation amount reads 2.
			Assert.Equal(2, alerts.AlertSaves[0].AlertActivationAmount);

			// A one-time tip, dismissed, stays away while its condition holds.
			game.AddCash(9000);
			play.Frames(1);
			play.Do("click Canvas/Alerts/Tips");
			Assert.Contains("Name: Big Farmer", Screen());
			play.Do("click Canvas/AlertPopup/AcceptButton");
			play.Frames(2);
			Assert.Empty(alerts.TipsAlerts);
			Assert.False(play.Find("Canvas/Alerts/Tips").activeSelf);
		}

		[Fact]
		public void DismissingAWarningShowsTheHalloweenNoticeOnceAndItsAcceptClosesIt()
		{
			play.NewFarm();
			SkipTutorial();
			AlertManager alerts = play.Get<AlertManager>("AlertManager");
			GameController.instance.currentEvent = ChickenLegendary.eventType.Halloween;

			// With the event set, accepting the warning opens the Halloween notice in the same
			// popup. The warning alert stays active, and HalloweenAlert is written as 1.
			alerts.ActivateWarningAlert("Not Enough Cash", "You don't have enough Cash to buy this!");
			play.Do("click Canvas/AlertPopup/AcceptButton");
			Assert.Contains("Name: The Cluckening", Screen());
			Assert.True(alerts.WarningAlert.AlertActive);
			Assert.Equal(1, PlayerPrefs.GetInt("HalloweenAlert"));

			// The second accept closes the popup and the warning, and the three important alerts
			// are left as they were.
			play.Do("click Canvas/AlertPopup/AcceptButton");
			Assert.False(play.Find("Canvas/AlertPopup").activeSelf);
			Assert.False(alerts.WarningAlert.AlertActive);
			Assert.Equal(3, alerts.ImportantAlerts.Count);

			// HalloweenAlert is already 1, so the next warning closes on its first accept.
			alerts.ActivateWarningAlert("Not Enough Cash", "You don't have enough Cash to buy this!");
			play.Do("click Canvas/AlertPopup/AcceptButton");
			Assert.False(play.Find("Canvas/AlertPopup").activeSelf);
		}

		[Fact]
		public void ExpansionOpensTheNextTierAndATurnedInLegendaryArrivesAndLiftsTheHappinessCap()
		{
			play.NewFarm();
			SkipTutorial();
			GameController game = GameController.instance;
			MissionsHandler missions = play.Get<MissionsHandler>("MissionsHandler");
			// With 4,000 more cash the expansion goes through; 45 frames let it finish, open tier
			// 1 and show its popup.
			game.AddCash(4000);
			play.Do("click Canvas/FarmInfoButton");
			play.Do("click Canvas/FarmInfoPanel/ExpandButton");
			play.Frames(45);
			Assert.True(missions.Tiers[1].Unlocked);
			Assert.Contains("Name: Farm Expanded", Screen());
			play.Do("click Canvas/AlertPopup/AcceptButton");

			// Ten chickens as the farm counts them meet the legendary's mission.
			ChickenHandler.instance.ChickenAmountNormal = 10;
			// The 20 frames let the handler mark mission 5 Ready, and Tier1 switches the panel to
			// that tier's list.
			play.Frames(20);
			play.Do("click Canvas/MissionsButton");
			play.Do("click Canvas/MissionsPanel/Tier1");
			Assert.Contains("5. Have 10 chickens - Ready! - Popahkay joins your farm", Screen());
			// Turned in twice, the legendary still arrives only once: ChickenAmountLegendary is 1.
			play.Do("click Canvas/MissionsPanel/TurnIn5");
			play.Do("click Canvas/MissionsPanel/TurnIn5");

			// The first legendary is marked unlocked in prefs and counted. It is shown with its UI
			// and camera, raises the happiness cap effect to 20 and joins the farm's active AI.
			ChickenLegendary legend = ChickenHandler.instance.LegendaryChooks[0];
			Assert.Equal(1, PlayerPrefs.GetInt(legend.UnlockString));
			Assert.Equal(1, ChickenHandler.instance.ChickenAmountLegendary);
			Assert.True(play.Find("Canvas/LegendUI").activeSelf);
			Assert.Equal(12, game.LegendaryCamera.m_Priority);
			Assert.Equal(20, game.LegendaryHappinessCapEffect);
			Assert.Contains(legend.InScene.GetComponent<ChickenAI>(), AIManager.activeOnFarm);

			// After 150 frames the arrival is over: the UI hides, the target camera is off and the
			// chicken wanders.
			play.Frames(150);
			Assert.False(play.Find("Canvas/LegendUI").activeSelf);
			Assert.False(game.usingTargetCam);
			Assert.Equal("Wander", legend.InScene.GetComponent<ChickenAI>().currentState);
		}

		[Fact]
		public void ConnectedSectionsStartAtTheirFirstStepAndAQuitTutorialResumesAtItsStep()
		{
			play.NewFarm();
			TutorialHandler tutorial = play.Get<TutorialHandler>("TutorialHandler");
			GameController game = GameController.instance;
			Assert.Contains("button Canvas/MissionsButton (not interactable)", Screen());
			// The harness answers a click on a disabled button with this message and does not
			// click.
			Assert.Equal("ShopButton is not enabled", play.Do("click Canvas/ShopButton").Trim());

			play.Do("click Canvas/TutorialPopup");
			play.Do("click Canvas/ShopButton");
			Assert.True(play.Find("Canvas/ShopPanel").activeSelf);
			Assert.Equal("FunButton is not enabled", play.Do("click Canvas/ShopPanel/Main/FunButton").Trim());
			// Opening the shop moves section 0 to step 2, and FunButton stays locked.
			Assert.Equal(2, tutorial.SectionsStorage[0].reachedStep);
			Place("SmallCoop");

			// Six presses walk section 0 to its end, and zooming is still locked.
			for (int i = 0; i < 6; i++)
			{
				play.Do("click Canvas/TutorialPopup");
			}
			Assert.True(tutorial.SectionsStorage[0].completedSection);
			Assert.Contains("Description: Close the shop.", Screen());
			Assert.False(game.zoomingUnlocked);

			// With no egg in an incubator the hatch step passes by itself.
			play.Do("click Canvas/ShopButton");
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Canvas/TutorialPopup");
			}
			play.Frames(1);
			Assert.StartsWith("Meet ", tutorial.TutorialDescriptionField.text);
			play.Do("click Canvas/TutorialPopup");
			Assert.Contains("Description: Drag with one finger to look around.", Screen());
			// The press on the meeting step unlocks panning, zooming and rotating together, before
			// the camera steps begin.
			Assert.True(game.panningUnlocked && game.zoomingUnlocked && game.rotatingUnlocked);

			play.Do("drag 960 540 700 540");
			Assert.Contains("Description: Pinch with two fingers to zoom.", Screen());

			// Quit after the auto-save: Continue resumes the tutorial at the step it reached, not from its start;
			// once it is done the loaded farm's alerts rise.
			for (int i = 0; i < 61; i++)
			{
				EngineLoop.Step(1f);
			}
			// The 61 one-second steps have passed the auto-save, which holds the pinch step.
			// Continue resumes there, with the missions button still locked.
			play.Restart();
			play.Do("click Canvas/ContinueButton");
			play.Frames(60);
			Assert.True(play.Get<TutorialHandler>("TutorialHandler").InTutorial);
			Assert.Contains("Description: Pinch with two fingers to zoom.", Screen());
			Assert.Contains("button Canvas/MissionsButton (not interactable)", Screen());
			// Skipping the rest ends the tutorial and frees the buttons.
			SkipTutorial();
			play.Frames(2);
			Assert.False(play.Get<TutorialHandler>("TutorialHandler").InTutorial);
			Assert.True(GameController.instance.rotatingUnlocked);
			string screen = Screen();
			Assert.Contains("button Canvas/MissionsButton\n", screen.Replace("\r", ""));
			// Only now do the loaded farm's important alerts rise: two of them, with the coop
			// placed.
			Assert.Contains("text   Canvas/Alerts/Important/Amount: 2", screen);
			Assert.NotNull(play.Find("SmallCoop(Clone)"));
		}
	}
}
