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

		T Get<T>(string path) where T : Component
		{
			return play.Find(path).GetComponent<T>();
		}

		ChickenHandler Chickens
		{
			get { return Get<ChickenHandler>("ChickenHandler"); }
		}

		GameController Game
		{
			get { return Get<GameController>("GameController"); }
		}

		string Text(string path)
		{
			return Get<TMPro.TMP_Text>(path).text;
		}

		static void Seconds(int seconds)
		{
			for (int i = 0; i < seconds; i++)
			{
				EngineLoop.Step(1f);
			}
		}

		/// <summary>A new farm past the tutorial, with the production buildings named (placed apart).</summary>
		void NewFarm(params string[] buildings)
		{
			play.Do("click Canvas/NewGameButton");
			play.Frames(5);
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Canvas/TutorialPopup");
			}
			foreach (string name in buildings)
			{
				Place(name);
			}
		}

		static readonly int[][] Spots = { new[] { 960, 540 }, new[] { 1300, 540 }, new[] { 620, 540 }, new[] { 960, 800 }, new[] { 960, 280 }, new[] { 1300, 800 } };

		int placed;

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
			int[] spot = Spots[placed++];
			if (spot[0] != 960 || spot[1] != 540)
			{
				play.Do("drag 960 540 " + spot[0] + " " + spot[1]);
			}
			play.Do("wait 0.3");
			play.Do("click Canvas/ConstructionUI/BuyButton");
		}

		void TapOn(GameObject building)
		{
			Vector3 screen = Camera.main.WorldToScreenPoint(building.transform.position);
			play.Do("tap " + screen.x + " " + screen.y);
		}

		/// <summary>Closes the building shop, taps the incubator and opens its egg shop from the ring.</summary>
		void OpenEggShop(string incubator = "Incubator(Clone)")
		{
			if (play.Find("Canvas/ShopPanel").activeSelf)
			{
				play.Do("click Canvas/ShopButton");
			}
			TapOn(play.Find(incubator));
			play.Do("click Canvas/InfoRing/Ring/Buttons/EggShopButton");
		}

		string Warning()
		{
			string shown = play.Find("Canvas/AlertPopup").activeSelf ? Text("Canvas/AlertPopup/Name") : "none";
			play.Do("click Canvas/AlertPopup/AcceptButton");
			return shown;
		}

		/// <summary>Buys a normal egg in the incubator and taps it out once it is ready.</summary>
		ChickenAI Hatch()
		{
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Seconds(60);
			for (int i = 0; i < 3; i++)
			{
				play.Do("click Incubator(Clone)/EggReady/TapButton");
			}
			return AIManager.allAIInScene.Last();
		}

		[Fact]
		public void AnEggBoughtInTheIncubatorKeepsItsTimeOverASaveAndHatchesIntoANewChicken()
		{
			NewFarm("SmallCoop", "Feeder", "WaterTrough", "Incubator");
			OpenEggShop();
			Assert.Equal("$100", Text("Canvas/EggShopPanel/NormalEggButton/Cost"));
			play.Do("click Canvas/EggShopPanel/NormalEggButton");

			Assert.Equal(50, Game.CurrentCash);
			Assert.Equal("$115", Text("Canvas/EggShopPanel/NormalEggButton/Cost"));
			Assert.StartsWith("Incubator 1: Normal egg, ", Text("Canvas/EggShopPanel/Incubator"));
			Seconds(10);
			play.Do("call SaveLoadHandler:SaveLoadHandler.Save");
			play.Restart();
			play.Do("click Canvas/ContinueButton");
			play.Frames(90);
			Egg egg = Chickens.IncubatingEggs[0];
			Assert.InRange(egg.RemainingHatchTime(), 15f, 21f);
			Assert.False(play.Find("Incubator(Clone)/EggReady").activeSelf);

			Seconds(21);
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
			Assert.Equal("A New Chicken", Text("Canvas/AlertPopup/Name"));
			Assert.Equal(-1, Game.Buildings.First(b => b.Name == "Incubator").IncEggID);
		}

		[Fact]
		public void EggChecksComeInTheCodesOrderEachWithItsWarning()
		{
			NewFarm("Incubator");
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/GoldenEggButton");
			Assert.Equal("Golden Egg", Text("Canvas/EggShopPanel/Egg/Name"));
			play.Do("click Canvas/EggShopPanel/GoldenEggButton");
			Assert.Equal("Not Enough Cash!", Warning());
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Assert.Equal("Not Enough Space!", Warning());
			Place("SmallCoop");
			OpenEggShop();
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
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
			Assert.Equal("none", Warning());
			play.Do("click Canvas/EggShopPanel/NormalEggButton");
			Assert.Equal("Already Incubating!", Warning());

			// A farm at the chook cap, with room to spare, and a second incubator free.
			Place("Incubator");
			Game.Buildings.First(b => b.Name == "Small Coop").GrabGiveClass(Building.GiveType.Space).GiveAmount = 100;
			Chickens.ChickenAmountNormal = Chickens.Chickens.Length - 1;
			play.Do("call GameController:GameController.CalcAllResources");
			long cash = Game.CurrentCash;
			OpenEggShop(play.Find("Incubator(Clone)") == null ? "" : "Incubator(Clone)");
			Assert.Equal("Chook Cap!", Warning());
			Assert.Equal(cash, Game.CurrentCash);
		}
	}
}
