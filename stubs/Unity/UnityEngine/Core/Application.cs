// Stand-in for UnityEngine.Application (Unity engine): a desktop player whose data folder is a setting.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // The env var UNITY_PERSISTENT_DATA_PATH, else ./data under the current directory; made if missing.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static bool isEditor { get { return false; } }

        public static bool isMobilePlatform { get { return false; } }

        // The host ends the run when it sees EngineLoop.QuitRequested.
        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }
    }
}
