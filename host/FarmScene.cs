/*
 * Builds the farm scene and the scenery around it in code, and registers them with EngineLoop.
 * RegisterFarm names the user layers and sets which layers collide before registering the farm and
 * one border scene for each of four farm levels. SetUpFarm creates every object through one
 * SceneBuilder by slash path; a later Add on an existing path puts another component on that same
 * object, as the Canvas calls show. It then wires the game's components to each other field by
 * field. Helper methods build each part and return the pieces later parts need, and shop and
 * mission buttons are generated from the game's JSON data under the assets folder.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The farm (build scene 2) and the border scene of each farm level. Objects are made in the order
	/// the game's scripts need each other in Start (ConstructionHandler before DroneManager, SaveLoadHandler before
	/// TutorialHandler); the handlers sit on roots named after them, their UI under "Canvas", the buildings the
	/// game instantiates under "Prefabs".</summary>
	public static partial class Scenes
	{
		/// <summary>
		/// The name the farm scene is registered under.
		/// </summary>
		public const string Farm = "Farm";

		/// <summary>
		/// Each border scene appends its level: FarmBorder0 to FarmBorder3.
		/// </summary>
		public const string BorderScene = "FarmBorder";

		// The project's user layers (the game itself uses 13/19 for group triggers, 14 for pumpkins, 15 for flying).
		public const int GroundLayer = 8, BuildingsLayer = 9, ChickensLayer = 10, UnWalkableLayer = 11, InteractionLayer = 12, FlyingLayer = 15, PlacementLayer = 16;

		/// <summary>
		/// Entry i names layer GroundLayer + i: Ground is 8, Placement 16, FlyingGroup 19, and the
		/// two null entries fall on layers 17 and 18.
		/// </summary>
		static readonly string[] LayerNames = { "Ground", "Buildings", "Chickens", "UnWalkable", "Interaction", "ChickenGroup", "Pumpkin", "Flying", "Placement", null, null, "FlyingGroup" };

		static partial void RegisterFarm()
		{
			for (int i = 0; i < LayerNames.Length; i++)
			{
				LayerMask.SetLayerName(GroundLayer + i, LayerNames[i]);
			}
			// The placement checkers meet only buildings and the walls (the project's layer collision matrix).
			for (int layer = 0; layer < 32; layer++)
			{
				// Every layer but Buildings and UnWalkable is ignored, Placement itself included,
				// so two checkers never meet each other.
				if (layer != BuildingsLayer && layer != UnWalkableLayer)
				{
					Physics.IgnoreLayerCollision(PlacementLayer, layer);
				}
			}
			// A flying chicken passes over the buildings (and the race's obstacles), the walls and the other chickens.
			foreach (int layer in new[] { BuildingsLayer, ChickensLayer, UnWalkableLayer, FlyingLayer })
			{
				Physics.IgnoreLayerCollision(FlyingLayer, layer);
			}
			// Chickens keep apart by their own steering, not by their bodies.
			Physics.IgnoreLayerCollision(ChickensLayer, ChickensLayer);
			// The farm is build index 2; the border scenes take indices 10 to 13, one per farm
			// level.
			EngineLoop.RegisterScene(Farm, 2, SetUpFarm);
			for (int level = 0; level < 4; level++)
			{
				// A copy per iteration: the for loop's variable is shared by all closures, so
				// without it every lambda would see the final value 4.
				int borderLevel = level;
				EngineLoop.RegisterScene(BorderScene + level, 10 + level, () => SetUpBorder(borderLevel));
			}
		}

		/// <summary>The chicken and legendary templates (host/AIScene.cs), made in the farm's builder.</summary>
		static partial void AIPrefabs(SceneBuilder scene);

		/// <summary>Build scene 2: the farm.</summary>
		public static void SetUpFarm()
		{
			SceneBuilder scene = new SceneBuilder();
			// The EventSystem supplies EventSystem.current, which Commands passes to the pointer
			// events it builds.
			scene.Add<EventSystem>("EventSystem");
			Camera camera = FarmCameras(scene);
			// A RectTransform root with a Canvas is what Commands.PointerOn treats as UI, placing
			// its children relative to the screen centre; the size matches a 1920x1080 screen.
			RectTransform canvas = scene.Add<RectTransform>("Canvas");
			canvas.sizeDelta = new Vector2(1920, 1080);
			scene.Add<Canvas>("Canvas");
			GraphicRaycaster raycaster = scene.Add<GraphicRaycaster>("Canvas");
			// The world comes before the handlers, since FarmHud and the gate references below
			// find FarmBounds by path.
			FarmWorld(scene);

			scene.Add<WeatherHandler>("WeatherHandler");
			AudioManager audio = FarmAudio(scene);
			ConstructionHandler construction = FarmConstruction(scene, camera, canvas);
			scene.Add<InteractionPointManager>("InteractionPointManager");
			ChickenHandler chickens = scene.Add<ChickenHandler>("ChickenHandler");
			scene.Add<DroneManager>("DroneManager");
			MissionsHandler missions = FarmMissions(scene);
			AlertManager alerts = FarmAlerts(scene);
			SaveLoadHandler save = scene.Add<SaveLoadHandler>("SaveLoadHandler");
			// The save panel is made with Hidden and the load panel shown. The load panel's
			// animator gets an event on its FinishLoad clip at 0.5 calling DisableThis, and
			// AnimationEventHelper is put on that same object, where Unity delivers animation
			// events.
			save.SavePanel = scene.Hidden("Canvas/SavePanel");
			save.LoadPanel = scene.Object("Canvas/LoadPanel");
			save.LoadPanelAnimator = scene.Add<Animator>("Canvas/LoadPanel");
			save.LoadPanelAnimator.AddAnimationEvent("FinishLoad", "DisableThis", 0.5f);
			scene.Add<AnimationEventHelper>("Canvas/LoadPanel");
			FarmTutorial(scene);
			GameController game = scene.Add<GameController>("GameController");
			// FarmHud needs the GameController made just above, and the AudioManager and
			// FarmBounds made earlier, which it finds by path.
			UIHandler ui = FarmHud(scene, game, construction, missions, alerts);
			scene.Add<SceneLoader>("SceneLoader");

			game.MainCamera = camera;
			game.CameraHolder = scene.Object("CameraHolder").transform;
			game.MainVirtualCamera = scene.Add<CinemachineVirtualCamera>("CameraHolder/MainVirtualCamera");
			game.ConstructionVirtualCamera = scene.Add<CinemachineVirtualCamera>("CameraHolder/ConstructionVirtualCamera");
			game.TargetCamera = scene.Add<CinemachineVirtualCamera>("TargetCamera");
			game.LegendaryCamera = scene.Add<CinemachineVirtualCamera>("LegendaryCamera");
			game.CanvasRaycaster = raycaster;
			// The gate's helper and point are the ones FarmWorld made under the south wall, Wall0.
			game.GateHelper = scene.Object("FarmBounds/Wall0/FarmGate").GetComponent<InteractionHelperBase>();
			game.GateHelperPoint = scene.Object("FarmBounds/Wall0/FarmGate/Point0").GetComponent<AIInteractionPoint>();
			// The AudioManager gets the controller only now, since the GameController is created
			// after FarmAudio runs.
			audio.gameController = game;

			// FarmInfoRing finds UIHandler by path and FarmShop finds TutorialHandler and
			// Canvas/ShopButton, so all three follow FarmHud and FarmTutorial.
			FarmInfoRing(scene, camera, canvas);
			FarmEggShop(scene, ui);
			FarmChickenMenu(scene, camera, canvas);
			FarmShop(scene, ui, construction);
			scene.Prefab("Prefabs");
			FarmBuildings(scene);
			AIPrefabs(scene);
			// Prefabs/Chicken exists only once AIPrefabs has run, so this line has to follow it.
			chickens.ChickenPrefab = scene.Object("Prefabs/Chicken").GetComponent<ChickenAI>();
			// FarmBuild reads the drone under Prefabs/DroneHub and the ring's handler, so it
			// follows FarmBuildings and FarmInfoRing.
			FarmBuild(scene, game, construction);
			// FarmGuide collects the Canvas buttons that exist when it runs, so buttons made after
			// it are missing from the tutorial's lists.
			FarmGuide(scene);
			FarmOther(scene);
			scene.Finish();
		}

		/// <summary>A border scene: the scenery around the farm at one farm level.</summary>
		public static void SetUpBorder(int level)
		{
			SceneBuilder scene = new SceneBuilder();
			// One object per border scene, e.g. Border2/Scenery for level 2.
			scene.Object("Border" + level + "/Scenery");
			scene.Finish();
		}

		static JsonElement FarmData(string type)
		{
			// Reads Data/TYPE.json under the assets path, e.g. FarmData("GameController") reads
			// Data/GameController.json; a missing file or bad JSON throws during scene setup.
			return JsonDocument.Parse(File.ReadAllText(Path.Combine(SceneBuilder.AssetsPath, "Data", type + ".json"))).RootElement;
		}

		static TextMeshProUGUI FarmText(SceneBuilder scene, string path)
		{
			return scene.Add<TextMeshProUGUI>(path);
		}

		static TMP_InputField FarmInput(SceneBuilder scene, string path)
		{
			TMP_InputField field = scene.Add<TMP_InputField>(path);
			// The field shows its text in a TextMeshPro child named Text.
			field.textComponent = FarmText(scene, path + "/Text");
			return field;
		}

		static Toggle Unticked(Toggle toggle)
		{
			// Unticks without calling the toggle's listeners, so wiring a toggle to an option does
			// not switch that option during setup.
			toggle.SetIsOnWithoutNotify(false);
			return toggle;
		}

		/// <summary>The main camera with its brain, the rig the player pans and turns, and the override cameras.</summary>
		static Camera FarmCameras(SceneBuilder scene)
		{
			// From (-15, 21.2, -15), pitched 45° and turned 45°, the view axis is (0.5, -0.71,
			// 0.5). It reaches the ground plane y = 0 after about 30 units, at the origin, so the
			// farm centre is in the middle of the view.
			Vector3 view = new Vector3(-15f, 21.2f, -15f);
			Quaternion look = Quaternion.Euler(45f, 45f, 0f);
			Camera camera = scene.Add<Camera>("Main Camera");
			camera.orthographic = true;
			// Tagged MainCamera so Camera.main finds it, which Commands.PointerOn relies on for
			// objects outside the canvas.
			camera.gameObject.tag = "MainCamera";
			camera.transform.position = view;
			camera.transform.rotation = look;
			scene.Add<CinemachineBrain>("Main Camera");
			scene.Add<AudioListener>("Main Camera/AudioListener");
			foreach (string path in new[] { "CameraHolder/MainVirtualCamera", "CameraHolder/ConstructionVirtualCamera", "TargetCamera", "LegendaryCamera" })
			{
				CinemachineVirtualCamera vcam = scene.Add<CinemachineVirtualCamera>(path);
				// Set in local space, so the two under CameraHolder move with the rig, while
				// TargetCamera and LegendaryCamera are roots.
				vcam.transform.localPosition = view;
				vcam.transform.localRotation = look;
				vcam.m_Lens.OrthographicSize = 6f;
				// Cinemachine makes the highest priority live: main at 10, construction at 9,
				// target and legendary at 8.
				vcam.m_Priority = path.StartsWith("CameraHolder/Main") ? 10 : path.StartsWith("CameraHolder") ? 9 : 8;
			}
			return camera;
		}

		/// <summary>The ground, the pathfinding grid, the farm walls of each level and the farm gate in the south wall.</summary>
		static void FarmWorld(SceneBuilder scene)
		{
			BoxCollider ground = scene.Add<BoxCollider>("Ground");
			ground.gameObject.layer = GroundLayer;
			// 200 by 200 and 1 deep, centred half a unit down, so its top face is the ground plane
			// y = 0.
			ground.center = new Vector3(0f, -0.5f, 0f);
			ground.size = new Vector3(200f, 1f, 200f);
			scene.Add<Grid>("Grid");
			scene.Add<Pathfinding>("Grid");
			scene.Add<PathRequestManager>("Grid");

			FarmBoundsHandler bounds = scene.Add<FarmBoundsHandler>("FarmBounds");
			// Only CurrentWalls get colliders. They start on the level-0 square at half-width 10,
			// while the level sets, at half-widths 10, 15, 20 and 25 (farms 20 to 50 wide), hold
			// only positions and scales.
			bounds.CurrentWalls = FarmWalls(scene, "FarmBounds", 10f, true);
			bounds.Level0Walls = FarmWalls(scene, "FarmBounds/Level0", 10f, false);
			bounds.Level1Walls = FarmWalls(scene, "FarmBounds/Level1", 15f, false);
			bounds.Level2Walls = FarmWalls(scene, "FarmBounds/Level2", 20f, false);
			bounds.Level3Walls = FarmWalls(scene, "FarmBounds/Level3", 25f, false);

			InteractionHelperBase gate = scene.Add<InteractionHelperBase>("FarmBounds/Wall0/FarmGate");
			BoxCollider gateCollider = scene.Add<BoxCollider>("FarmBounds/Wall0/FarmGate");
			// 2 wide and 0.2 thick, on the UnWalkable layer like the walls, filling the gap left
			// in the south wall's colliders.
			gateCollider.gameObject.tag = "GateCollider";
			gateCollider.gameObject.layer = UnWalkableLayer;
			gateCollider.center = new Vector3(0f, 0.6f, 0f);
			gateCollider.size = new Vector3(2f, 1f, 0.2f);
			// The gate's point lies 2 units in, so that the fox, at it within its 1.2, is inside the walls.
			gate.points = new[] { Spot(scene, "FarmBounds/Wall0/FarmGate/Point0", new Vector3(0f, 0f, 2f)) };
		}

		/// <summary>The four walls of a farm level (south, north, west, east) on the bounds' edges, and the colliders
		/// along them (on the UnWalkable layer, so the grid keeps chickens off the edge); the real ones move to a
		/// level's.</summary>
		static FarmBoundsHandler.LevelWalls FarmWalls(SceneBuilder scene, string parent, float half, bool real)
		{
			FarmBoundsHandler.LevelWalls walls = new FarmBoundsHandler.LevelWalls { WallTransforms = new Transform[4], ColliderTransforms = new Transform[4] };
			// South, north, west and east, each half away from the parent's centre.
			Vector3[] places = { new Vector3(0f, 0f, -half), new Vector3(0f, 0f, half), new Vector3(-half, 0f, 0f), new Vector3(half, 0f, 0f) };
			for (int i = 0; i < 4; i++)
			{
				walls.WallTransforms[i] = scene.Object(parent + "/Wall" + i).transform;
				walls.WallTransforms[i].localPosition = places[i];
				walls.ColliderTransforms[i] = scene.Object(parent + "/Collider" + i).transform;
				walls.ColliderTransforms[i].localPosition = places[i];
				// South and north colliders run along x, west and east along z, each 2*half long
				// and 0.2 thick: 20 by 0.2 for half 10.
				walls.ColliderTransforms[i].localScale = i < 2 ? new Vector3(2f * half, 1f, 0.2f) : new Vector3(0.2f, 1f, 2f * half);
				if (real && i == 0)
				{
					// The south wall leaves the gate's 2 units open (at this length): the gate's own collider closes it.
					float gate = 1f / half;
					foreach (float side in new[] { -1f, 1f })
					{
						BoxCollider part = walls.ColliderTransforms[i].gameObject.AddComponent<BoxCollider>();
						// Centre 0.6 and height 1 put each part from 0.1 to 1.1 above the ground,
						// the same span as the building colliders.
						part.center = new Vector3(side * (0.25f + gate / 4f), 0.6f, 0f);
						part.size = new Vector3(0.5f - gate / 2f, 1f, 1f);
					}
					walls.ColliderTransforms[i].gameObject.layer = UnWalkableLayer;
				}
				else if (real)
				{
					// A default unit box, stretched by the transform's scale to the whole wall.
					scene.Add<BoxCollider>(parent + "/Collider" + i).center = new Vector3(0f, 0.6f, 0f);
					walls.ColliderTransforms[i].gameObject.layer = UnWalkableLayer;
				}
			}
			return walls;
		}

		/// <summary>A spot chickens walk to: a small trigger on the Interaction layer.</summary>
		static AIInteractionPoint Spot(SceneBuilder scene, string path, Vector3 position)
		{
			AIInteractionPoint point = scene.Add<AIInteractionPoint>(path);
			point.transform.localPosition = position;
			point.gameObject.tag = "AIInteraction";
			point.gameObject.layer = InteractionLayer;
			point.triggerCollider = scene.Add<SphereCollider>(path);
			point.triggerCollider.isTrigger = true;
			point.triggerCollider.radius = 0.3f;
			return point;
		}

		/// <summary>The UI, music and ambient sources (the music one tagged "Music", as AudioManager looks it up)
		/// and the voices that follow chickens, speakers and buildings.</summary>
		static AudioManager FarmAudio(SceneBuilder scene)
		{
			AudioManager audio = scene.Add<AudioManager>("AudioManager");
			audio.AudioListener = scene.Object("Main Camera/AudioListener").transform;
			audio.UIAudioSource = scene.Add<AudioSource>("AudioManager/UI");
			audio.MusicAudioSource = scene.Add<AudioSource>("AudioManager/Music");
			audio.MusicAudioSource.gameObject.tag = "Music";
			audio.AmbientAudioSource = scene.Add<AudioSource>("AudioManager/Ambient");
			audio.ChookPerformers = Voices(scene, "Chook");
			audio.SpeechPerformers = Voices(scene, "Speech");
			audio.BuildingPerformers = Voices(scene, "Building");
			return audio;
		}

		static AudioPerformer[] Voices(SceneBuilder scene, string kind)
		{
			AudioPerformer[] performers = new AudioPerformer[3];
			// Three performers of each kind, e.g. AudioManager/Chook0 to Chook2, each with its own
			// AudioSource.
			for (int i = 0; i < performers.Length; i++)
			{
				string path = "AudioManager/" + kind + i;
				performers[i] = scene.Add<AudioPerformer>(path);
				performers[i].source = scene.Add<AudioSource>(path);
			}
			return performers;
		}

		/// <summary>The construction handler with its two placement checkers, the dust of a placed building and the UI
		/// that follows a new building (Buy, Clone, Cancel, Move, Rotate).</summary>
		static ConstructionHandler FarmConstruction(SceneBuilder scene, Camera camera, RectTransform canvas)
		{
			ConstructionHandler construction = scene.Add<ConstructionHandler>("ConstructionHandler");
			construction.mainCamera = camera;
			construction.CanvasRect = canvas;
			construction.DustSystem = scene.Add<ParticleSystem>("ConstructionHandler/Dust");
			// A box checker for building overlap and a sphere checker for interaction spots; the
			// sphere's object is made with Hidden.
			construction.collisionChecker = scene.Add<BuildingContructionCollisionChecker>("ConstructionHandler/CollisionChecker");
			construction.collisionChecker.triggerCollider = scene.Add<BoxCollider>("ConstructionHandler/CollisionChecker");
			construction.interactionColChecker = scene.Add<InteractionPointColChecker>("ConstructionHandler/InteractionChecker");
			construction.interactionColChecker.triggerCollider = scene.Add<SphereCollider>("ConstructionHandler/InteractionChecker");
			scene.Hidden("ConstructionHandler/InteractionChecker");
			foreach (Collider checker in new Collider[] { construction.collisionChecker.triggerCollider, construction.interactionColChecker.triggerCollider })
			{
				// Both triggers start disabled on the Placement layer, which meets only Buildings
				// and UnWalkable. Unity sends trigger events only when one side has a Rigidbody,
				// hence the kinematic body, which physics does not move.
				checker.isTrigger = true;
				checker.enabled = false;
				checker.gameObject.tag = "CollisionChecker";
				checker.gameObject.layer = PlacementLayer;
				checker.gameObject.AddComponent<Rigidbody>().isKinematic = true;
			}
			// The same radius as a spot's trigger.
			construction.interactionColChecker.triggerCollider.radius = 0.3f;

			construction.ConstructionUI = scene.Add<RectTransform>("Canvas/ConstructionUI");
			// 500 units below the canvas centre, near the bottom edge of its 1080 height.
			construction.ConstructionUI.localPosition = new Vector3(0f, -500f, 0f);
			foreach (ConstructionButton.WhatButton what in new[] { ConstructionButton.WhatButton.Buy, ConstructionButton.WhatButton.Clone, ConstructionButton.WhatButton.Cancel, ConstructionButton.WhatButton.Move, ConstructionButton.WhatButton.Rotate })
			{
				// Named from the enum, e.g. Canvas/ConstructionUI/BuyButton, with WhatThisDoes
				// telling each button its action.
				scene.Add<ConstructionButton>("Canvas/ConstructionUI/" + what + "Button").WhatThisDoes = what;
			}
			construction.ConstructionModeTitle = scene.Hidden("Canvas/ConstructionModeTitle");
			FarmText(scene, "Canvas/ConstructionModeTitle/Text").text = "Construction Mode";
			construction.TempCollisionImage = scene.Add<Image>("Canvas/ConstructionUI/CollisionImage");
			// This image's path lies under the info ring's Edit holder, which FarmInfoRing fills
			// in later on the same path.
			construction.TempCollisionImageEdit = scene.Add<Image>("Canvas/InfoRing/Ring/Edit/CollisionImage");
			return construction;
		}

		/// <summary>The missions panel with a button a tier and the legendary arrival banner.</summary>
		static MissionsHandler FarmMissions(SceneBuilder scene)
		{
			MissionsHandler missions = scene.Add<MissionsHandler>("MissionsHandler");
			missions.MissionsPanel = scene.Hidden("Canvas/MissionsPanel");
			missions.MissionsText = FarmText(scene, "Canvas/MissionsPanel/Missions");
			for (int tier = 0; tier < 4; tier++)
			{
				// A copy per iteration, so each tier button's lambda selects its own tier.
				int number = tier;
				scene.Button("Canvas/MissionsPanel/Tier" + tier, () => missions.SelectTier(number));
				// Labels count from 1: Tier0 shows "Tier 1".
				FarmText(scene, "Canvas/MissionsPanel/Tier" + tier + "/Text").text = "Tier " + (tier + 1);
				scene.Hidden("Canvas/MissionsPanel/Tier" + tier + "/Ready");
			}
			scene.Button("Canvas/MissionsPanel/CloseButton", missions.ToggleMissionsPanel);
			missions.LegendUIObject = scene.Hidden("Canvas/LegendUI");
			missions.LegendUIAnimator = scene.Add<Animator>("Canvas/LegendUI");
			return missions;
		}

		/// <summary>The alert popup (name, contents, paging and accept buttons, the event's start and dismiss buttons)
		/// and the side counters of each kind of alert.</summary>
		static AlertManager FarmAlerts(SceneBuilder scene)
		{
			AlertManager alerts = scene.Add<AlertManager>("AlertManager");
			alerts.AlertPopup = scene.Hidden("Canvas/AlertPopup").transform;
			alerts.AlertNameUI = FarmText(scene, "Canvas/AlertPopup/Name");
			alerts.AlertContentsUI = FarmText(scene, "Canvas/AlertPopup/Contents");
			alerts.ImportantAlertPopupUI = scene.Object("Canvas/AlertPopup/Important");
			alerts.TipsAlertPopupUI = scene.Object("Canvas/AlertPopup/Tip");
			alerts.InfoAlertPopupUI = scene.Object("Canvas/AlertPopup/Info");
			// The manager keeps the paging, accept and event buttons as game objects; the event
			// pair is made with Hidden just below.
			alerts.AlertPopupNextButton = scene.Button("Canvas/AlertPopup/NextButton", alerts.NextAlert).gameObject;
			alerts.AlertPopupPrevButton = scene.Button("Canvas/AlertPopup/PrevButton", alerts.PrevAlert).gameObject;
			alerts.AlertAcceptButton = scene.Button("Canvas/AlertPopup/AcceptButton", alerts.DismissAlert).gameObject;
			alerts.AlertStartEventButton = scene.Button("Canvas/AlertPopup/StartEventButton", alerts.StartPumpkinEvent).gameObject;
			// Dismissing an event uses the same DismissAlert as accepting a plain alert.
			alerts.AlertDismissEventButton = scene.Button("Canvas/AlertPopup/DismissEventButton", alerts.DismissAlert).gameObject;
			scene.Hidden("Canvas/AlertPopup/StartEventButton");
			scene.Hidden("Canvas/AlertPopup/DismissEventButton");
			alerts.ImportantAlertSideUI = scene.Button("Canvas/Alerts/Important", alerts.OpenImportantAlerts).gameObject;
			alerts.TipsAlertSideUI = scene.Button("Canvas/Alerts/Tips", alerts.OpenTipsAlerts).gameObject;
			alerts.InfoAlertSideUI = scene.Button("Canvas/Alerts/Info", alerts.OpenInfoAlerts).gameObject;
			alerts.ImportantAlertAmountUI = FarmText(scene, "Canvas/Alerts/Important/Amount");
			alerts.TipsAlertAmountUI = FarmText(scene, "Canvas/Alerts/Tips/Amount");
			alerts.InfoAlertAmountUI = FarmText(scene, "Canvas/Alerts/Info/Amount");
			return alerts;
		}

		/// <summary>The tutorial popup (a press on it continues), its continue mark and the pointer at a button.</summary>
		static void FarmTutorial(SceneBuilder scene)
		{
			TutorialHandler tutorial = scene.Add<TutorialHandler>("TutorialHandler");
			tutorial.TutorialPopUpObject = scene.Hidden("Canvas/TutorialPopup");
			tutorial.TutorialPopupRect = scene.Add<RectTransform>("Canvas/TutorialPopup");
			// The whole popup is a button, so a tap anywhere on it calls PressedTutorialHolder.
			scene.Button("Canvas/TutorialPopup", tutorial.PressedTutorialHolder);
			tutorial.TutorialTitleField = FarmText(scene, "Canvas/TutorialPopup/Title");
			tutorial.TutorialDescriptionField = FarmText(scene, "Canvas/TutorialPopup/Description");
			tutorial.TutorialContinueObject = scene.Object("Canvas/TutorialPopup/Continue");
			FarmText(scene, "Canvas/TutorialPopup/Continue/Text").text = "Tap to continue";
			tutorial.IntentionPointerObject = scene.Hidden("Canvas/IntentionPointer");
		}

		/// <summary>The screen: counters and bars, the menu buttons, the farm info, options and event panels.</summary>
		static UIHandler FarmHud(SceneBuilder scene, GameController game, ConstructionHandler construction, MissionsHandler missions, AlertManager alerts)
		{
			UIHandler ui = scene.Add<UIHandler>("UIHandler");
			scene.Add<TransitionManager>("TransitionManager");
			ui.CashText = FarmText(scene, "Canvas/Counters/Cash");
			ui.SpaceText = FarmText(scene, "Canvas/Counters/Space");
			ui.ChickensText = FarmText(scene, "Canvas/Counters/Chickens");
			ui.FoodText = FarmText(scene, "Canvas/Counters/Food");
			ui.WaterText = FarmText(scene, "Canvas/Counters/Water");
			ui.HappinessBar = scene.Add<Image>("Canvas/Counters/HappinessBar");
			ui.UnhappinessBar = scene.Add<Image>("Canvas/Counters/UnhappinessBar");

			ShopPanelTitleButton shopButton = scene.Add<ShopPanelTitleButton>("Canvas/ShopButton");
			scene.Button("Canvas/FarmInfoButton", ui.ToggleFarmInfoPanel);
			scene.Button("Canvas/ConstructionModeButton", construction.ToggleConstructionMode);
			scene.Button("Canvas/MissionsButton", missions.ToggleMissionsPanel);
			GameObject options = scene.Hidden("Canvas/OptionsPanel");
			// The options panel is flipped on and off by this lambda; its Close button below only
			// turns it off.
			scene.Button("Canvas/OptionsButton", () => options.SetActive(!options.activeSelf));
			scene.Button("Canvas/TrainingCentreButton", game.GoToTrainingCenter);

			ui.FarmInfoPanel = scene.Hidden("Canvas/FarmInfoPanel").transform;
			ui.FarmNameInputField = FarmInput(scene, "Canvas/FarmInfoPanel/FarmName");
			ui.FarmLevelText = FarmText(scene, "Canvas/FarmInfoPanel/FarmLevel");
			ui.BoundsCostUI = FarmText(scene, "Canvas/FarmInfoPanel/ExpandButton/Cost");
			// Calls UpgradeBounds on the FarmBoundsHandler that FarmWorld made, found by path, so
			// FarmWorld must run first.
			scene.Button("Canvas/FarmInfoPanel/ExpandButton", scene.Object("FarmBounds").GetComponent<FarmBoundsHandler>().UpgradeBounds);
			ui.ChickenAmountsText = FarmText(scene, "Canvas/FarmInfoPanel/Chickens");
			ui.EggWorthText = FarmText(scene, "Canvas/FarmInfoPanel/EggWorth");
			ui.EggsSoldText = FarmText(scene, "Canvas/FarmInfoPanel/EggsSold");
			ui.DaysText = FarmText(scene, "Canvas/FarmInfoPanel/Days");
			scene.Button("Canvas/FarmInfoPanel/CloseButton", ui.ToggleFarmInfoPanel);

			// Each option toggle starts unticked without running its handler.
			game.ShadowToggle = Unticked(scene.Toggle("Canvas/OptionsPanel/ShadowToggle", game.ToggleShadows));
			game.HatchSkipToggle = Unticked(scene.Toggle("Canvas/OptionsPanel/HatchSkipToggle", game.ToggleHatchSkip));
			game.DeletionSkipToggle = Unticked(scene.Toggle("Canvas/OptionsPanel/DeletionSkipToggle", game.ToggleDeletionSkip));
			// The AudioManager from FarmAudio, found by path; each volume slider calls its
			// matching change method.
			AudioManager audio = scene.Object("AudioManager").GetComponent<AudioManager>();
			audio.UISlider = scene.Slider("Canvas/OptionsPanel/UISlider", audio.ChangeVolumeUI);
			audio.SoundEffectSlider = scene.Slider("Canvas/OptionsPanel/SoundEffectSlider", audio.ChangeVolumeSoundEffect);
			audio.MusicSlider = scene.Slider("Canvas/OptionsPanel/MusicSlider", audio.ChangeVolumeMusic);
			scene.Button("Canvas/OptionsPanel/ExitButton", game.ExitGame);
			scene.Button("Canvas/OptionsPanel/CloseButton", () => options.SetActive(false));

			// The event panel starts hidden; its Begin button calls BeginEvent, and the button's
			// label is kept in buttonText.
			game.eventUIParent = scene.Hidden("Canvas/EventPanel");
			game.eventTitle = FarmText(scene, "Canvas/EventPanel/Title");
			game.eventDescription = FarmText(scene, "Canvas/EventPanel/Description");
			scene.Button("Canvas/EventPanel/BeginButton", game.BeginEvent);
			game.buttonText = FarmText(scene, "Canvas/EventPanel/BeginButton/Text");
			shopButton.uiHandler = ui;
			return ui;
		}

		/// <summary>The info ring around the selected building (its buttons, quick info and construction-mode edit
		/// buttons), the upgrade panel it opens, the popup above a tapped chicken and the pool of egg buttons that
		/// follow full coops.</summary>
		static void FarmInfoRing(SceneBuilder scene, Camera camera, RectTransform canvas)
		{
			InfoRingHandler ring = scene.Add<InfoRingHandler>("Canvas/InfoRing");
			ring.MainCamera = camera;
			ring.CanvasRect = canvas;
			ring.Ring = scene.Add<RectTransform>("Canvas/InfoRing/Ring");
			// The ring starts hidden; its Buttons holder holds upgrade and egg shop here, and
			// refill from FarmBuild.
			scene.Hidden("Canvas/InfoRing/Ring");
			ring.ButtonHolder = scene.Add<RectTransform>("Canvas/InfoRing/Ring/Buttons");
			scene.Button("Canvas/InfoRing/Ring/Buttons/UpgradeButton", ring.ShowInfoPanel);
			// UIHandler has to exist already, which is why FarmInfoRing runs after FarmHud.
			UIHandler ui = scene.Object("UIHandler").GetComponent<UIHandler>();
			scene.Button("Canvas/InfoRing/Ring/Buttons/EggShopButton", ui.ToggleEggShop);
			ring.QuickInfoHolder = scene.Add<RectTransform>("Canvas/InfoRing/Ring/QuickInfo");
			ring.QuickInfoText = FarmText(scene, "Canvas/InfoRing/Ring/QuickInfo/Text");
			ring.EditHolder = scene.Add<RectTransform>("Canvas/InfoRing/Ring/Edit");
			// The edit holder starts hidden and holds Move, Rotate and Delete.
			scene.Hidden("Canvas/InfoRing/Ring/Edit");
			foreach (ConstructionButton.WhatButton what in new[] { ConstructionButton.WhatButton.Move, ConstructionButton.WhatButton.Rotate, ConstructionButton.WhatButton.Delete })
			{
				scene.Add<ConstructionButton>("Canvas/InfoRing/Ring/Edit/" + what + "Button").WhatThisDoes = what;
			}

			InfoPanelObject panel = scene.Add<InfoPanelObject>("Canvas/UpgradePanel");
			scene.Hidden("Canvas/UpgradePanel");
			panel.nameText = FarmText(scene, "Canvas/UpgradePanel/Name");
			panel.levelText = FarmText(scene, "Canvas/UpgradePanel/Level");
			panel.costText = FarmText(scene, "Canvas/UpgradePanel/UpgradeButton/Cost");
			panel.panelButton = scene.Add<InfoPanelButton>("Canvas/UpgradePanel/UpgradeButton");
			scene.Button("Canvas/UpgradePanel/CloseButton", panel.HidePanel);
			// Each stat text sits inside its holder, so that hiding a holder hides its text.
			string[] holders = { "currChickenHolder", "maxChickenHolder", "foodHolder", "waterHolder", "happinessHolder", "incubatorSpeedHolder", "eggStorageHolder", "eggQualityHolder", "levelMaxChickenHolder", "levelFoodHolder", "levelWaterHolder", "levelHappinessHolder", "levelIncubatorSpeedHolder", "levelEggStorageHolder", "levelEggQualityHolder" };
			string[] texts = { "currChickensText", "maxChickensCurrText", "foodCurrText", "waterCurrText", "happinessCurrText", "incubatorSpeedCurText", "eggStorageCurrText", "eggQualityCurrText", "maxChickensToText", "foodToText", "waterToText", "happinessToText", "incubatorSpeedToText", "eggStorageToText", "eggQualityToText" };
			// holders[i] and texts[i] pair by index, so both arrays keep the same order and
			// length. For i = 0, the holder Canvas/UpgradePanel/currChickenHolder gets the child
			// text currChickensText. GetField(string) finds only public fields of
			// InfoPanelInterface, so a name not found there gives a null FieldInfo, and SetValue
			// on it throws.
			for (int i = 0; i < holders.Length; i++)
			{
				string holder = "Canvas/UpgradePanel/" + holders[i];
				typeof(InfoPanelInterface).GetField(holders[i]).SetValue(panel, scene.Object(holder));
				typeof(InfoPanelInterface).GetField(texts[i]).SetValue(panel, FarmText(scene, holder + "/" + texts[i]));
			}
			ChickenInfoPopup popup = scene.Add<ChickenInfoPopup>("Canvas/ChickenInfoPopup");
			popup.MainCamera = camera;
			popup.CanvasRect = canvas;
			popup.ChickenNameUI = FarmText(scene, "Canvas/ChickenInfoPopup/Name");
			popup.ChickenRarityUI = FarmText(scene, "Canvas/ChickenInfoPopup/Rarity");

			EggCollectionUIHandler eggButtons = scene.Add<EggCollectionUIHandler>("Canvas/EggButtons");
			eggButtons.CanvasRect = canvas;
			eggButtons.MainCamera = camera;
			// A fixed pool of five egg buttons, all made up front.
			eggButtons.EggAlertPopups = new CoopEggsButton[5];
			for (int i = 0; i < eggButtons.EggAlertPopups.Length; i++)
			{
				string path = "Canvas/EggButtons/EggButton" + i;
				CoopEggsButton button = scene.Add<CoopEggsButton>(path);
				// Each starts 1000 units below the canvas centre, outside its 1080 height.
				button.transform.localPosition = new Vector3(0f, -1000f, 0f);
				button.CanvasRect = canvas;
				button.MainCamera = camera;
				// The pressable part is a child Button; its object gets a RectTransform, which is
				// what ActualButton holds.
				button.ActualButton = scene.Button(path + "/Button", button.OnPressedButton).gameObject.AddComponent<RectTransform>();
				eggButtons.EggAlertPopups[i] = button;
			}
			// The first pooled button also serves as the prefab.
			eggButtons.EggAlertPopupPrefab = eggButtons.EggAlertPopups[0].gameObject;
		}

		/// <summary>The egg shop of the selected incubator: a press on a rarity shows that egg, a second press buys it.</summary>
		static void FarmEggShop(SceneBuilder scene, UIHandler ui)
		{
			ui.EggShopPanel = scene.Hidden("Canvas/EggShopPanel").transform;
			ui.EggPanelImage = scene.Add<Image>("Canvas/EggShopPanel/Egg");
			ui.EggNameText = FarmText(scene, "Canvas/EggShopPanel/Egg/Name");
			ui.EggCostText = FarmText(scene, "Canvas/EggShopPanel/Egg/Cost");
			ui.EggNeedsText = FarmText(scene, "Canvas/EggShopPanel/Egg/Needs");
			ui.IncubatorText = FarmText(scene, "Canvas/EggShopPanel/Incubator");
			TextMeshProUGUI[] costs = new TextMeshProUGUI[3];
			global::Chicken.ChickenRarity[] rarities = { global::Chicken.ChickenRarity.Normal, global::Chicken.ChickenRarity.Rare, global::Chicken.ChickenRarity.Golden };
			// Colours by index: white for Normal, (0.4, 0.6, 1) for Rare, (1, 0.8, 0.2) for
			// Golden; costs[i] follows the same order into the three cost texts.
			Color[] colours = { Color.white, new Color(0.4f, 0.6f, 1f, 1f), new Color(1f, 0.8f, 0.2f, 1f) };
			for (int i = 0; i < 3; i++)
			{
				// e.g. Canvas/EggShopPanel/NormalEggButton, a path FarmGuide also uses.
				string path = "Canvas/EggShopPanel/" + rarities[i] + "EggButton";
				EggShopButton button = scene.Add<EggShopButton>(path);
				button.EggRarity = rarities[i];
				button.ButtonColor = colours[i];
				// All three rarities start unlocked.
				button.Unlocked = true;
				costs[i] = FarmText(scene, path + "/Cost");
			}
			ui.NormalEggCostText = costs[0];
			ui.RareEggCostText = costs[1];
			ui.GoldenEggCostText = costs[2];
			scene.Button("Canvas/EggShopPanel/CloseButton", ui.ToggleEggShop);
		}

		/// <summary>The chicken list (an entry a chicken, made from Prefabs/ChickenEntry under the list), the selected
		/// chicken's panel with rename, rehome and remove, and the removal confirmation.</summary>
		static void FarmChickenMenu(SceneBuilder scene, Camera camera, RectTransform canvas)
		{
			ChickenMenu menu = scene.Add<ChickenMenu>("Canvas/ChickenMenu");
			const string panel = "Canvas/ChickenMenu/Panel";
			menu.mainPanel = scene.Hidden(panel);
			// The panel is activated before ShowPanel runs.
			scene.Button("Canvas/ChickensButton", () =>
			{
				menu.mainPanel.SetActive(true);
				menu.ShowPanel();
			});
			menu.InfoPanelImage = scene.Add<Image>(panel);
			menu.TitleText = FarmText(scene, panel + "/Title");
			menu.TitleText.text = "Chickens";
			// Exit hides the chicken camera before hiding the panel.
			menu.ExitButtonObject = scene.Button(panel + "/ExitButton", () =>
			{
				menu.HideCamera();
				menu.mainPanel.SetActive(false);
			}).gameObject;
			menu.SortDropdown = scene.Add<TMP_Dropdown>(panel + "/SortDropdown");
			menu.SortDropdown.options.AddRange(new[] { "Name", "Rarity", "Coop" }.Select(o => new TMP_Dropdown.OptionData { text = o }));
			// The chosen index is ignored; any change re-sorts through SortChickens.
			menu.SortDropdown.onValueChanged.AddListener(delegate { menu.SortChickens(); });
			menu.SortDropdownObject = menu.SortDropdown.gameObject;
			menu.SortDescButtonObject = scene.Button(panel + "/SortDescButton", menu.SwitchDescending).gameObject;
			menu.ScrollViewObject = scene.Object(panel + "/List");
			menu.ChickenGridHolder = scene.Add<RectTransform>(panel + "/List/Grid");
			// The grid is both where entries are listed and their parent.
			menu.parentObj = menu.ChickenGridHolder;

			const string selected = panel + "/Selected";
			menu.ChickenSelectedPanel = scene.Hidden(selected);
			menu.chickenSelectedName = FarmText(scene, selected + "/Name");
			menu.chickenRenameNameButton = scene.Button(selected + "/RenameButton", menu.StartRenamingChook);
			menu.chickenRenameInputField = FarmInput(scene, selected + "/RenameField");
			// Ending the rename field's edit, by submit or by leaving it, stops renaming;
			// Commands' type command invokes onEndEdit the same way.
			menu.chickenRenameInputField.onEndEdit.AddListener(delegate { menu.StopRenamingChook(); });
			menu.chickenSelectedRarity = FarmText(scene, selected + "/Rarity");
			menu.ChickenSelectedBio = FarmText(scene, selected + "/Bio");
			menu.ChickenSelectedLivesIn = FarmText(scene, selected + "/LivesIn");
			menu.chickenLegendaryTitle = FarmText(scene, selected + "/LegendaryTitle");
			menu.chickenLegendaryEffect = FarmText(scene, selected + "/LegendaryEffect");
			menu.givingTitle = FarmText(scene, selected + "/Gives");
			menu.eggPerSecond = FarmText(scene, selected + "/Gives/EggsPerSecond");
			menu.eggQuality = FarmText(scene, selected + "/Gives/Quality/Amount");
			menu.happinessAmount = FarmText(scene, selected + "/Happiness/Amount");
			menu.usingTitle = FarmText(scene, selected + "/Uses");
			menu.usingSpace = FarmText(scene, selected + "/Uses/Space");
			menu.usingFood = FarmText(scene, selected + "/Uses/Food");
			menu.usingWater = FarmText(scene, selected + "/Uses/Water");
			menu.usesHolder = scene.Object(selected + "/Uses");
			menu.happinessHolder = scene.Object(selected + "/Happiness");
			menu.chickenSelectedImage = scene.Add<Image>(selected + "/Image");
			menu.chickenSelectedSleepingImage = scene.Hidden(selected + "/Sleeping");
			menu.RehomeButton = scene.Button(selected + "/RehomeButton", menu.StartSelectingNewCoop).gameObject;
			menu.RemoveButton = scene.Button(selected + "/RemoveButton", menu.ShowChickenRemoveDialogue).gameObject;
			// Back closes the selected chicken, hides its camera and returns to the plain list, in
			// that order.
			scene.Button(selected + "/BackButton", () =>
			{
				menu.ChickenSelectedPanel.SetActive(false);
				menu.HideCamera();
				menu.ShowNormalList();
			});
			scene.Button(selected + "/Chicken/Head", menu.TapChickenHead);
			scene.Button(selected + "/Chicken/Body", menu.TapChickenBod);
			scene.Button(selected + "/Chicken/Feet", menu.TapChickenFeet);

			menu.RemoveConfirmationObject = scene.Hidden(panel + "/RemoveConfirmation");
			menu.RemoveConfirmationTitle = FarmText(scene, panel + "/RemoveConfirmation/Title");
			menu.RemoveConfirmationDescription = FarmText(scene, panel + "/RemoveConfirmation/Description");
			scene.Button(panel + "/RemoveConfirmation/YesButton", menu.ConfirmedRemoveChicken);
			scene.Button(panel + "/RemoveConfirmation/NoButton", menu.HideChickenRemoveDialogue);
			// Cancelling rehoming calls FinishSelectingNewCoop(true); the button starts hidden and
			// its text holds the chicken's name.
			menu.CancelRehomingButtonObject = scene.Button("Canvas/CancelRehomingButton", () => menu.FinishSelectingNewCoop(true)).gameObject;
			scene.Hidden("Canvas/CancelRehomingButton");
			menu.RehomingChickenNameText = FarmText(scene, "Canvas/CancelRehomingButton/Text");
			menu.ChickenCamHolder = scene.Hidden("ChickenCamHolder");

			// The list entry template lives under Prefabs; pressing an entry calls OnChookSelected
			// on its holder.
			const string entry = "Prefabs/ChickenEntry";
			ChickenUIInfoHolder holder = scene.Add<ChickenUIInfoHolder>(entry);
			scene.Button(entry, holder.OnChookSelected);
			holder.ChickenImage = scene.Add<Image>(entry + "/Chicken");
			holder.CoopImage = scene.Add<Image>(entry + "/Coop");
			holder.NameField = FarmText(scene, entry + "/Name");
			holder.RarityField = FarmText(scene, entry + "/Rarity");
			holder.CoopIDField = FarmText(scene, entry + "/Coop/Number");
			menu.uiPrefab = holder.gameObject;
		}

		/// <summary>The building shop: the main panel leads to a panel a category, each listing the base buildings of
		/// GameController's data with a button that starts placing one and an info button for the item panel.</summary>
		static void FarmShop(SceneBuilder scene, UIHandler ui, ConstructionHandler construction)
		{
			ui.ShopPanel = scene.Hidden("Canvas/ShopPanel").transform;
			ShopPanelTitleButton exit = scene.Add<ShopPanelTitleButton>("Canvas/ShopPanel/ExitButton");
			exit.uiHandler = ui;
			// TutorialHandler exists from FarmTutorial and Canvas/ShopButton from FarmHud; both
			// are found by path.
			TutorialHandler tutorial = scene.Object("TutorialHandler").GetComponent<TutorialHandler>();
			tutorial.ShopPanelTitleButton = scene.Object("Canvas/ShopButton").GetComponent<ShopPanelTitleButton>();
			tutorial.ShopPanelExitButton = exit;

			// Panels follow the enum's order: the first value is taken as the navigation panel,
			// Item as the item panel and every other value as a panel of building buttons.
			ShopPanelVars.ShopPanelType[] types = (ShopPanelVars.ShopPanelType[])System.Enum.GetValues(typeof(ShopPanelVars.ShopPanelType));
			ui.ShopPanelVariables = new ShopPanelVars { ShopPanels = new ShopPanelAssociation[types.Length] };
			for (int i = 0; i < types.Length; i++)
			{
				string path = "Canvas/ShopPanel/" + types[i];
				ShopPanelAssociation.UIShopType kind = i == 0 ? ShopPanelAssociation.UIShopType.Navigation : types[i] == ShopPanelVars.ShopPanelType.Item ? ShopPanelAssociation.UIShopType.ItemPanel : ShopPanelAssociation.UIShopType.BuildingButton;
				ui.ShopPanelVariables.ShopPanels[i] = new ShopPanelAssociation { panelType = types[i], type = kind, panel = scene.Object(path) };
				// Every panel but the first gets a Back button to Main, with building id -1 like
				// every button here not tied to a building.
				if (i > 0)
				{
					ShopButton(scene, path + "/BackButton", ui, construction, ShopPanelVars.ShopPanelType.Main, -1);
					FarmText(scene, path + "/BackButton/Text").text = "Back";
				}
				if (kind == ShopPanelAssociation.UIShopType.BuildingButton)
				{
					// Each building category gets a button on the Main panel, labelled with its
					// enum name.
					ShopButton(scene, "Canvas/ShopPanel/Main/" + types[i] + "Button", ui, construction, types[i], -1);
					FarmText(scene, "Canvas/ShopPanel/Main/" + types[i] + "Button/Text").text = types[i].ToString();
				}
			}
			ui.ShopPanelVariables.itemPanel = scene.Add<Button>("Canvas/ShopPanel/Item");
			ui.ShopPanelVariables.itemPanel.image = scene.Add<Image>("Canvas/ShopPanel/Item");
			ui.ItemNameText = FarmText(scene, "Canvas/ShopPanel/Item/Name");
			ui.ItemCostText = FarmText(scene, "Canvas/ShopPanel/Item/Cost");
			ui.ItemImage = scene.Add<Image>("Canvas/ShopPanel/Item/Image");
			ui.ItemBuyButton = scene.Add<ShopPanelBuyButton>("Canvas/ShopPanel/Item/BuyButton");

			// BaseBuildings from GameController.json; a building's id is its index in that array.
			JsonElement[] bases = FarmData("GameController").GetProperty("BaseBuildings").EnumerateArray().ToArray();
			for (int id = 0; id < bases.Length; id++)
			{
				string category = bases[id].GetProperty("Category").GetString();
				// The category must spell an enum value exactly, since this Enum.Parse is
				// case-sensitive; otherwise setup throws.
				ShopPanelVars.ShopPanelType type = (ShopPanelVars.ShopPanelType)System.Enum.Parse(typeof(ShopPanelVars.ShopPanelType), category);
				// Spaces are dropped for the path: "Small Coop" becomes SmallCoop under its
				// category's panel.
				string path = "Canvas/ShopPanel/" + category + "/" + bases[id].GetProperty("Name").GetString().Replace(" ", "");
				ShopPanelButton button = ShopButton(scene, path, ui, construction, type, id);
				// ShopButton leaves buttons unlocked; building buttons and their info buttons are
				// then locked.
				button.buyBuilding = true;
				button.Locked = true;
				button.buildingName = FarmText(scene, path + "/Name");
				button.buildingCost = FarmText(scene, path + "/Cost");
				button.buildingSprite = scene.Add<Image>(path + "/Image");
				button.LockedObject = scene.Object(path + "/Locked");
				button.LockedText = FarmText(scene, path + "/Locked/Text");
				// The info button opens the Item panel for the same building id.
				button.infoButton = ShopButton(scene, path + "/InfoButton", ui, construction, ShopPanelVars.ShopPanelType.Item, id);
				button.infoButton.Locked = true;
			}
		}

		/// <summary>The building templates, one a prefab of GameController's BuildingPrefabs: coops with doors (and a
		/// spot inside each), feeders and troughs with spots to eat and drink at, the incubator with its egg, the
		/// drone hub with its drone, decorations, the path, and the fun buildings with the spots the chickens use.</summary>
		static void FarmBuildings(SceneBuilder scene)
		{
			// Coops widen 2, 3 and 4 with 1, 2 and 3 doors.
			Coop(scene, "SmallCoop", 2f, 1);
			Coop(scene, "MediumCoop", 3f, 2);
			Coop(scene, "LargeCoop", 4f, 3);
			// Spot distances are half the width plus 0.45: width 1.5 gives 1.2, width 3 gives
			// 1.95, width 1 gives 0.95.
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "Feeder", 1.5f, 3), 4, 1.2f);
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "WaterTrough", 1.5f, 3), 4, 1.2f);
			Incubator(scene, BuildingTemplate(scene, "Incubator", 1.5f, 3));
			BuildingTemplate(scene, "NestingBox", 1.5f, 3);
			DroneHub(scene, BuildingTemplate(scene, "DroneHub", 2f, 1));
			BuildingTemplate(scene, "FlowerBed", 1f, 1);
			BuildingTemplate(scene, "Path", 1f, 1);
			// Perches are marked perchable before their spots are added.
			BuildingInScene perch = BuildingTemplate(scene, "Perch", 1.5f, 1);
			perch.perchable = true;
			Spots<InteractionHelperBase>(scene, perch, 3, 1.2f);
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "BirdBath", 1.5f, 1), 3, 1.2f);
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "ChessTable", 1.5f, 1), 2, 1.2f);
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "ArcadeCabinet", 1f, 1), 1, 0.95f);
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "Pond", 3f, 1), 4, 1.95f);
			// The pool gets its spots through Pool, with a PoolInteractionHelper instead of the
			// base helper.
			Pool(scene, BuildingTemplate(scene, "Pool", 3f, 1));
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "Park", 3f, 1), 4, 1.95f);
			Spots<InteractionHelperBase>(scene, BuildingTemplate(scene, "Jukebox", 1f, 1), 3, 0.95f);
		}

		/// <summary>A building template: BuildingInScene on its box collider (on the Buildings layer, clear of the
		/// ground), a model a level, the refill alert canvas and the income popup.</summary>
		static BuildingInScene BuildingTemplate(SceneBuilder scene, string name, float width, int levels)
		{
			string path = "Prefabs/" + name;
			BuildingInScene building = scene.Add<BuildingInScene>(path);
			building.gameObject.layer = BuildingsLayer;
			building.thisCollider = scene.Add<BoxCollider>(path);
			// Width by width, and with centre 0.6 and height 1 it spans 0.1 to 1.1, above the
			// ground's top at 0.
			building.thisCollider.size = new Vector3(width, 1f, width);
			building.thisCollider.center = new Vector3(0f, 0.6f, 0f);
			building.thisBuilding = new Building { Name = name };
			// One model per level, Level1 upward; only Level1 starts active.
			building.LevelModels = new GameObject[levels];
			for (int i = 0; i < levels; i++)
			{
				building.LevelModels[i] = scene.Add<MeshRenderer>(path + "/Level" + (i + 1)).gameObject;
				building.LevelModels[i].SetActive(i == 0);
			}
			building.AlertCanvas = scene.Hidden(path + "/AlertCanvas");
			building.RefillAlertAnimator = scene.Add<Animator>(path + "/AlertCanvas");
			building.CoopIncomeText = scene.Add<TextMeshPro>(path + "/Income");
			building.CoopIncomeAnimator = scene.Add<Animator>(path + "/Income");
			return building;
		}

		/// <summary>Spots evenly round a building at that distance, handed out by a helper of type T.</summary>
		static T Spots<T>(SceneBuilder scene, BuildingInScene building, int count, float distance) where T : InteractionHelperBase
		{
			// The template's path is rebuilt from the building object's name, the last part of
			// Prefabs/NAME.
			string path = "Prefabs/" + building.name;
			T helper = scene.Add<T>(path);
			helper.points = new AIInteractionPoint[count];
			for (int i = 0; i < count; i++)
			{
				// Spot 0 is straight in front at -z and the rest go round evenly: 4 spots at 1.2
				// lie at (0,0,-1.2), (1.2,0,0), (0,0,1.2) and (-1.2,0,0).
				float angle = i * 2f * Mathf.PI / count;
				helper.points[i] = Spot(scene, path + "/Point" + i, new Vector3(Mathf.Sin(angle) * distance, 0f, -Mathf.Cos(angle) * distance));
			}
			return helper;
		}

		/// <summary>A coop: its doors at the front, each with a spot further in where the chickens sleep.</summary>
		static void Coop(SceneBuilder scene, string name, float width, int doors)
		{
			// Coops have three level models, like the feeder, trough and incubator.
			BuildingInScene coop = BuildingTemplate(scene, name, width, 3);
			CoopInteractionHelper helper = scene.Add<CoopInteractionHelper>("Prefabs/" + name);
			helper.points = new AIInteractionPoint[doors];
			for (int i = 0; i < doors; i++)
			{
				string door = "Prefabs/" + name + "/Door" + i;
				// Doors are 0.8 apart, centred on x and 0.5 in front of the front face: three
				// doors on width 4 sit at x -0.8, 0 and 0.8, z -2.5.
				helper.points[i] = Spot(scene, door, new Vector3((i - (doors - 1) / 2f) * 0.8f, 0f, -width / 2f - 0.5f));
				// A child of the door, 0.8 further back, so 0.3 inside the front face; it is not
				// among the helper's points.
				Spot(scene, door + "/Inside", new Vector3(0f, 0f, 0.8f));
			}
		}

		/// <summary>The incubator: the egg that shows while one incubates (with its tap animation), its broken shell,
		/// the "ready" mark with the tap that hatches it, and where the chick comes out.</summary>
		static void Incubator(SceneBuilder scene, BuildingInScene incubator)
		{
			string path = "Prefabs/" + incubator.name;
			incubator.isIncubator = true;
			// The egg starts at the hiding position, 1 below the base, and shows at 1.2 above it.
			incubator.eggShowingPos = new Vector3(0f, 1.2f, 0f);
			incubator.eggHidingPos = new Vector3(0f, -1f, 0f);
			incubator.eggNormalObj = scene.Add<MeshRenderer>(path + "/Egg").gameObject;
			incubator.eggNormalObj.transform.localPosition = incubator.eggHidingPos;
			incubator.eggNormalAnimator = scene.Add<Animator>(path + "/Egg");
			incubator.EggRenderers = new Renderer[] { incubator.eggNormalObj.GetComponent<MeshRenderer>() };
			incubator.eggFracAnimator = scene.Add<Animator>(path + "/EggFractured");
			scene.Hidden(path + "/EggFractured");
			incubator.eggReadyCanvas = scene.Hidden(path + "/EggReady");
			// Tapping the ready mark calls TappedEgg.
			scene.Button(path + "/EggReady/TapButton", incubator.TappedEgg);
			incubator.chickenSpawnPoint = scene.Object(path + "/ChickenSpawn").transform;
			// The chick comes out 1.5 in front of the incubator.
			incubator.chickenSpawnPoint.localPosition = new Vector3(0f, 0f, -1.5f);
		}

		/// <summary>The drone hub: the drone rests on it and flies out to refill draining buildings.</summary>
		static void DroneHub(SceneBuilder scene, BuildingInScene hub)
		{
			DroneScript drone = scene.Add<DroneScript>("Prefabs/" + hub.name + "/Drone");
			scene.Add<Animator>("Prefabs/" + hub.name + "/Drone");
			// The drone serves as its own parent transform and rests 1.2 above the hub, with
			// yLevelToFlyTo at 5.
			drone.parent = drone.transform;
			drone.transform.localPosition = new Vector3(0f, 1.2f, 0f);
			drone.yLevelToFlyTo = 5f;
		}

		/// <summary>The camera switches (construction mode goes with the construction camera; the target camera shows
		/// the farm gate), the ring's refill button and the drone's clips: it waits docked on a looping clip whose
		/// event starts the flight up (it stays put without a target) and flies while WakeUp is set.</summary>
		static void FarmBuild(SceneBuilder scene, GameController game, ConstructionHandler construction)
		{
			// Added on Canvas/ConstructionModeButton after FarmHud's ToggleConstructionMode, and
			// reads InConstructionMode only when pressed.
			scene.Button("Canvas/ConstructionModeButton", () => game.SwitchConstructionCamera(construction.InConstructionMode));
			// The target camera button points it at the farm gate object.
			scene.Button("Canvas/TargetCameraButton", () => game.ToggleTargetCamera(scene.Object("FarmBounds/Wall0/FarmGate").transform));
			// The refill button goes into the ring's Buttons holder and calls the handler
			// FarmInfoRing made.
			scene.Button("Canvas/InfoRing/Ring/Buttons/RefillButton", scene.Object("Canvas/InfoRing").GetComponent<InfoRingHandler>().RefillBuilding);
			Animator drone = scene.Object("Prefabs/DroneHub/Drone").GetComponent<Animator>();
			drone.AddState("Docked", "", null, 1f, true);
			drone.AddState("Flying", "", "WakeUp", 1f);
			drone.AddAnimationEvent("Docked", "BeginFlyUp", 0.5f);
		}

		/// <summary>The pool: spots in the water (carried back while the board is in use) and the jump board.</summary>
		static void Pool(SceneBuilder scene, BuildingInScene pool)
		{
			PoolInteractionHelper helper = Spots<PoolInteractionHelper>(scene, pool, 4, 1.95f);
			// The carry-back parents are the same array as the water spots, not a copy.
			helper.parents = helper.points;
			// The jump board lies 2.2 behind the centre, beyond the ring of water spots at 1.95.
			helper.jumpBoard = Spot(scene, "Prefabs/" + pool.name + "/JumpBoard", new Vector3(0f, 0f, 2.2f));
		}

		static ShopPanelButton ShopButton(SceneBuilder scene, string path, UIHandler ui, ConstructionHandler construction, ShopPanelVars.ShopPanelType toPanel, int buildingID)
		{
			ShopPanelButton button = scene.Add<ShopPanelButton>(path);
			button.uiHandler = ui;
			button.constructionHandler = construction;
			button.toPanelType = toPanel;
			button.buildingToBuyID = buildingID;
			// Unlocked by default; FarmShop locks building buttons afterwards.
			button.Locked = false;
			return button;
		}

		/// <summary>Guide (alerts, missions, tutorial): the buttons the tutorial's hand-hold mode switches off (what its
		/// GetAllButtons editor button collects, but the outermost controls: its own popup and the options), the images
		/// its steps blink, and a turn-in button a mission.</summary>
		static void FarmGuide(SceneBuilder scene)
		{
			MissionsHandler missions = scene.Object("MissionsHandler").GetComponent<MissionsHandler>();
			foreach (JsonElement mission in FarmData("MissionsHandler").GetProperty("AllMissions").EnumerateArray())
			{
				// One turn-in button per mission ID in MissionsHandler.json; the id declared
				// inside the loop gives each lambda its own value.
				int id = mission.GetProperty("ID").GetInt32();
				scene.Button("Canvas/MissionsPanel/TurnIn" + id, () => missions.CompleteMission(id));
			}
			TutorialHandler tutorial = scene.Object("TutorialHandler").GetComponent<TutorialHandler>();
			Transform canvas = scene.Object("Canvas").transform;
			// Inactive ones are included, since the options panel starts hidden.
			Button[] options = scene.Object("Canvas/OptionsPanel").GetComponentsInChildren<Button>(true);
			// Buttons are gathered inactive ones included, leaving out the tutorial popup's own
			// button, any button named OptionsButton and everything in the options panel.
			tutorial.AllButtons = canvas.GetComponentsInChildren<Button>(true).Where(b => b.gameObject != tutorial.TutorialPopUpObject && b.name != "OptionsButton" && !options.Contains(b)).ToArray();
			tutorial.AllShopButtons = canvas.GetComponentsInChildren<ShopPanelButton>(true);
			tutorial.AllConstructionButton = canvas.GetComponentsInChildren<ConstructionButton>(true);
			tutorial.AllEggShopButtons = canvas.GetComponentsInChildren<EggShopButton>(true);
			// Labels the shop button whose ShopPanelTitleButton FarmHud made.
			FarmText(scene, "Canvas/ShopButton/Text").text = "Shop";
			foreach (string path in new[] { "Canvas/ShopPanel/Main/ProductionButton", "Canvas/ConstructionUI/BuyButton", "Canvas/InfoRing/Ring/Buttons/EggShopButton", "Canvas/EggShopPanel/NormalEggButton" })
			{
				// Each of these four controls gets an Image on its existing path.
				scene.Add<Image>(path);
			}
		}
	}
}
