using System;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
	/// <summary>Starts the program as the host does, in a fresh data folder, and plays commands.</summary>
	public class Play : IDisposable
	{
		public readonly string DataPath = Path.Combine(Path.GetTempPath(), "farm-tests-" + Guid.NewGuid().ToString("N"));

		public Play()
		{
			Directory.CreateDirectory(DataPath);
			Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", DataPath);
			Restart();
		}

		/// <summary>Quits and starts again from build scene 0, keeping the data folder.</summary>
		public void Restart()
		{
			EngineLoop.Reset();
			Scenes.Register();
			EngineLoop.LoadFirstScene(0);
			EngineLoop.Step();
		}

		public string Do(string command)
		{
			StringWriter output = new StringWriter();
			Commands.Run(command, output);
			return output.ToString();
		}

		public GameObject Find(string path)
		{
			return Commands.Find(path);
		}

		public void Frames(int count)
		{
			for (int i = 0; i < count; i++)
			{
				EngineLoop.Step();
			}
		}

		public T Get<T>(string path) where T : Component
		{
			return Find(path).GetComponent<T>();
		}

		/// <summary>New Game from the menu.</summary>
		public void NewFarm()
		{
			Do("click Canvas/NewGameButton");
			Frames(5);
		}

		/// <summary>Presses each tutorial popup till none is left.</summary>
		public void FinishTutorial()
		{
			while (Find("Canvas/TutorialPopup").activeSelf)
			{
				Do("click Canvas/TutorialPopup");
			}
		}

		/// <summary>Frames of a second each.</summary>
		public static void Seconds(int seconds)
		{
			for (int i = 0; i < seconds; i++)
			{
				EngineLoop.Step(1f);
			}
		}

		// The game joins the folder and the file name with a backslash.
		public string SaveFile(int number)
		{
			return DataPath + "\\" + (number == 1 ? "" : "Second") + "SaveData" + Environment.UserName + ".xml";
		}

		public void Dispose()
		{
			EngineLoop.Reset();
			Directory.Delete(DataPath, true);
			File.Delete(SaveFile(1));
			File.Delete(SaveFile(2));
		}
	}
}
