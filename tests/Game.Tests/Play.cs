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

		public void Dispose()
		{
			EngineLoop.Reset();
			Directory.Delete(DataPath, true);
		}
	}
}
