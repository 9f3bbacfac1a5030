/*
 * Drives the whole game through the Play harness as a player would, with text commands such as
 * click, drag, tap, pinch, wait and screen, and with call to run a GameController method directly.
 * The helpers build on one another. NewFarm starts a farm past the tutorial and places buildings,
 * each through Shop, which opens the right shop panel and presses the entry, and Place, which
 * drags the ghost to the next free spot and buys it. TapOn turns a world position into a screen
 * point with the main camera, Delete selects a building and presses Delete in construction mode,
 * and Warning reads and accepts the alert.
 */
using System;
using System.Linq;
using Cinemachine;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
	/// <summary>The farm's camera, world taps, building shop, placing, construction mode, upgrades, expansion and
	/// drones, from the main menu.</summary>
	public class BuildTests : IDisposable
	{
		/// <summary>
		/// xUnit makes a new instance for every test, so each test plays on its own Play, which
		/// Dispose tears down.
		/// </summary>
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		/// <summary>
		/// Read on every use instead of being cached in a field.
		/// </summary>
		GameController Game
		{
			get { return GameController.instance; }
		}

		ConstructionHandler Construction
		{
			get { return ConstructionHandler.instance; }
		}

		string Text(string path)
		{
			return play.Get<TMP_Text>(path).text;
		}

		/// <summary>
		/// activeInHierarchy also needs every parent to be active, so a panel under a hidden parent
		/// counts as hidden.
		/// </summary>
		bool Shown(string path)
		{
			return play.Find(path).activeInHierarchy;
		}

		/// <summary>A new farm past the tutorial, with the buildings named placed apart.</summary>
		void NewFarm(params string[] buildings)
		{
			// Each building goes to the next of the six Spots, through the placed counter that
			// this method shares with Place.
			play.NewFarm();
			play.FinishTutorial();
			foreach (string name in buildings)
			{
				Place(name);
			}
		}

		// Screen points around the middle, where each new ghost appears and is dragged from.
		static readonly int[][] Spots = { new[] { 1300, 540 }, new[] { 620, 540 }, new[] { 960, 800 }, new[] { 960, 280 }, new[] { 1300, 800 }, new[] { 620, 280 } };

		int placed;

		/// <summary>Opens the shop on a building's panel and presses the building: its ghost appears mid-screen.</summary>
		void Shop(string name)
		{
			// The shop button is pressed only when the panel is hidden.
			if (!Shown("Canvas/ShopPanel"))
			{
				play.Do("click Canvas/ShopButton");
			}
			// Building names carry spaces and the UI paths do not, so Small Coop is matched by
			// SmallCoop.
			Building building = Game.BaseBuildings.First(b => b.Name.Replace(" ", "") == name);
			// When the category panel is hidden and Main is not showing either, the current
			// panel's back button leads to Main first; Main then opens the category.
			if (!Shown("Canvas/ShopPanel/" + building.Category))
			{
				if (!Shown("Canvas/ShopPanel/Main"))
				{
					play.Do("click Canvas/ShopPanel/" + play.Get<UIHandler>("UIHandler").ShopPanelVariables.CurrentShopPanel.panelType + "/BackButton");
				}
				play.Do("click Canvas/ShopPanel/Main/" + building.Category + "Button");
			}
			play.Do("click Canvas/ShopPanel/" + building.Category + "/" + name);
		}

		void Place(string name)
		{
			Shop(name);
			// This is a post-increment, so the first Place uses Spots[0], (1300, 540), and the
			// second uses Spots[1].
			int[] spot = Spots[placed++];
			// The ghost appears at the screen's centre, 960 540, so the drag starts there; the
			// building is bought after 0.3 seconds.
			play.Do("drag 960 540 " + spot[0] + " " + spot[1]);
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
		}

		string ScreenPoint(Vector3 position)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(position);
			// Invariant formatting keeps a dot as the decimal mark, so the command reads two
			// numbers whatever the machine's culture.
			return FormattableString.Invariant($"{screen.x} {screen.y}");
		}

		void TapOn(string building)
		{
			TapOn(play.Find(building));
		}

		void TapOn(GameObject building)
		{
			play.Do("tap " + ScreenPoint(building.transform.position));
		}

		/// <summary>Selects a building, enters construction mode with it and presses Delete.</summary>
		void Delete(GameObject building)
		{
			// If the mode is already on, it is switched off first, so the tap selects the building
			// and the next press enters the mode with it selected.
			if (Construction.InConstructionMode)
			{
				play.Do("click Canvas/ConstructionModeButton");
			}
			TapOn(building);
			play.Do("click Canvas/ConstructionModeButton");
			play.Do("click Canvas/InfoRing/Ring/Edit/DeleteButton");
		}

		/// <summary>Plays in real time until the condition holds or the time is up.</summary>
		bool Until(Func<bool> done, float seconds)
		{
			// Time is the sum of 0.2-second waits, so 15 seconds allow up to 75 waits. The
			// condition is checked once more at the end, so it may turn true on the last wait.
			for (float waited = 0f; !done() && waited < seconds; waited += 0.2f)
			{
				play.Do("wait 0.2");
			}
			return done();
		}

		/// <summary>The warning shown, if any, then accepted.</summary>
		string Warning()
		{
			// Gives "none" when no alert is showing; Accept is clicked either way.
			string shown = Shown("Canvas/AlertPopup") ? Text("Canvas/AlertPopup/Name") : "none";
			play.Do("click Canvas/AlertPopup/AcceptButton");
			return shown;
		}

		[Fact]
		public void TouchPansZoomsAndTurnsTheCameraOnceUnlocked()
		{
			play.Do("click Canvas/NewGameButton");
			play.Frames(5);
			Transform holder = play.Find("CameraHolder").transform;
			// Before the tutorial is finished, a drag leaves the holder where it is; after
			// NewFarm, the same 200-pixel drag to the left pans it.
			play.Do("drag 960 540 760 540");
			Assert.Equal(Vector3.zero, holder.localPosition);

			NewFarm();
			play.Do("drag 960 540 760 540");
			Assert.True(holder.localPosition.x > 0.5f && holder.localPosition.z < -0.5f, holder.localPosition.ToString());
			play.Do("pinch 960 540 100 500");
			Assert.True(play.Get<Camera>("Main Camera").orthographicSize < 6f);
			// After a tap, a 100-pixel drag to the right must turn the holder about y.
			play.Do("tap 960 540");
			play.Do("drag 960 540 1060 540");
			Assert.NotEqual(0f, holder.eulerAngles.y);

			CinemachineVirtualCamera main = play.Get<CinemachineVirtualCamera>("CameraHolder/MainVirtualCamera");
			CinemachineVirtualCamera building = play.Get<CinemachineVirtualCamera>("CameraHolder/ConstructionVirtualCamera");
			// Construction mode raises its virtual camera's priority above the main one, and
			// leaving the mode turns that round.
			play.Do("click Canvas/ConstructionModeButton");
			Assert.True(building.m_Priority > main.m_Priority);
			play.Do("click Canvas/ConstructionModeButton");
			Assert.True(main.m_Priority > building.m_Priority);
			// The target camera button raises TargetCamera's priority to 12, and while it is on a
			// drag does not move the holder; a second press drops it to 8.
			play.Do("click Canvas/TargetCameraButton");
			Assert.Equal(12, play.Get<CinemachineVirtualCamera>("TargetCamera").m_Priority);
			Vector3 panned = holder.localPosition;
			play.Do("drag 960 540 760 540");
			Assert.Equal(panned, holder.localPosition);
			play.Do("click Canvas/TargetCameraButton");
			Assert.Equal(8, play.Get<CinemachineVirtualCamera>("TargetCamera").m_Priority);
		}

		[Fact]
		public void TapsSelectABuildingShowAChickensNameAndCloseOnEmptyGround()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			play.Do("click Canvas/ShopButton");
			TapOn("SmallCoop(Clone)");
			Assert.True(Shown("Canvas/InfoRing/Ring"));
			// The ring names the building by its public name, the first small coop being number 1.
			Assert.Equal("Small Coop 1", Text("Canvas/InfoRing/Ring/QuickInfo/Text"));
			play.Do("click Canvas/InfoRing/Ring/Buttons/UpgradeButton");
			Assert.True(Shown("Canvas/UpgradePanel"));
			Assert.Equal("LVL.1", Text("Canvas/UpgradePanel/Level"));
			// A tap on empty ground closes both the ring and the upgrade panel.
			play.Do("tap 200 900");
			Assert.False(Shown("Canvas/InfoRing/Ring"));
			Assert.False(play.Get<InfoPanelObject>("Canvas/UpgradePanel").isOpen);

			TapOn("Incubator(Clone)");
			play.Do("click Canvas/InfoRing/Ring/Buttons/EggShopButton");
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			// A normal egg is bought from the incubator; after 60 seconds, three presses of its
			// ready button give a chicken, which is then the last entry in allAIInScene.
			Play.Seconds(60);
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Incubator(Clone)/EggReady/TapButton");
			}
			ChickenInfoPopup popup = play.Get<ChickenInfoPopup>("Canvas/ChickenInfoPopup");
			// Hiding the popup first means ShowingInfoPopup can only be true if the tap opened it.
			popup.HidePopup();
			ChickenAI chicken = AIManager.allAIInScene.Last();
			// The tap aims 0.3 above the chicken's position.
			play.Do("tap " + ScreenPoint(chicken.transform.position + Vector3.up * 0.3f));
			Assert.True(popup.ShowingInfoPopup);
			Assert.Equal(chicken.ThisChicken.Name, Text("Canvas/ChickenInfoPopup/Name"));
		}

		[Fact]
		public void TheShopSwitchesPanelsShowsAnItemAndLocksItemsByFarmLevel()
		{
			NewFarm();
			play.Do("click Canvas/ShopButton");
			Assert.True(Shown("Canvas/ShopPanel/Main"));
			play.Do("click Canvas/ShopPanel/Main/ProductionButton");
			Assert.False(Shown("Canvas/ShopPanel/Main"));
			// The production panel replaces the main panel, and a small coop costs $250.
			Assert.Equal("$250", Text("Canvas/ShopPanel/Production/SmallCoop/Cost"));

			// Locked entries come after the unlocked ones, say what they wait for and start nothing.
			string screen = play.Do("screen");
			Assert.True(screen.IndexOf("Production/MediumCoop/Name") > screen.IndexOf("Production/Incubator/Name"));
			Assert.True(Shown("Canvas/ShopPanel/Production/MediumCoop/Locked"));
			Assert.Equal("Farm Level 1", Text("Canvas/ShopPanel/Production/MediumCoop/Locked/Text"));
			// Clicking a locked entry starts no construction.
			play.Do("click Canvas/ShopPanel/Production/MediumCoop");
			Assert.False(Construction.IsConstructing);

			// The info button opens the item view with the feeder's name and its $150 price; the
			// view's back button returns to the main panel, not to Production.
			play.Do("click Canvas/ShopPanel/Production/Feeder/InfoButton");
			Assert.True(Shown("Canvas/ShopPanel/Item"));
			Assert.Equal("Feeder", Text("Canvas/ShopPanel/Item/Name"));
			Assert.Equal("$150", Text("Canvas/ShopPanel/Item/Cost"));
			play.Do("click Canvas/ShopPanel/Item/BackButton");
			Assert.True(Shown("Canvas/ShopPanel/Main"));
		}

		[Fact]
		public void AGhostIsDraggedTurnedAndPlacedForItsPriceOrCancelledOrCloned()
		{
			NewFarm();
			Shop("Feeder");
			GameObject ghost = play.Find("Feeder(Clone)");
			Assert.True(Construction.IsConstructing);
			// A 180-pixel drag to the right moves the ghost to positive x and negative z.
			play.Do("drag 960 540 1140 540");
			Assert.True(ghost.transform.position.x > 1f && ghost.transform.position.z < -1f, ghost.transform.position.ToString());
			// With the rotate button held, a drag turns the ghost instead of moving it.
			play.Do("press Canvas/ConstructionUI/RotateButton");
			play.Do("drag 1500 200 1600 800");
			play.Do("release Canvas/ConstructionUI/RotateButton");
			Assert.NotEqual(0f, ghost.transform.eulerAngles.y);
			play.Do("click Canvas/ConstructionUI/CancelButton");
			// Cancel destroys the ghost, which Unity's bool conversion of a destroyed object
			// reports as false, and charges nothing.
			Assert.False(ghost);
			Assert.Equal(1000, Game.CurrentCash);

			Shop("Feeder");
			play.Do("drag 960 540 1300 540");
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
			// Buying charges the $150 price, 1000 - 150 = 850. The building gets ID 0 and the name
			// Feeder 1, the shop lists the next feeder at $188, and the food counter shows 10.
			Assert.Equal(850, Game.CurrentCash);
			Assert.Equal("Feeder 1", Game.Buildings[0].PublicFacingName);
			Assert.Equal(0, Game.Buildings[0].ID);
			Assert.Equal("$188", Text("Canvas/ShopPanel/Production/Feeder/Cost"));
			Assert.Contains("text   Canvas/Counters/Food: 10", play.Do("screen"));

			Shop("Feeder");
			play.Do("drag 960 540 960 300");
			play.Do("wait 0.3");
			// Clone buys the ghost for $188, 850 - 188 = 662, and leaves a new ghost, which after
			// one frame sits at x 2.9 to 3.
			play.Do("click Canvas/ConstructionUI/CloneButton");
			Assert.Equal(662, Game.CurrentCash);
			Assert.Equal("Feeder 2", Game.Buildings[1].PublicFacingName);
			Assert.True(Construction.IsConstructing);
			play.Frames(1);
			Assert.InRange(Construction.CurrentBuildingObj.transform.position.x, 2.9f, 3f);

			// A building selected while the ghost is out stays when the mode opens and closes; the ghost goes.
			GameObject placed = Game.inScene[0].gameObject;
			play.Do("click Canvas/ShopButton");
			TapOn(placed);
			play.Do("click Canvas/ConstructionModeButton");
			play.Do("click Canvas/ConstructionModeButton");
			// placed != null uses Unity's equality, which is true only while the object is not
			// destroyed. With two BuildingInScene objects left, the ghost is the one that went.
			Assert.True(placed != null);
			Assert.Equal(2, Object.FindObjectsOfType<BuildingInScene>().Length);
		}

		[Fact]
		public void ConstructionModeMovesAPlacedBuildingAndDeletesOneForHalfItsPrice()
		{
			NewFarm("SmallCoop", "Feeder", "Feeder");
			play.Do("click Canvas/ShopButton");
			// With nothing selected the mode opens on its camera; the building tapped then is the one edited.
			play.Do("click Canvas/ConstructionModeButton");
			// The title and usingConstructionCam both show that the mode is on.
			Assert.True(Shown("Canvas/ConstructionModeTitle"));
			Assert.True(Game.usingConstructionCam);
			GameObject coop = play.Find("SmallCoop(Clone)");
			TapOn(coop);
			Assert.Same(coop, Construction.CurrentBuildingObj);
			// While a building is edited, the ring shows its Edit buttons in place of the normal
			// ones.
			Assert.True(Shown("Canvas/InfoRing/Ring/Edit"));
			Assert.False(Shown("Canvas/InfoRing/Ring/Buttons"));
			Vector3 before = coop.transform.position;
			// The coop is dragged from its own screen point towards the lower middle of the
			// screen.
			play.Do("drag " + ScreenPoint(before) + " 960 300");
			play.Do("wait 0.3");

			// Tapping another building places the coop and edits that one; its Move button drags it with the finger.
			GameObject feeder = play.Find("Feeder(Clone)");
			TapOn(feeder);
			// The coop moved more than 2 units and its stored buildingPosition now matches, so the
			// move was saved.
			Assert.True(Vector3.Distance(before, coop.transform.position) > 2f);
			Assert.Equal(coop.transform.position, Game.Buildings[0].buildingPosition.Value());
			Assert.Same(feeder, Construction.CurrentBuildingObj);
			Vector3 from = feeder.transform.position;
			Vector3 finger = Camera.main.WorldToScreenPoint(from);
			play.Do("press Canvas/InfoRing/Ring/Edit/MoveButton");
			// A 40-pixel drag from the feeder's own screen point, with Move held, must move it
			// between 0.1 and 1.5 units.
			play.Do(FormattableString.Invariant($"drag {finger.x} {finger.y} {finger.x + 40} {finger.y}"));
			play.Do("release Canvas/InfoRing/Ring/Edit/MoveButton");
			Assert.InRange(Vector3.Distance(from, feeder.transform.position), 0.1f, 1.5f);
			play.Do("click Canvas/ConstructionModeButton");
			Assert.False(Shown("Canvas/ConstructionModeTitle"));

			TapOn(feeder);
			play.Do("click Canvas/ConstructionModeButton");
			play.Do("click Canvas/InfoRing/Ring/Edit/DeleteButton");
			// The first Delete press only raises the warning, which Warning accepts; the feeder
			// goes on the second press.
			Assert.Equal("Delete Building", Warning());
			Assert.True(feeder != null);
			play.Do("click Canvas/InfoRing/Ring/Edit/DeleteButton");
			Assert.True(feeder == null);
			// The refund is 94, half of $188, the price the shop lists for a feeder once this one
			// is gone. The deleted entry keeps its slot, with ID -1.
			Assert.Equal(1000 - 250 - 150 - 188 + 94, Game.CurrentCash);
			Assert.Equal(-1, Game.Buildings[1].ID);
			Assert.Equal("$188", Text("Canvas/ShopPanel/Production/Feeder/Cost"));

			// Still in the mode, the other feeder tapped is the one deleted (the first tap after a delete is let go).
			TapOn("Feeder(Clone)");
			TapOn("Feeder(Clone)");
			play.Do("click Canvas/InfoRing/Ring/Edit/DeleteButton");
			Assert.Equal("Delete Building", Warning());
			play.Do("click Canvas/InfoRing/Ring/Edit/DeleteButton");
			// The last feeder refunds 75, half of its $150 price.
			Assert.Equal(1000 - 250 - 150 - 188 + 94 + 75, Game.CurrentCash);
		}

		[Fact]
		public void UpgradesRaiseABuildingsLevelToItsMaxAndAnIncubatorsMultiplier()
		{
			NewFarm("SmallCoop", "Incubator");
			play.Do("click Canvas/ShopButton");
			TapOn("SmallCoop(Clone)");
			play.Do("click Canvas/InfoRing/Ring/Buttons/UpgradeButton");
			// A level 1 coop upgrades for $225 and holds 4 chickens.
			Assert.Equal("$225", Text("Canvas/UpgradePanel/UpgradeButton/Cost"));
			Assert.Contains("text   Canvas/UpgradePanel/maxChickenHolder/maxChickensCurrText: 4", play.Do("screen"));
			play.Do("click Canvas/UpgradePanel/UpgradeButton");
			// Cash lands on 225, so it held 450 before. Level 2 raises MaxSpace to 6, shows the
			// Level2 object and doubles the next price to $450.
			Assert.Equal(225, Game.CurrentCash);
			Assert.Equal("LVL.2", Text("Canvas/UpgradePanel/Level"));
			Assert.Equal(6, Game.MaxSpace);
			Assert.True(Shown("SmallCoop(Clone)/Level2"));
			Assert.Equal("$450", Text("Canvas/UpgradePanel/UpgradeButton/Cost"));
			// Adding 225 gives exactly $450. Level 3 is the maximum, so the cost reads Max LVL and
			// the button hides.
			play.Do("call GameController:GameController.AddCash 225");
			play.Do("click Canvas/UpgradePanel/UpgradeButton");
			Assert.Equal("LVL.3", Text("Canvas/UpgradePanel/Level"));
			Assert.Equal("Max LVL", Text("Canvas/UpgradePanel/UpgradeButton/Cost"));
			Assert.False(Shown("Canvas/UpgradePanel/UpgradeButton"));

			play.Do("call GameController:GameController.AddCash 200");
			TapOn("Incubator(Clone)");
			// The panel now shows the incubator: level 0, no chicken count and an upgrade cost of
			// $200.
			Assert.Equal("LVL.0", Text("Canvas/UpgradePanel/Level"));
			Assert.DoesNotContain("maxChickensCurrText", play.Do("screen"));
			Assert.Equal("$200", Text("Canvas/UpgradePanel/UpgradeButton/Cost"));
			play.Do("click Canvas/UpgradePanel/UpgradeButton");
			// Spending exactly $200 leaves 0 and sets the incubator's multiplier to 1.5; the next
			// level costs $400.
			Assert.Equal(0, Game.CurrentCash);
			Assert.Equal(1.5f, Game.Buildings[1].Multiplier.Multi);
			Assert.Equal("LVL.1", Text("Canvas/UpgradePanel/Level"));
			Assert.Equal("$400", Text("Canvas/UpgradePanel/UpgradeButton/Cost"));

			// A drained feeder is refilled from the ring for its missing stock.
			play.Do("call GameController:GameController.AddCash 200");
			Place("Feeder");
			play.Do("click Canvas/ShopButton");
			Play.Seconds(91);
			// After 91 seconds the new feeder holds 7 of its 10.
			Assert.Equal(7, Game.Buildings[2].DrainingClass().UsedAmount);
			TapOn("Feeder(Clone)");
			play.Do("click Canvas/InfoRing/Ring/Buttons/RefillButton");
			Assert.Equal(10, Game.Buildings[2].DrainingClass().UsedAmount);
			// The refill costs 2 per missing unit, 3 × 2 = 6, taken from the 50 left after the
			// $150 feeder.
			Assert.Equal(50 - 3 * 2, Game.CurrentCash);
			// Removing the last 44 leaves nothing, so 30 seconds later the stock is 9 and the
			// refill is refused.
			play.Do("call GameController:GameController.RemoveCash 44");
			Play.Seconds(30);
			play.Do("click Canvas/InfoRing/Ring/Buttons/RefillButton");
			Assert.Equal("Not Enough Cash", Warning());
			Assert.Equal(9, Game.Buildings[2].DrainingClass().UsedAmount);
		}

		[Fact]
		public void TheNextFarmLevelGrowsTheFarmSwapsItsBorderUnlocksItsItemsAndZoomsOut()
		{
			NewFarm();
			// 1000 + 4500 = 5500 pays the $5,000 expansion and leaves 500; 40 frames run before
			// the checks.
			play.Do("call GameController:GameController.AddCash 4500");
			play.Do("click Canvas/FarmInfoButton");
			Assert.Equal("$5,000", Text("Canvas/FarmInfoPanel/ExpandButton/Cost"));
			play.Do("click Canvas/FarmInfoPanel/ExpandButton");
			play.Frames(40);

			FarmBoundsHandler bounds = play.Get<FarmBoundsHandler>("FarmBounds");
			Assert.Equal(1, bounds.CurrentFarmLevel);
			Assert.Equal(500, Game.CurrentCash);
			Assert.Equal("$25,000", Text("Canvas/FarmInfoPanel/ExpandButton/Cost"));
			// The border for level 1 is loaded as its own scene, beside Farm and AIScene.
			Assert.Contains("scenes: Farm, AIScene, FarmBorder1\n", play.Do("screen"));
			Assert.Equal(new Vector3(0f, 0f, -15f), play.Find("FarmBounds/Wall0").transform.localPosition);
			// The farm grows to 30 x 30: the first wall sits 15 from the centre, and the path grid
			// matches that size.
			Assert.Equal(new Vector2(30f, 30f), Grid.instance.gridWorldSize);
			CinemachineVirtualCamera lens = play.Get<CinemachineVirtualCamera>("CameraHolder/MainVirtualCamera");
			// The main camera zooms out to an orthographic size of 8.3, and a pinch then brings it
			// to between 7.5 and 8.2.
			Assert.Equal(8.3f, lens.m_Lens.OrthographicSize, 2);
			play.Do("pinch 960 540 300 400");
			Assert.InRange(lens.m_Lens.OrthographicSize, 7.5f, 8.2f);
			// Level 1 also unlocks the second mission tier and the medium coop, which now lists
			// before the large coop.
			Assert.True(play.Get<MissionsHandler>("MissionsHandler").Tiers[1].Unlocked);
			play.Do("click Canvas/ShopButton");
			play.Do("click Canvas/ShopPanel/Main/ProductionButton");
			Assert.False(Shown("Canvas/ShopPanel/Production/MediumCoop/Locked"));
			string screen = play.Do("screen");
			Assert.True(screen.IndexOf("Production/MediumCoop/Name") < screen.IndexOf("Production/LargeCoop/Name"));
			// FarmBounds takes the level 0 bounds with each extent four times over.
			Assert.Equal(bounds.Level0Bounds.extents * 4, new GameObject("Bounds").AddComponent<FarmBounds>().theFarmBounds.extents);
		}

		[Fact]
		public void PlacingIsRefusedOnAnOverlapExceptForPathsAndPastTheBuildingCap()
		{
			NewFarm();
			// A ghost dragged just past the farm's edge may not be placed.
			Shop("Path");
			play.Do("drag 960 540 " + ScreenPoint(new Vector3(10.5f, 0f, 0f)));
			Assert.False(Construction.CanPlace);
			play.Do("click Canvas/ConstructionUI/CancelButton");
			Game.Buildings = Game.Buildings.Take(2).ToArray();
			// The feeder is bought where it appears, at the screen's centre, for 1000 - 150 = 850.
			Shop("Feeder");
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
			// The water trough appears on the same spot and overlaps the feeder, so it cannot be
			// placed; neither Buy nor Clone charges anything or ends construction.
			Shop("WaterTrough");
			play.Do("wait 0.3");
			Assert.False(Construction.CanPlace);
			play.Do("click Canvas/ConstructionUI/BuyButton");
			Assert.True(Construction.IsConstructing);
			Assert.Equal(850, Game.CurrentCash);
			play.Do("click Canvas/ConstructionUI/CloneButton");
			Assert.Equal(850, Game.CurrentCash);
			play.Do("click Canvas/ConstructionUI/CancelButton");

			// A path may lie over the feeder and costs $5, 850 - 5 = 845.
			Shop("Path");
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
			Assert.Equal(845, Game.CurrentCash);
			Shop("Path");
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
			// The next path is refused with Max Buildings!, costs nothing and ends construction,
			// leaving two buildings in the scene.
			Assert.Equal("Max Buildings!", Warning());
			Assert.Equal(845, Game.CurrentCash);
			Assert.False(Construction.IsConstructing);
			Assert.Equal(2, Object.FindObjectsOfType<BuildingInScene>().Length);
		}

		[Fact]
		public void TooLittleCashWarnsAndChangesNothing()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough");
			// Removing 400 leaves 50, too little for an incubator, a coop upgrade or an expansion,
			// so each one warns or does nothing and spends nothing.
			play.Do("call GameController:GameController.RemoveCash 400");
			Shop("Incubator");
			Assert.Equal("Not Enough Cash", Warning());
			Assert.False(Construction.IsConstructing);
			play.Do("click Canvas/ShopButton");
			TapOn("SmallCoop(Clone)");
			play.Do("click Canvas/InfoRing/Ring/Buttons/UpgradeButton");
			play.Do("click Canvas/UpgradePanel/UpgradeButton");
			Assert.Equal("Not Enough Cash", Warning());
			Assert.Equal(1, Game.Buildings[0].CurrLevel);
			play.Do("click Canvas/FarmInfoButton");
			play.Do("click Canvas/FarmInfoPanel/ExpandButton");
			Assert.Equal(0, play.Get<FarmBoundsHandler>("FarmBounds").CurrentFarmLevel);
			Assert.Equal(50, Game.CurrentCash);
		}

		[Fact]
		public void DeletingIsRefusedOnAShortageOrAnIncubatingEggAndMovesAChickenToAnotherCoop()
		{
			NewFarm();
			// placed counts on from 0, so the five buildings take the first five spots.
			play.Do("call GameController:GameController.AddCash 1000");
			foreach (string name in new[] { "SmallCoop", "Feeder", "WaterTrough", "Incubator", "SmallCoop" })
			{
				Place(name);
			}
			play.Do("click Canvas/ShopButton");
			TapOn("Incubator(Clone)");
			play.Do("click Canvas/InfoRing/Ring/Buttons/EggShopButton");
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			// Deleting the incubator while its egg incubates is refused with a warning.
			Delete(play.Find("Incubator(Clone)"));
			Assert.Equal("Incubating Egg!", Warning());

			// Construction mode is left before the egg is hatched.
			play.Do("click Canvas/ConstructionModeButton");
			Play.Seconds(60);
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Incubator(Clone)/EggReady/TapButton");
			}
			Delete(play.Find("Feeder(Clone)"));
			// With a chicken to feed, the only feeder cannot be deleted.
			Assert.Equal("Food Shortage!", Warning());
			Assert.NotNull(play.Find("Feeder(Clone)"));

			global::Chicken chicken = ChickenHandler.instance.Chickens[0];
			int home = chicken.AssignedCoopID;
			play.Do("click Canvas/OptionsButton");
			// The deletion skip option drops the confirmation, so one Delete press removes the
			// coop and Warning finds no popup.
			play.Do("toggle Canvas/OptionsPanel/DeletionSkipToggle");
			play.Do("click Canvas/OptionsPanel/CloseButton");
			Delete(Game.inScene.First(b => b.thisBuilding.ID == home).gameObject);
			Assert.Equal("none", Warning());
			Assert.Equal(-1, Game.Buildings[home].ID);
			// The chicken moves to the other coop, whose used space is then 1, and only one small
			// coop stays in the scene.
			Assert.NotEqual(home, chicken.AssignedCoopID);
			Assert.Equal(1, Game.Buildings[chicken.AssignedCoopID].UsedAmountOf(Building.GiveType.Space));
			Assert.Single(Game.inScene, b => b.thisBuilding.Name == "Small Coop");
		}

		[Fact]
		public void ADroneFliesToADrainingBuildingRefillsItAndComesBack()
		{
			NewFarm();
			// 36,000 covers both expansions, $5,000 and $25,000, before the drone hub is placed.
			play.Do("call GameController:GameController.AddCash 35000");
			play.Do("click Canvas/FarmInfoButton");
			play.Do("click Canvas/FarmInfoPanel/ExpandButton");
			play.Frames(40);
			play.Do("click Canvas/FarmInfoButton");
			play.Do("click Canvas/FarmInfoPanel/ExpandButton");
			play.Frames(40);
			Place("DroneHub");
			Place("Feeder");
			play.Do("click Canvas/ShopButton");
			// 170 seconds and 400 frames drain the feeder to 4.
			Play.Seconds(170);
			play.Frames(400);
			Building feeder = Game.Buildings[1];
			Assert.Equal(4, feeder.DrainingClass().UsedAmount);
			DroneScript drone = Object.FindObjectOfType<DroneScript>();
			Vector3 home = play.Find("DroneHub(Clone)").transform.position;
			long cash = Game.CurrentCash;

			// The drone wakes ten seconds into the game's clock, which is real time, and hovers five seconds.
			Assert.True(Until(() => Vector3.Distance(drone.transform.position, home) > 3f, 15f));
			// The drone's target is the feeder's BuildingInScene.
			Assert.Same(play.Find("Feeder(Clone)").GetComponent<BuildingInScene>(), drone.currentTarget);
			Assert.True(Until(() => feeder.DrainingClass().UsedAmount == 10, 10f));
			// The drone's refill costs 2 per missing unit, 6 × 2 = 12, the same rate as a refill
			// from the ring.
			Assert.Equal(cash - 6 * 2, Game.CurrentCash);
			// The drone must then be back at its station, within 2 units of the hub.
			Assert.True(Until(() => drone.atStation, 5f));
			Assert.True(Vector3.Distance(drone.transform.position, home) < 2f);

			// The hub removed while its drone has claimed the feeder leaves the feeder free to claim.
			BuildingInScene target = play.Find("Feeder(Clone)").GetComponent<BuildingInScene>();
			// Draining the feeder again by hand makes the drone claim it within 6 seconds.
			feeder.DrainingClass().UsedAmount = 4;
			Assert.True(Until(() => drone.currentTarget == target, 6f));
			Delete(play.Find("DroneHub(Clone)"));
			Assert.Equal("Delete Building", Warning());
			play.Do("click Canvas/InfoRing/Ring/Edit/DeleteButton");
			// DroneManager.CanRefilObject must turn true within 2 seconds of the hub's deletion.
			Assert.True(Until(() => DroneManager.CanRefilObject(target), 2f));
		}
	}
}
