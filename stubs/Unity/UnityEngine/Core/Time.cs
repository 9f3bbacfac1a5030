// Stand-in for UnityEngine.Time (Unity engine): the frame clock that EngineLoop advances.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        internal static double now, levelLoaded;
        internal static float frameDelta, unscaledFrameDelta;
        internal static bool inFixedStep;
        internal static readonly Stopwatch clock = Stopwatch.StartNew();

        public static float time { get { return (float)now; } }

        // Inside FixedUpdate this is the fixed step, as in Unity.
        public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : frameDelta; } }

        public static float unscaledDeltaTime { get { return unscaledFrameDelta; } }

        public static float fixedDeltaTime { get; set; } = 0.02f;

        public static float timeScale { get; set; } = 1f;

        // Seconds since the last Single scene load.
        public static float timeSinceLevelLoad { get { return (float)(now - levelLoaded); } }

        public static int frameCount { get { return EngineLoop.FrameCount; } }

        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }
    }
}
