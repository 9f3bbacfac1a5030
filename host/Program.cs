using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

namespace Host
{
	/// <summary>The start: plays the engine's part. Loads build scene 0 (or the one given), runs the frames in real time and takes
	/// the player's commands from standard input, one a line, until quit or the end of input.</summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			Scenes.Register();
			EngineLoop.LoadFirstScene(args.Length > 0 ? int.Parse(args[0]) : 0);
			// The first command is taken once a frame has run (Start done).
			EngineLoop.Step();
			BlockingCollection<string> lines = new BlockingCollection<string>();
			Thread reader = new Thread(() =>
			{
				string line;
				while ((line = Console.In.ReadLine()) != null)
				{
					lines.Add(line);
				}
				lines.CompleteAdding();
			});
			reader.IsBackground = true;
			reader.Start();
			Console.WriteLine("Ready. " + Commands.Help);
			System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
			while (!EngineLoop.QuitRequested)
			{
				if (lines.TryTake(out string command, 33))
				{
					if (!Commands.Run(command, Console.Out))
					{
						break;
					}
					Console.Out.Flush();
				}
				else if (lines.IsCompleted)
				{
					break;
				}
				else
				{
					EngineLoop.Step(Mathf.Min((float)clock.Elapsed.TotalSeconds, 0.1f));
				}
				clock.Restart();
			}
			EngineLoop.Quit();
			return 0;
		}
	}
}
