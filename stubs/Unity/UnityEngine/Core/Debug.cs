// Stand-in for UnityEngine.Debug (Unity engine): the log, one line each on standard error so standard output stays
// the player's view. (DrawLine/DrawRay are in Physics/DebugDraw.cs.)
using System;

namespace UnityEngine
{
    public static partial class Debug
    {
        public static void Log(object message)
        {
            Console.Error.WriteLine("[log] " + message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("[warning] " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("[error] " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.Error.WriteLine("[error] " + exception);
        }
    }
}
