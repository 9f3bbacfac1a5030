using System.Diagnostics;

/// <summary>
/// Reports seconds elapsed since the class was first used, read from a stopwatch started in the
/// static constructor.
/// </summary>
public static class TimeOfDay
	{
	private static readonly Stopwatch gameClock;

		static TimeOfDay ()
		{
			gameClock = new Stopwatch ();
			gameClock.Start ();
		}

		public static float TotalTimeInSeconds 
		{
			get
			{   
				return (float)gameClock.Elapsed.TotalSeconds;
			}
		}
	}
