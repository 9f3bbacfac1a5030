using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The scenes outside the farm: the egg-hatch showcase (build scene 1) and the idle clicker.</summary>
	public static partial class Scenes
	{
		public const string EggShowcase = "EggHatchShowcase";

		public const string IdleClicker = "IdleClicker";

		// The layer of the audio manager's trigger round the view.
		const int AudioTargetsLayer = 18;

		static partial void RegisterOther()
		{
			// The audio trigger meets only the chickens (the project's layer collision matrix).
			for (int layer = 0; layer < 32; layer++)
			{
				if (layer != ChickensLayer)
				{
					Physics.IgnoreLayerCollision(AudioTargetsLayer, layer);
				}
			}
			EngineLoop.RegisterScene(EggShowcase, 1, SetUpEggShowcase);
			EngineLoop.RegisterScene(IdleClicker, 40, SetUpIdleClicker);
		}

		/// <summary>Build scene 1: a row of eggs that hatch one by one into chicks once keypad Enter is pressed, under
		/// the showcase's own light globals, an FPS readout kept across scenes, a fade that ends in the menu and
		/// the editor's hierarchy tools on the row of eggs.</summary>
		public static void SetUpEggShowcase()
		{
			SceneBuilder scene = new SceneBuilder();
			scene.Add<Camera>("Main Camera").gameObject.tag = "MainCamera";
			scene.Add<WadesLighting>("Lighting");
			scene.Add<DoNotDestroyOnLoad>("FPS").toKeepEnabled = scene.Add<FPS_Display>("FPS");
			AnimationEventHelper fade = scene.Add<AnimationEventHelper>("Canvas/Fade");
			fade.ImageComponent = scene.Add<Image>("Canvas/Fade");
			fade.WantedGameObject = scene.Hidden("Canvas/Fade/Logo");
			fade.SceneName = MainMenu;
			EggSceneManager manager = scene.Add<EggSceneManager>("EggSceneManager");
			manager.chookModel = scene.Prefab("Chook");
			scene.Add<MeshRenderer>("Chook/Body");
			scene.Add<MassParenter>("Eggs");
			scene.Add<RenameChildObjects>("Eggs");
			for (int i = 0; i < 3; i++)
			{
				string path = "Eggs/Egg" + i;
				Animator animator = scene.Add<Animator>(path);
				animator.AddState("Idle", "Idle", "Active", 1f);
				animator.AddState("Tapped", "Tapped", "Tapped", 0.25f);
				EggScript egg = scene.Add<EggScript>(path);
				egg.transform.position = new Vector3(i * 2f, 0f, 0f);
				egg.fracture = scene.Hidden(path + "/Fracture").transform;
				manager.eggs.Add(egg);
			}
			scene.Finish();
		}

		/// <summary>Scene 40: the idle clicker, its number, income and a buy and an upgrade button for each upgrade.</summary>
		public static void SetUpIdleClicker()
		{
			SceneBuilder scene = new SceneBuilder();
			NumberController numbers = scene.Add<NumberController>("NumberController");
			numbers.NumberText = scene.Add<TextMeshProUGUI>("Canvas/Number");
			numbers.IncomeText = scene.Add<TextMeshProUGUI>("Canvas/Income");
			for (int i = 0; i < 2; i++)
			{
				int upgrade = i;
				string path = "Canvas/Upgrade" + i;
				scene.Button(path + "/BuyButton", () => numbers.BuyUpgrade(upgrade));
				scene.Button(path + "/UpgradeButton", () => numbers.UpgradeUpgrade(upgrade));
				foreach (string text in new[] { "/Cost", "/UpgradeCost", "/Owned", "/UpgradesOwned" })
				{
					scene.Add<TextMeshProUGUI>(path + text);
				}
			}
			scene.Finish();
		}

		/// <summary>The farm's small pieces: billboards on the buildings' alert and egg-ready marks and on their income
		/// texts, spinners on the save and load panels, the camera-rotate dial, and the trigger round the middle of the
		/// view that hands the chickens in it to the audio manager for their clucks.</summary>
		static void FarmOther(SceneBuilder scene)
		{
			Camera camera = scene.Add<Camera>("Main Camera");
			foreach (BuildingInScene building in scene.Object("Prefabs").GetComponentsInChildren<BuildingInScene>(true))
			{
				building.AlertCanvas.AddComponent<Canvas>();
				building.AlertCanvas.AddComponent<FaceCamera>();
				building.CoopIncomeText.gameObject.AddComponent<LookAtCameraDirection>().vCamera = camera.transform;
				if (building.eggReadyCanvas != null)
				{
					building.eggReadyCanvas.AddComponent<FaceCamera>();
				}
			}
			scene.Add<Rotate>("Canvas/SavePanel/Spinner");
			scene.Add<Rotate>("Canvas/LoadPanel/Spinner");
			RectTransform dialCentre = scene.Add<RectTransform>("Canvas/RotateDial");
			dialCentre.position = new Vector3(1800f, 150f, 0f);
			scene.Add<Image>("Canvas/RotateDial");
			CamRotatePointer dial = scene.Add<CamRotatePointer>("Canvas/RotateDial");
			dial.pointerParent = dialCentre;
			dial.toRotate = scene.Add<RectTransform>("Canvas/RotateDial/Pointer");
			dial.mainCamera = camera;
			SphereCollider zone = scene.Add<SphereCollider>("CameraHolder/AudioTargets");
			zone.isTrigger = true;
			zone.gameObject.layer = AudioTargetsLayer;
			zone.radius = 10f;
			scene.Add<AudioTargetCollector>("CameraHolder/AudioTargets");
		}
	}
}
