using System;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The training centre, loaded by name from the farm (and back from a race), and the race scene it loads
	/// additively.</summary>
	public static partial class Scenes
	{
		public const string TrainingCenterScene = "TrainingCenterScene";

		public const string RaceScene = "Race_Default";

		// Racer slots (so also the longest race line-up and the results rows) and kinds of feed.
		const int RacerSlots = 3;

		const int FeedKinds = 2;

		static partial void RegisterTraining()
		{
			EngineLoop.RegisterScene(TrainingCenterScene, 30, SetUpTrainingCenter);
			EngineLoop.RegisterScene(RaceScene, 31, SetUpRace);
		}

		/// <summary>Scene 30: the training centre seen from above, its five buildings in a row along x (racers,
		/// training, feeding, races, the gate back to the farm: a tap at screen (960 + 270 i, 540) hits building i),
		/// and its panels.</summary>
		public static void SetUpTrainingCenter()
		{
			SceneBuilder scene = new SceneBuilder();
			Camera camera = scene.Add<Camera>("TCMainCamera");
			camera.gameObject.tag = "MainCamera";
			camera.orthographic = true;
			camera.orthographicSize = 10f;
			camera.transform.position = new Vector3(0f, 10f, 0f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			scene.Add<EventSystem>("TCEventSystem");
			TrainingCenter center = scene.Add<TrainingCenter>("TrainingCenter");
			center.MainCamera = camera;
			center.BuildingButtonMask = 1 << BuildingsLayer;
			center.CanvasRaycaster = scene.Add<GraphicRaycaster>("TCCanvas");
			center.CashText = scene.Add<TextMeshProUGUI>("TCCanvas/CashText");
			string[] buildings = { "RacerBuilding", "TrainingBuilding", "FeederBuilding", "RaceBuilding", "Gate" };
			for (int i = 0; i < buildings.Length; i++)
			{
				TrainingBuilding building = scene.Add<TrainingBuilding>("TCBuildings/" + buildings[i]);
				building.IsRacerBuilding = i == 0;
				building.IsFeederBuilding = i == 2;
				building.IsRaceBuilding = i == 3;
				building.IsGate = i == 4;
				building.gameObject.layer = BuildingsLayer;
				building.transform.position = new Vector3(5f * i - 10f, 0f, 0f);
				scene.Add<BoxCollider>("TCBuildings/" + buildings[i]).size = new Vector3(2f, 2f, 2f);
				// Its label: a display canvas with a text, as GrabVars finds them.
				building.DisplayCanvasTransform = scene.Add<Canvas>("TCBuildings/" + buildings[i] + "/DisplayCanvas").transform;
				building.DisplayText = scene.Add<TextMeshProUGUI>("TCBuildings/" + buildings[i] + "/DisplayCanvas/Text");
			}
			scene.Add<SaveLoadHandlerTrainingCenter>("TCSaveLoadHandler");
			scene.Add<WeatherHandler>("TCWeather");
			AudioManager audio = scene.Add<AudioManager>("TCAudio");
			audio.MusicAudioSource = scene.Add<AudioSource>("TCAudio/Music");
			audio.MusicAudioSource.gameObject.tag = "Music";
			scene.Add<TransitionManager>("TCTransitionManager");
			scene.Add<ChickenRaceLoader>("ChickenRaceLoader");

			UIHandlerTrainingCenter ui = scene.Add<UIHandlerTrainingCenter>("TCUIHandler");
			scene.Button("TCCanvas/OptionsButton", ui.ToggleOptionsPanel);
			ui.OptionsPanel = Panel(scene, "TCCanvas/OptionsPanel", ui.ToggleOptionsPanel);
			audio.UISlider = scene.Slider("TCCanvas/OptionsPanel/UISlider", audio.ChangeVolumeUI);
			audio.SoundEffectSlider = scene.Slider("TCCanvas/OptionsPanel/SoundEffectSlider", audio.ChangeVolumeSoundEffect);
			audio.MusicSlider = scene.Slider("TCCanvas/OptionsPanel/MusicSlider", audio.ChangeVolumeMusic);
			ui.RacersPanel = Panel(scene, "TCCanvas/RacersPanel", () => ui.ToggleRacersPanel(false));
			center.RacerUIs = RacerCards(scene, "TCCanvas/RacersPanel", null);
			string training = "TCCanvas/RacerTrainingPanel";
			ui.RacerTrainingPanel = Panel(scene, training, ui.ToggleRacerTrainingPanel);
			ui.TrainingPanelAnimator = scene.Add<Animator>(training);
			ui.TrainingRacerArray = RacerCards(scene, training, card => card.SelectChookTraining());
			Under(scene, ui, training, "TrainingPanelDescriptionText", "TrainingPanelCostText");
			scene.Button(training + "/RunningButton", () => ui.TrainingSelectStat((int)ChickenRacer.Stat.Running));
			scene.Button(training + "/JumpingButton", () => ui.TrainingSelectStat((int)ChickenRacer.Stat.Jumping));
			scene.Button(training + "/StartButton", ui.TrainingPressedStartButton);
			string feeding = "TCCanvas/RacerFeedingPanel";
			ui.RacerFeedingPanel = Panel(scene, feeding, ui.ToggleRacerFeedingPanel);
			ui.FeedingPanelAnimator = scene.Add<Animator>(feeding);
			ui.FeedingRacerArray = RacerCards(scene, feeding, card => card.SelectChookFeeding());
			Under(scene, ui, feeding, "FeedingPanelDescriptionText", "FeedingPanelCostText");
			ui.FeedLockedObjects = new GameObject[FeedKinds];
			for (int i = 0; i < FeedKinds; i++)
			{
				int feed = i;
				scene.Button(feeding + "/Feed" + i, () => ui.FeedingSelectFeed(feed));
				ui.FeedLockedObjects[i] = scene.Object(feeding + "/Feed" + i + "/Locked");
			}
			scene.Button(feeding + "/StartButton", ui.FeedingPressedStartButton);
			ui.RacerInfoPanel = Panel(scene, "TCCanvas/RacerInfoPanel", () => ui.ToggleRacerInfoPanel(-1));
			Under(scene, ui, "TCCanvas/RacerInfoPanel", "RacerNameText", "RacerRarityText", "RacerStaminaText", "RacerRunningLvlText", "RacerRunningXPText", "RacerRunningXPImage", "RacerJumpingLvlText", "RacerJumpingXPText", "RacerJumpingXPImage");

			// The chicken list (the farm's chickens to pick a racer from) is the training-centre version of the farm's.
			string chickens = "TCCanvas/TCChickenPanel";
			ChickenMenu menu = scene.Add<ChickenMenu>(chickens);
			ui.ChickenPanel = Panel(scene, chickens, center.CancelSelectingRacer);
			menu.mainPanel = ui.ChickenPanel.gameObject;
			menu.parentObj = scene.Object(chickens + "/ChickenGrid").transform;
			menu.ChickenSelectedPanel = scene.Hidden(chickens + "/ChickenSelectedPanel");
			scene.Button(chickens + "/ChickenSelectedPanel/SelectRacerButtonText", menu.TrainingCenterSelectRacer);
			menu.uiPrefab = scene.Prefab("TCChickenEntry");
			ChickenUIInfoHolder entry = scene.Add<ChickenUIInfoHolder>("TCChickenEntry");
			scene.Button("TCChickenEntry", entry.OnChookSelected);
			Under(scene, entry, "TCChickenEntry", "NameField", "RarityField");

			string racePanel = "TCCanvas/RacePanel";
			RaceMenuHandler races = scene.Add<RaceMenuHandler>(racePanel);
			// The race assets (Resources/Races, read once into the presets) name their obstacle prefabs, which are
			// made first, once, as assets are.
			if (Resources.FindObjectsOfTypeAll<RaceWavePresets>().Length == 0)
			{
				SceneBuilder obstacles = new SceneBuilder();
				Obstacle(obstacles, "RaceHurdle", new Vector3(0.2f, 0.6f, 1.2f));
				Obstacle(obstacles, "RaceCrate", new Vector3(0.8f, 0.8f, 1.2f));
				obstacles.Finish();
			}
			races._wavePresets = RaceWavePresets.Instance;
			ui.RacePanel = Panel(scene, racePanel, ui.ToggleRacePanel);
			races.TierButtons = new Button[4];
			for (int i = 0; i < races.TierButtons.Length; i++)
			{
				int tier = i + 1;
				races.TierButtons[i] = scene.Button(racePanel + "/Tier" + tier + "Button", () => races.SwitchTier(tier));
			}
			races.RaceLayoutHolder = scene.Object(racePanel + "/Races").transform;
			races.OffScreenUIHolder = scene.Hidden("TCCanvas/OffScreenUI").transform;
			string info = racePanel + "/InfoPanel";
			races.InfoPanel = scene.Hidden(info);
			Under(scene, races, info, "InfoTitle", "RaceTypeText", "ChookRequireTitle", "RelayTeamText", "RunLvlText", "JumpLvlText");
			scene.Button(info + "/StartButton", races.StartRace);
			races.StartButtonText = scene.Add<TextMeshProUGUI>(info + "/StartButton/StartButtonText");
			races.SelectRacerObject = scene.Hidden(racePanel + "/SelectRacerPanel");
			races.RacerButtonSlots = new RacerInRaceMenuUI[RacerSlots];
			races.SelectRacerButtons = new RacerRaceMenuSelectUI[RacerSlots];
			for (int i = 0; i < RacerSlots; i++)
			{
				string path = info + "/Slot" + i;
				RacerInRaceMenuUI slot = races.RacerButtonSlots[i] = scene.Add<RacerInRaceMenuUI>(path);
				slot.ID = i;
				scene.Button(path, slot.PressedRacerButton);
				Under(scene, slot, path, "EmptySlotObject", "RacerNameUI", "RacerRunUI", "RacerJumpUI", "RacerStaminaUI");
				path = racePanel + "/SelectRacerPanel/Racer" + i;
				RacerRaceMenuSelectUI pick = races.SelectRacerButtons[i] = scene.Add<RacerRaceMenuSelectUI>(path);
				pick.RacerID = i;
				scene.Button(path, pick.SelectRacer);
				Under(scene, pick, path, "LockedSlotObject", "EmptySlotObject", "QuestionMarks", "RacerNameUI", "RacerRunUI", "RacerJumpUI", "RacerStaminaUI");
			}
			RaceMenuButton raceButton = scene.Add<RaceMenuButton>("TCRaceButton");
			scene.Prefab("TCRaceButton");
			raceButton.ThisButton = scene.Button("TCRaceButton", raceButton.SelectedRace);
			raceButton.buttonText = scene.Add<TextMeshProUGUI>("TCRaceButton/Text");
			races.RaceButtonPrefab = raceButton;

			ExperiencePanelHandler experience = scene.Add<ExperiencePanelHandler>("TCExperience");
			experience.ExperiencePanel = scene.Hidden("TCCanvas/ExperiencePanel");
			scene.Button("TCCanvas/ExperiencePanel/CloseButton", experience.HideExperiencePanel);
			experience.RacerRows = new ExperienceRacerUI[RacerSlots];
			for (int i = 0; i < RacerSlots; i++)
			{
				string path = "TCCanvas/ExperiencePanel/Racer" + i;
				experience.RacerRows[i] = scene.Add<ExperienceRacerUI>(path);
				Under(scene, experience.RacerRows[i], path, "NameText", "ExperienceGainedText", "CurrentStatLevelText", "ExperiencePercentageText", "ExperiencePercentageImage");
			}
			scene.Finish();
			// The race buttons are made in the editor (RaceMenuHandler's inspector button) and kept in the scene.
			races.CreateTierButtons();
		}

		/// <summary>Scene 31, added to the training centre for a race: the track (built by the race from its wave,
		/// lanes along x from the origin, a lane every 1.5 along z), the camera that follows the leader from above,
		/// the lane taps, the race info window and the coach chicken that shows race 0's tutorial prompts.</summary>
		public static void SetUpRace()
		{
			SceneBuilder scene = new SceneBuilder();
			Camera camera = scene.Add<Camera>("RaceMainCamera");
			camera.gameObject.tag = "MainCamera";
			camera.orthographic = true;
			scene.Add<CinemachineBrain>("RaceMainCamera");
			CinemachineVirtualCamera view = scene.Add<CinemachineVirtualCamera>("RaceVirtualCamera");
			view.transform.position = new Vector3(0f, 20f, 2.25f);
			view.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			view.m_Lens.OrthographicSize = 6f;
			RacingTrack track = scene.Add<RacingTrack>("RacingTrack");
			track.cam = view;
			track.trackPiece = scene.Prefab("RaceTrackPiece");
			track.trackPiece.layer = GroundLayer;
			BoxCollider lane = scene.Add<BoxCollider>("RaceTrackPiece");
			lane.center = new Vector3(0f, 0f, 5f);
			lane.size = new Vector3(1.5f, 0.02f, 10f);
			scene.Add<MeshRenderer>("RaceTrackPiece/Model");
			track.backgrounds.Add(scene.Prefab("RaceBackground"));
			scene.Add<MeshRenderer>("RaceBackground/Model");
			track.foregrounds.Add(scene.Prefab("RaceForeground"));
			scene.Add<MeshRenderer>("RaceForeground/Model");
			track.nameOBJ = scene.Prefab("RaceLaneName");
			scene.Add<TextMeshProUGUI>("RaceLaneName/Text");
			RaceFinishObject finish = scene.Add<RaceFinishObject>("RaceFinishLine");
			scene.Prefab("RaceFinishLine");
			finish.numLanes = 3;
			finish.end = scene.Object("RaceFinishLine/End");
			track.finishLines.Add(finish);
			RaceFinishObject podium = scene.Add<RaceFinishObject>("RacePodium");
			scene.Prefab("RacePodium");
			podium.numLanes = 3;
			PodiumInteractionHelper places = scene.Add<PodiumInteractionHelper>("RacePodium");
			places.points = new AIInteractionPoint[3];
			for (int i = 0; i < places.points.Length; i++)
			{
				places.points[i] = Spot(scene, "RacePodium/Place" + i, new Vector3(2f, 0f, 1.5f * i));
			}
			track.Podiums.Add(podium);
			// The chickens' movement keeps its targets under this object, as in the AI scene.
			scene.Object("WanderTargetParent");
			RaceController controller = scene.Add<RaceController>("RaceController");
			scene.Prefab("Prefabs");
			controller.tutChook = MakeChicken<ChickenAI, AIStats>(scene, "RaceCoach");
			controller.tutChook.transform.position = new Vector3(1f, 0f, -2f);
			controller.canvas = scene.Hidden("RaceCoach/Canvas");
			scene.Add<TextMeshProUGUI>("RaceCoach/Canvas/Text");
			scene.Add<PlayerRaycaster>("PlayerRaycaster").mask = (1 << GroundLayer) | (1 << BuildingsLayer);
			RaceInfo info = scene.Add<RaceInfo>("RaceInfo");
			info.raceInfoPanel = scene.Hidden("RaceCanvas/RaceInfoPanel");
			Toggle dontShow = scene.Toggle("RaceCanvas/RaceInfoPanel/DontShowToggle", delegate { });
			dontShow.isOn = false;
			scene.Button("RaceCanvas/RaceInfoPanel/OkButton", () => info.DontShow(dontShow.gameObject));
			scene.Finish();
		}

		/// <summary>A race obstacle: its collider on the root (what the chickens' look-ahead and the lane taps hit) and,
		/// as its first child, the hidden break effect.</summary>
		static void Obstacle(SceneBuilder scene, string name, Vector3 size)
		{
			scene.Prefab(name).layer = BuildingsLayer;
			scene.Hidden(name + "/Break");
			BoxCollider box = scene.Add<BoxCollider>(name);
			box.center = new Vector3(0f, size.y / 2f, 0f);
			box.size = size;
			scene.Add<MeshRenderer>(name + "/Model");
		}

		/// <summary>A main panel, hidden until its building or button opens it, with a button that closes it.</summary>
		static Transform Panel(SceneBuilder scene, string path, UnityAction close)
		{
			scene.Button(path + "/CloseButton", close);
			return scene.Hidden(path).transform;
		}

		/// <summary>One racer card per slot; on the training and feeding panels the card itself is the button that
		/// selects its racer.</summary>
		static RacerUI[] RacerCards(SceneBuilder scene, string panel, Action<RacerUI> select)
		{
			RacerUI[] cards = new RacerUI[RacerSlots];
			for (int i = 0; i < RacerSlots; i++)
			{
				string path = panel + "/Racer" + i;
				RacerUI card = cards[i] = scene.Add<RacerUI>(path);
				card.RacerSlotID = i;
				Under(scene, card, path, "NameText", "StaminaText", "RunText", "JumpText", "LockedParent");
				card.LockedCostText = scene.Add<TextMeshProUGUI>(path + "/LockedParent/LockedCostText");
				scene.Button(path + "/LockedParent/UnlockButton", card.Unlock);
				card.SelectChookButton = scene.Button(path + "/SelectChookButton", card.SelectNewRacer).gameObject;
				card.ViewInfoButton = scene.Button(path + "/ViewInfoButton", card.ViewRacerInfo).gameObject;
				if (select != null)
				{
					card.TrainingSelectButton = scene.Button(path, () => select(card));
				}
			}
			return cards;
		}

		/// <summary>Makes the named fields of a component (texts, images, objects) as objects of those names under a
		/// path, so they show and hide with that panel.</summary>
		static void Under(SceneBuilder scene, object owner, string path, params string[] fields)
		{
			foreach (string name in fields)
			{
				FieldInfo field = owner.GetType().GetField(name);
				GameObject go = scene.Object(path + "/" + name);
				field.SetValue(owner, field.FieldType == typeof(GameObject) ? go : (object)(go.GetComponent(field.FieldType) ?? go.AddComponent(field.FieldType)));
			}
		}
	}
}
