using System;
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class OtherTests : IDisposable
	{
		readonly Play play = new Play();

		public void Dispose()
		{
			play.Dispose();
		}

		void Open(int buildIndex)
		{
			EngineLoop.LoadFirstScene(buildIndex);
			play.Frames(1);
		}

		string Text(string path)
		{
			return play.Find(path).GetComponent<TMPro.TMP_Text>().text;
		}

		[Fact]
		public void KeypadEnterHatchesTheEggsOneByOneIntoChicks()
		{
			Open(1);
			play.Frames(30);
			Assert.Equal("Idle", play.Find("Eggs/Egg0").GetComponent<Animator>().State);

			play.Do("key KeypadEnter");
			List<int> chicks = new List<int>();
			while (play.Find("Eggs/Egg2").activeSelf && chicks.Count < 80)
			{
				play.Do("wait 0.1");
				chicks.Add(UnityEngine.Object.FindObjectsOfType<MeshRenderer>().Length);
			}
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
			Assert.Equal("10", Text("Canvas/Number"));

			play.Do("click Canvas/Upgrade0/BuyButton");
			play.Do("click Canvas/Upgrade0/BuyButton");
			play.Frames(8);
			Assert.Equal("2", Text("Canvas/Number"));
			Assert.Equal("2", Text("Canvas/Income"));
			Assert.Equal("2", Text("Canvas/Upgrade0/Owned"));
			Assert.Equal("23", Text("Canvas/Upgrade0/Cost"));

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
			Shader.GlobalVectors.Clear();
			Open(1);
			Assert.Equal(new Vector4(0.5f, 0.33f, 0.5f, 1f), Shader.GlobalVectors["LightB"]);
			Assert.Equal(0f, Shader.GlobalFloats["LightTime"]);
			play.Frames(3);
			Assert.EndsWith("fps)", GUI.LastLabel);

			play.Do("call Canvas/Fade:AnimationEventHelper.DisableImage");
			play.Do("call Canvas/Fade:AnimationEventHelper.DisableImageRaycast");
			play.Do("call Canvas/Fade:AnimationEventHelper.EnableWantedGameObject");
			UnityEngine.UI.Image fade = play.Find("Canvas/Fade").GetComponent<UnityEngine.UI.Image>();
			Assert.False(fade.enabled || fade.raycastTarget);
			Assert.True(play.Find("Canvas/Fade/Logo").activeSelf);

			FPS_Display fps = play.Find("FPS").GetComponent<FPS_Display>();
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
			play.Do("call Eggs:MassParenter.GrabChildren");
			play.Do("call Eggs:MassParenter.MassParent");
			Assert.Equal(new Vector3(2f, 0f, 0f), play.Find("Eggs/Egg1Parent").transform.position);
			Assert.NotNull(play.Find("Eggs/Egg1Parent/Egg1/Fracture"));

			play.Do("call Eggs:RenameChildObjects.RenameChildren");
			Assert.NotNull(play.Find("ShowcaseEggs/ShowcaseEgg1Parent/ShowcaseEgg1"));
			Assert.NotNull(play.Find("ShowcaseEggs/ShowcaseEgg1Parent/ShowcaseEgg1/Fracture"));
		}
	}
}
