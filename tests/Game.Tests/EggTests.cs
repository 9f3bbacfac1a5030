/*
 * Play-mode tests of the farm's eggs and chickens, driven through the real UI by text commands
 * such as click, drag and tap sent through a Play session. Each test builds a farm with NewFarm,
 * which places shop buildings through Place at fixed screen spots. OpenEggShop and Hatch then buy
 * and hatch eggs in an incubator. Assertions read state back from ChickenHandler, GameController,
 * the menus and the alerts. The fields placed, leaving and left carry state between helper calls
 * within one test.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The farm's eggs and chickens from the main menu: the egg shop and hatching, laying and selling, the
	/// chicken menu, unhappy chickens leaving.</summary>
	public class EggTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		ChickenHandler Chickens
		{
			get { return play.Get<ChickenHandler>("ChickenHandler"); }
		}

		GameController Game
		{
			get { return play.Get<GameController>("GameController"); }
		}

		string Text(string path)
		{
			return play.Get<TMPro.TMP_Text>(path).text;
		}

		/// <summary>A new farm past the tutorial, with the production buildings named (placed apart).</summary>
		void NewFarm(params string[] buildings)
		{
			play.NewFarm();
			play.FinishTutorial();
			foreach (string name in buildings)
			{
				Place(name);
			}
		}

		// Screen points around the middle, where each ghost appears: the middle stays free to grab the next one.
		static readonly int[][] Spots = { new[] { 1300, 540 }, new[] { 620, 540 }, new[] { 960, 280 }, new[] { 960, 800 }, new[] { 1300, 800 }, new[] { 620, 280 } };

		int placed;

		/// <summary>Buys a building from the shop (a production one, or "Category/Name") and places it at the next spot.</summary>
		void Place(string name)
		{
			// A bare name such as "Incubator" is looked up under Production.
			// "Decoration/FlowerBed" opens the Decoration tab and clicks FlowerBed.
			string category = name.Contains('/') ? name.Split('/')[0] : "Production";
			if (!play.Find("Canvas/ShopPanel").activeSelf)
			{
				play.Do("click Canvas/ShopButton");
			}
			if (!play.Find("Canvas/ShopPanel/" + category).activeSelf)
			{
				play.Do("click Canvas/ShopPanel/Main/" + category + "Button");
			}
			play.Do("click Canvas/ShopPanel/" + category + "/" + name.Split('/').Last());
			int[] spot = Spots[placed++];
			// The bought ghost appears at the screen middle (960, 540) and is dragged out to the
			// spot. The short wait lets it settle before Buy is pressed.
			play.Do("drag 960 540 " + spot[0] + " " + spot[1]);
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
		}

		void TapOn(GameObject building)
		{
			// Buildings are tapped at their projected screen position, as a player would tap them.
			Vector3 screen = Camera.main.WorldToScreenPoint(building.transform.position);
			play.Do("tap " + screen.x + " " + screen.y);
		}

		/// <summary>Closes the building shop, taps an incubator (the first empty one, else the first) and opens its egg
		/// shop from the ring.</summary>
		void OpenEggShop()
		{
			// The open building shop is closed first.
			if (play.Find("Canvas/ShopPanel").activeSelf)
			{
				play.Do("click Canvas/ShopButton");
			}
			BuildingInScene[] incubators = UnityEngine.Object.FindObjectsOfType<BuildingInScene>().Where(b => b.isIncubator).ToArray();
			// Prefers an incubator with no egg (IncEggID of -1). If every incubator is busy it
			// falls back to the first one. The fallback throws when the farm has no incubator.
			TapOn((incubators.FirstOrDefault(b => b.thisBuilding.IncEggID == -1) ?? incubators[0]).gameObject);
			if (!play.Find("Canvas/EggShopPanel").activeSelf)
			{
				play.Do("click Canvas/InfoRing/Ring/Buttons/EggShopButton");
			}
		}

		string Warning()
		{
			// Returns the popup's title, or "none" if no popup is open. AcceptButton is clicked
			// either way, so any popup is closed afterwards.
			string shown = play.Find("Canvas/AlertPopup").activeSelf ? Text("Canvas/AlertPopup/Name") : "none";
			play.Do("click Canvas/AlertPopup/AcceptButton");
			return shown;
		}

		/// <summary>Buys a normal egg in the incubator and taps it out once it is ready.</summary>
		ChickenAI Hatch()
		{
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			// Sixty seconds covers a normal egg's hatch time. The three taps on TapButton are what
			// release the chicken.
			Play.Seconds(60);
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Incubator(Clone)/EggReady/TapButton");
			}
			// The newest chicken AI is the one just hatched.
			return AIManager.allAIInScene.Last();
		}

		[Fact]
		public void AnEggBoughtInTheIncubatorKeepsItsTimeOverASaveAndHatchesIntoANewChicken()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			OpenEggShop();
			Assert.Equal("$100", Text("Canvas/EggShopPanel/NormalEggButton/Cost"));
			play.Do("click Canvas/EggShopPanel/NormalEggButton");

			// The first normal egg costs $100 and leaves $50. Its price then rises to $115 for the
			// next one.
			Assert.Equal(50, Game.CurrentCash);
			Assert.Equal("$115", Text("Canvas/EggShopPanel/NormalEggButton/Cost"));
			Assert.StartsWith("Incubator 1: Normal egg, ", Text("Canvas/EggShopPanel/Incubator"));
			Play.Seconds(10);
			play.Do("call SaveLoadHandler:SaveLoadHandler.Save");
			play.Restart();
			play.Do("click Canvas/ContinueButton");
			play.Frames(90);
			Egg egg = Chickens.IncubatingEggs[0];
			// Ten seconds passed before the save. The remaining time after loading is checked
			// within a range because loading itself also takes frames.
			Assert.InRange(egg.RemainingHatchTime(), 15f, 21f);
			Assert.False(play.Find("Incubator(Clone)/EggReady").activeSelf);

			Play.Seconds(21);
			Assert.True(play.Find("Incubator(Clone)/EggReady").activeSelf);
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Incubator(Clone)/EggReady/TapButton");
			}

			global::Chicken chicken = Chickens.Chickens[0];
			Assert.True(chicken.isAssigned);
			Assert.Contains(chicken.Name, Chickens.NameList);
			Assert.StartsWith(chicken.Name + " ", chicken.myBio.bio);
			ChickenAI ai = AIManager.allAIInScene.Single();
			Assert.Equal("AIScene", ai.gameObject.scene.name);
			Assert.Same(Chickens.ChickenNormalMaterials[chicken.AssignedMaterialID], ai.GetComponentInChildren<Renderer>().material);
			Assert.Equal(chicken.Name, Text("Canvas/ChickenInfoPopup/Name"));
			Assert.True(AlertNamed("A New Chicken").AlertActive);
			// Hatching frees the incubator again.
			Assert.Equal(-1, Game.Buildings.First(b => b.Name == "Incubator").IncEggID);
		}

		[Fact]
		public void EggChecksComeInTheCodesOrderEachWithItsWarning()
		{
			NewFarm("Incubator");
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/GoldenEggButton");
			// The first click on an egg button only selects that egg in the panel. A second click
			// on the same button tries to buy it, which is why each check below clicks twice.
			Assert.Equal("Golden Egg", Text("Canvas/EggShopPanel/Egg/Name"));
			play.Do("click Canvas/EggShopPanel/GoldenEggButton");
			Assert.Equal("Not Enough Cash!", Warning());
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Assert.Equal("Not Enough Space!", Warning());
			Place("SmallCoop");
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			// The checks fire one at a time in this order: cash, space, water, food, happiness, an
			// occupied incubator. Each Place adds what the previous warning asked for.
			Assert.Equal("Not Enough Water!", Warning());
			Place("WaterTrough");
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Assert.Equal("Not Enough Food!", Warning());
			Place("Feeder");
			play.Do("call GameController:GameController.DebugAddCash");
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/RareEggButton");
			play.Do("click Canvas/EggShopPanel/RareEggButton");
			Assert.Equal("Not Enough Happiness!", Warning());
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			// Normal was already selected, so the second click buys the egg. A third click then
			// finds the incubator busy.
			Assert.StartsWith("Incubator 1: Normal egg, ", Text("Canvas/EggShopPanel/Incubator"));
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Assert.Equal("Already Incubating!", Warning());

			// A farm at the chook cap, with room to spare, and a second incubator free.
			Place("Incubator");
			// Space is raised to 100 and the normal chicken count is set so the farm is at its
			// chicken limit. The chook cap then becomes the only check that can fail.
			// CalcAllResources applies the changes before the attempt.
			Game.Buildings.First(b => b.Name == "Small Coop").GrabGiveClass(Building.GiveType.Space).GiveAmount = 100;
			Chickens.ChickenAmountNormal = Chickens.Chickens.Length - 1;
			play.Do("call GameController:GameController.CalcAllResources");
			long cash = Game.CurrentCash;
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Assert.Equal("Chook Cap!", Warning());
			// A refused purchase leaves the cash as it was.
			Assert.Equal(cash, Game.CurrentCash);
		}

		[Fact]
		public void ChickensLayIntoTheirCoopAndAFullStorageSellsForCash()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			Hatch();
			play.Do("call GameController:GameController.DebugAddCash");
			// The flower bed keeps the chicken above the leave threshold once the feeder and trough run dry.
			Place("Decoration/FlowerBed");
			Building coop = Game.Buildings.First(b => b.Name == "Small Coop");
			// Lay speed is the base speed minus one twenty-fifth of the overall happiness.
			Assert.Equal(Chickens.BaseEggLaySpeed - Game.CurrentOverallHappiness / 25f, Chickens.CurrentEggLaySpeed);
			Play.Seconds(31);
			Assert.Equal(1, coop.UsedAmountOf(Building.GiveType.EggStorage));
			Assert.False(play.Get<CoopEggsButton>("Canvas/EggButtons/EggButton0").Enabled);

			// Bounded at 2000 simulated seconds, so a coop that never fills fails the assert below
			// instead of looping forever.
			for (int i = 0; i < 2000 && !coop.CompletelyFilled(Building.GiveType.EggStorage); i++)
			{
				Play.Seconds(1);
			}
			Assert.True(coop.CompletelyFilled(Building.GiveType.EggStorage));
			// The coop's egg button is enabled only while its storage is full.
			Assert.True(play.Get<CoopEggsButton>("Canvas/EggButtons/EggButton0").Enabled);
			long cash = Game.CurrentCash;
			play.Do("click Canvas/EggButtons/EggButton0/Button");

			// Selling a full coop pays 50 times EggWorth, rounded, shows that sum on the coop's
			// Income label and empties the storage.
			Assert.Equal(cash + Mathf.RoundToInt(50 * Game.EggWorth), Game.CurrentCash);
			Assert.Equal(0, coop.UsedAmountOf(Building.GiveType.EggStorage));
			Assert.Equal("$" + Mathf.RoundToInt(50 * Game.EggWorth), play.Get<TMPro.TMP_Text>("SmallCoop(Clone)/Income").text);
			Assert.False(play.Get<CoopEggsButton>("Canvas/EggButtons/EggButton0").Enabled);
		}

		GameObject Built(string name, int which = 0)
		{
			// Sorting by building ID makes which = 0 the first building of that name placed, and
			// which = 1 the second.
			return UnityEngine.Object.FindObjectsOfType<BuildingInScene>().Where(b => b.name == name + "(Clone)").OrderBy(b => b.thisBuilding.ID).ElementAt(which).gameObject;
		}

		[Fact]
		public void TheChickenMenuListsSortsSelectsRenamesMovesAndRemoves()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			play.Do("call GameController:GameController.DebugAddCash");
			Place("SmallCoop");
			ChickenAI first = Hatch();
			Hatch();
			play.Do("click Canvas/ChickensButton");
			ChickenMenu menu = play.Get<ChickenMenu>("Canvas/ChickenMenu");
			ChickenUIInfoHolder entry = menu.chickensUI[0];
			Assert.Equal(new[] { "Normal", "Normal" }, menu.chickensUI.Select(e => e.RarityField.text));
			Assert.Equal("1", entry.CoopIDField.text);

			Host.Commands.Click(entry.gameObject);
			// Selecting a menu entry parents the chicken camera holder to that chicken.
			Assert.Same(first.transform, play.Find("ChickenCamHolder").transform.parent);
			Assert.Equal(first.ThisChicken.Name + " lives in Small Coop 1", Text("Canvas/ChickenMenu/Panel/Selected/LivesIn"));
			play.Do("click Canvas/ChickenMenu/Panel/Selected/RenameButton");
			play.Do("type Canvas/ChickenMenu/Panel/Selected/RenameField Bertha");
			Assert.Equal("Bertha", entry.NameField.text);
			Assert.StartsWith("Bertha ", Text("Canvas/ChickenMenu/Panel/Selected/Bio"));

			play.Do("click Canvas/ChickenMenu/Panel/Selected/RehomeButton");
			// Tapping a feeder, which is not a coop, leaves the menu in rehoming mode until it is
			// cancelled.
			TapOn(Built("Feeder"));
			Assert.True(menu.RehomingChicken);
			play.Do("click Canvas/CancelRehomingButton");
			Assert.False(menu.RehomingChicken);
			Host.Commands.Click(entry.gameObject);
			play.Do("click Canvas/ChickenMenu/Panel/Selected/RehomeButton");
			TapOn(Built("SmallCoop", 1));
			Building oldCoop = Built("SmallCoop").GetComponent<BuildingInScene>().thisBuilding;
			Building newCoop = Built("SmallCoop", 1).GetComponent<BuildingInScene>().thisBuilding;
			Assert.Equal(newCoop.ID, first.ThisChicken.AssignedCoopID);
			Assert.Equal("2", entry.CoopIDField.text);
			// After the move each coop houses one chicken: the second hatched chicken stays in
			// coop 1.
			Assert.Equal(1, oldCoop.UsedAmountOf(Building.GiveType.Space));
			Assert.Equal(1, newCoop.UsedAmountOf(Building.GiveType.Space));
			play.Do("click Canvas/ChickenMenu/Panel/Selected/BackButton");

			// Sort option 2 puts the renamed chicken first. The descending toggle puts it second.
			// Option 0 orders the entries by name.
			play.Do("call Canvas/ChickenMenu/Panel/SortDropdown:TMP_Dropdown.set_value 2");
			Assert.Same(entry.transform, entry.transform.parent.GetChild(0));
			play.Do("click Canvas/ChickenMenu/Panel/SortDescButton");
			Assert.Same(entry.transform, entry.transform.parent.GetChild(1));
			play.Do("call Canvas/ChickenMenu/Panel/SortDropdown:TMP_Dropdown.set_value 0");
			Assert.Equal(menu.chickensUI.Select(e => e.NameField.text).OrderBy(n => n), menu.chickensUI.Select(e => e.NameField.text));

			Host.Commands.Click(entry.gameObject);
			play.Do("click Canvas/ChickenMenu/Panel/Selected/RemoveButton");
			Assert.Equal("Remove Bertha?", Text("Canvas/ChickenMenu/Panel/RemoveConfirmation/Title"));
			play.Do("click Canvas/ChickenMenu/Panel/RemoveConfirmation/YesButton");
			Assert.Single(menu.chickensUI);
			Assert.Equal(1, Chickens.ChickenAmountNormal);
			Assert.Equal(0, newCoop.UsedAmountOf(Building.GiveType.Space));
			// A removed chicken is sent into its LeaveFarm state.
			Assert.Equal("LeaveFarm", first.currentState);
		}

		/// <summary>
		/// Filled by the handlers in UntilAChickenIsLeaving with the names ChickenHandler reports.
		/// </summary>
		string leaving, left;

		Alert AlertNamed(string name)
		{
			return play.Get<AlertManager>("AlertManager").AllPotentialAlerts.Single(a => a.AlertName == name);
		}

		/// <summary>Lets the feeder and trough run dry, so the farm's happiness falls to the leave threshold, and waits
		/// until a chicken is announced to leave.</summary>
		void UntilAChickenIsLeaving()
		{
			Chickens.OnChickenAboutToLeave += name => leaving = name;
			Chickens.OnChickenLeft += name => left = name;
			// Bounded at 2500 simulated seconds. The loop stops at the first announcement, not at
			// the departure.
			for (int i = 0; i < 2500 && leaving == null; i++)
			{
				Play.Seconds(1);
			}
			Assert.True(Game.CurrentOverallHappiness <= Chickens.LeaveMinHappiness);
		}

		[Fact]
		public void AnUnhappyFarmLosesAChickenAfterItIsAnnounced()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			string name = Hatch().ThisChicken.Name;
			UntilAChickenIsLeaving();
			Assert.Equal(name, leaving);
			Assert.True(AlertNamed("Leaving!").AlertActive);
			// At the announcement the chicken is still assigned. It is gone 20 seconds later.
			Assert.True(Chickens.Chickens[0].isAssigned);
			Play.Seconds(20);
			Assert.Equal(name, left);
			Assert.True(AlertNamed("Gone!").AlertActive);
			Assert.False(Chickens.Chickens[0].isAssigned);
			Assert.Equal(0, Chickens.ChickenAmountNormal);
		}

		[Fact]
		public void AChickenRemovedWhileItIsLeavingIsNotRemovedAgain()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			Hatch();
			UntilAChickenIsLeaving();
			play.Do("click Canvas/ChickensButton");
			Host.Commands.Click(play.Get<ChickenMenu>("Canvas/ChickenMenu").chickensUI[0].gameObject);
			play.Do("click Canvas/ChickenMenu/Panel/Selected/RemoveButton");
			play.Do("click Canvas/ChickenMenu/Panel/RemoveConfirmation/YesButton");
			Play.Seconds(60);

			// The departure event never fires for the removed chicken, and its count and coop
			// space are not taken away a second time.
			Assert.Null(left);
			Assert.Equal(0, Chickens.ChickenAmountNormal);
			Assert.Equal(0, Game.Buildings[0].UsedAmountOf(Building.GiveType.Space));
		}

		[Fact]
		public void TheHatchNoticeReadsTheHatchedChickenNotItsEggSlot()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			play.Do("call GameController:GameController.DebugAddCash");
			// Base happiness of 20 gets the rare egg past the happiness check.
			Game.BaseHappiness = 20;
			Play.Seconds(1);
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/RareEggButton");
			play.Do("click Canvas/EggShopPanel/RareEggButton");
			Play.Seconds(60);
			play.Do("click Canvas/OptionsButton");
			// With hatch skip on, a single tap hatches the egg.
			play.Do("toggle Canvas/OptionsPanel/HatchSkipToggle");
			play.Do("click Incubator(Clone)/EggReady/TapButton");
			Alert notice = AlertNamed("A New Chicken");
			Assert.Equal(global::Chicken.ChickenRarity.Rare, Chickens.Chickens[0].Rarity);
			Assert.Equal(0, notice.AlertActivationAmount);

			// The first normal chicken hatches from egg slot 0 into chicken slot 1: the notice for a normal one shows.
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			// After the rare purchase, Rare is still the selected egg, so this click selects
			// Normal again. The single click in Hatch then buys it.
			Hatch();
			Assert.Equal(1, notice.AlertActivationAmount);
		}
	}
}
