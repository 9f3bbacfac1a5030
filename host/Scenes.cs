/*
 * Registers the engine's scenes and builds the main menu in code. Register hands the menu's name,
 * build index 0 and builder method to EngineLoop, then calls the partial registrars for the farm,
 * AI, training and other scenes. SetUpMainMenu uses one SceneBuilder to create the menu objects by
 * hierarchy path and wires each control to a MainMenuController handler.
 */
using UnityEngine;

namespace Host
{
	/// <summary>The engine scenes, set up in their plainest working form (no art): one method a scene. The
	/// build order: 0 main menu, 1 egg-hatch showcase, 2 farm; the rest are loaded by name.</summary>
	public static partial class Scenes
	{
		/// <summary>
		/// The name the main menu is registered under, so other code can load it by name.
		/// </summary>
		public const string MainMenu = "MainMenu";

		public static void Register()
		{
			// The main menu is registered first, at build index 0; the partial registrars then
			// follow in a fixed order.
			EngineLoop.RegisterScene(MainMenu, 0, SetUpMainMenu);
			RegisterFarm();
			RegisterAI();
			RegisterTraining();
			RegisterOther();
		}

		static partial void RegisterFarm();

		static partial void RegisterAI();

		static partial void RegisterTraining();

		static partial void RegisterOther();

		/// <summary>Build scene 0: the main menu.</summary>
		public static void SetUpMainMenu()
		{
			SceneBuilder scene = new SceneBuilder();
			// The controller is added first so that every later audio source, panel and control
			// can be stored on its fields or bound to its handlers.
			MainMenuController menu = scene.Add<MainMenuController>("MenuController");
			menu.MusicAudioSource = scene.Add<AudioSource>("Audio/Music");
			menu.ChookAudioSource = scene.Add<AudioSource>("Audio/Chooks");
			menu.UIAudioSource = scene.Add<AudioSource>("Audio/UI");
			menu.mainListener = scene.Add<AudioListener>("Main Camera");
			menu.NewGameButton = scene.Button("Canvas/NewGameButton", menu.PressedNewGame);
			menu.ContinueButton = scene.Button("Canvas/ContinueButton", menu.LoadScene);
			scene.Button("Canvas/OptionsButton", menu.ToggleOptions);
			scene.Button("Canvas/ExitButton", menu.ShowExitPanel);
			menu.NewGameWarningPanel = scene.Hidden("Canvas/NewGameWarningPanel");
			scene.Button("Canvas/NewGameWarningPanel/OverwriteButton", menu.OverridingSave);
			scene.Button("Canvas/NewGameWarningPanel/ResetButton", menu.AcceptReset);
			scene.Button("Canvas/NewGameWarningPanel/CancelButton", menu.CancelNewGame);
			menu.ExitWarningPanel = scene.Hidden("Canvas/ExitWarningPanel");
			scene.Button("Canvas/ExitWarningPanel/YesButton", menu.Exit);
			scene.Button("Canvas/ExitWarningPanel/NoButton", menu.HideExitPanel);
			menu.LoadingPanel = scene.Hidden("Canvas/LoadingPanel");
			menu.OptionsPanelObject = scene.Hidden("Canvas/OptionsPanel");
			scene.Button("Canvas/OptionsPanel/CloseButton", menu.HideOptions);
			scene.Button("Canvas/OptionsPanel/ResetButton", menu.ShowResetWarning);
			menu.ShadowToggle = scene.Toggle("Canvas/OptionsPanel/ShadowToggle", menu.ToggleShadows);
			menu.AnalyticsToggle = scene.Toggle("Canvas/OptionsPanel/AnalyticsToggle", menu.ToggleAnalytics);
			menu.MusicSlider = scene.Slider("Canvas/OptionsPanel/MusicSlider", menu.ChangeVolumeMusic);
			menu.UISlider = scene.Slider("Canvas/OptionsPanel/UISlider", menu.ChangeVolumeUI);
			menu.SoundEffectSlider = scene.Slider("Canvas/OptionsPanel/SoundEffectSlider", menu.ChangeVolumeSoundEffect);
			// Finish is called last, only after every object has been added and wired.
			scene.Finish();
		}
	}
}
