// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): loads the scenes whose set-ups the host
// registered with EngineLoop.RegisterScene; loads and unloads happen at the end of a frame (see EngineLoop).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        internal static readonly SceneData dontDestroy = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, isLoaded = true };
        static SceneData active, loading;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static event Action<Scene, Scene> activeSceneChanged;

        public static int sceneCount { get { return loaded.Count; } }

        public static Scene GetSceneAt(int index)
        {
            return new Scene(loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene(loaded.Find(s => s.name == name));
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            EngineLoop.Request(new EngineLoop.SceneRequest { name = sceneName, buildIndex = -1, mode = mode });
        }

        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            EngineLoop.Request(new EngineLoop.SceneRequest { buildIndex = sceneBuildIndex, mode = mode });
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.Request(new EngineLoop.SceneRequest { name = sceneName, buildIndex = -1, mode = mode, operation = operation });
            return operation;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.Request(new EngineLoop.SceneRequest { buildIndex = sceneBuildIndex, mode = mode, operation = operation });
            return operation;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            AsyncOperation operation = new AsyncOperation();
            EngineLoop.Request(new EngineLoop.SceneRequest { name = sceneName, unload = true, operation = operation });
            return operation;
        }

        // New objects go to the scene being set up, else to the active one (an empty one is made if none is loaded).
        internal static SceneData SceneForNewObjects()
        {
            if (loading == null && active == null)
            {
                active = new SceneData { name = "Untitled", buildIndex = -1, isLoaded = true };
                loaded.Add(active);
            }
            return loading ?? active;
        }

        // Single unloads every other scene (DontDestroyOnLoad objects stay) and makes the new one active.
        internal static void Load(string name, int buildIndex, LoadSceneMode mode)
        {
            Tuple<string, int, Action> setup = EngineLoop.registered.Find(r => name != null ? r.Item1 == name : r.Item2 == buildIndex);
            SceneData scene = new SceneData { name = setup != null ? setup.Item1 : name ?? "#" + buildIndex, buildIndex = setup != null ? setup.Item2 : buildIndex };
            // A scene with no set-up still loads here, as an empty scene after a plain log line;
            // Unity logs an error and loads nothing for a scene that is not in the build settings.
            if (setup == null)
            {
                Debug.Log("Scene '" + scene.name + "' has no set-up; it loads empty.");
            }
            SceneData previous = active;
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in loaded.ToArray())
                {
                    Unload(s.name);
                }
            }
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || active == null)
            {
                active = scene;
            }
            loading = scene;
            try
            {
                if (setup != null)
                {
                    setup.Item3();
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                loading = null;
            }
            scene.isLoaded = true;
            if (mode == LoadSceneMode.Single)
            {
                Time.levelLoaded = Time.now;
                if (activeSceneChanged != null)
                {
                    activeSceneChanged(new Scene(previous), new Scene(scene));
                }
            }
            if (sceneLoaded != null)
            {
                sceneLoaded(new Scene(scene), mode);
            }
        }

        /// <summary>
        /// Any loaded scene is removed here, even the last one; Unity refuses to unload the last
        /// loaded scene.
        /// </summary>
        internal static void Unload(string name)
        {
            SceneData scene = loaded.Find(s => s.name == name);
            if (scene == null)
            {
                return;
            }
            foreach (GameObject root in EngineLoop.Roots(scene))
            {
                EngineLoop.DestroyNow(root);
            }
            scene.isLoaded = false;
            loaded.Remove(scene);
            if (active == scene)
            {
                active = loaded.Count > 0 ? loaded[0] : null;
            }
        }

        internal static void Reset()
        {
            loaded.Clear();
            active = loading = null;
            sceneLoaded = null;
            activeSceneChanged = null;
        }
    }
}
