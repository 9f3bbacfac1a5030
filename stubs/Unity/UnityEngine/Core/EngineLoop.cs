// The stand-in's own entry point (not Unity API): loads scenes through the set-ups the host registers and runs frames
// in Unity's order: Start, FixedUpdate (+ physics), Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame, destroys,
// scene loads. Messages are found by name on the script's class and its base classes, whatever their access.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        public const float FrameTime = 1f / 30f;

        internal struct Invocation
        {
            public MonoBehaviour target;
            public string method;
            public double due;
        }

        internal sealed class SceneRequest
        {
            public string name;
            public int buildIndex;
            public LoadSceneMode mode;
            public bool unload;
            public AsyncOperation operation;
            public int frame;
        }

        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<MonoBehaviour> starts = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        internal static readonly List<SceneRequest> sceneRequests = new List<SceneRequest>();
        internal static readonly List<Tuple<string, int, Action>> registered = new List<Tuple<string, int, Action>>();
        static readonly Dictionary<Tuple<Type, string>, MethodInfo> methods = new Dictionary<Tuple<Type, string>, MethodInfo>();
        static readonly Stopwatch frameClock = Stopwatch.StartNew();
        static double frameBegan;
        static float fixedBudget;
        static bool quitting;

        public static bool QuitRequested { get; internal set; }

        public static int FrameCount { get; private set; }

        public static event Action BeforeFrame;

        // Roots kept by DontDestroyOnLoad.
        public static GameObject[] DontDestroyOnLoadRoots { get { return Roots(SceneManager.dontDestroy); } }

        public static void RegisterScene(string name, int buildIndex, Action setup)
        {
            registered.Add(Tuple.Create(name, buildIndex, setup));
        }

        public static void LoadFirstScene(int buildIndex)
        {
            SceneManager.LoadScene(buildIndex);
            RunSceneRequests();
        }

        // A template the game instantiates: taken out of the scenes (as a prefab asset is) and marked active, so
        // its copies come out active while it never runs itself.
        public static void MarkPrefab(GameObject template)
        {
            template.sceneData = null;
            template.SetActive(true);
        }

        public static void Step()
        {
            // Every frame made here gets FrameTime as its deltaTime, whatever time has passed,
            // unlike Unity, where deltaTime is the time measured since the last frame.
            Step(FrameTime);
        }

        // A frame in step with the clock, as Unity runs them: it waits out the rest of FrameTime, and its deltaTime
        // is the real time since the last frame began, at most a third of a second.
        public static void StepInRealTime()
        {
            double wait = frameBegan + FrameTime - frameClock.Elapsed.TotalSeconds;
            if (wait > 0)
            {
                Thread.Sleep((int)Math.Ceiling(wait * 1000));
            }
            Step((float)Math.Min(frameClock.Elapsed.TotalSeconds - frameBegan, 1.0 / 3.0));
        }

        public static void Step(float deltaTime)
        {
            frameBegan = frameClock.Elapsed.TotalSeconds;
            FrameCount++;
            if (BeforeFrame != null)
            {
                BeforeFrame();
            }
            Time.unscaledFrameDelta = deltaTime;
            Time.frameDelta = deltaTime * Time.timeScale;
            Time.now += Time.frameDelta;
            // Fixed steps catch up with the frame's time, at most a third of a second of them as in Unity.
            fixedBudget += Math.Min(Time.frameDelta, 1f / 3f);
            Time.inFixedStep = true;
            while (fixedBudget >= Time.fixedDeltaTime)
            {
                fixedBudget -= Time.fixedDeltaTime;
                RunStarts();
                Broadcast("FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
            }
            Time.inFixedStep = false;
            RunStarts();
            Broadcast("Update");
            RunCoroutines(false);
            foreach (Invocation due in invokes.Where(i => i.due <= Time.now).ToList())
            {
                invokes.Remove(due);
                if (due.target)
                {
                    Call(due.target, due.method, null);
                }
            }
            Broadcast("LateUpdate");
            GUI.Labels.Clear();
            // OnGUI is sent once a frame here, unlike Unity, which calls it once for each GUI
            // event, so several times a frame (at least layout and repaint).
            Broadcast("OnGUI");
            RunCoroutines(true);
            RunDestroys();
            RunSceneRequests();
            Input.EndFrame();
        }

        // Frames in step with the clock for that long.
        public static void RunFor(float seconds)
        {
            Stopwatch clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < seconds && !QuitRequested)
            {
                StepInRealTime();
            }
        }

        // The end of the run: OnApplicationQuit, once, to every script on an active object.
        public static void Quit()
        {
            QuitRequested = true;
            if (quitting)
            {
                return;
            }
            quitting = true;
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.gameObject.alive)
                {
                    Call(b, "OnApplicationQuit", null);
                }
            }
        }

        // A fresh start for tests: everything unloaded, scene set-ups, time and input cleared, PlayerPrefs read
        // again from the data folder.
        public static void Reset()
        {
            foreach (Object o in Object.all.ToArray())
            {
                if (o is GameObject && (object)((GameObject)o).transform.parent == null)
                {
                    DestroyNow(o);
                }
            }
            Object.all.Clear();
            behaviours.Clear();
            starts.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            sceneRequests.Clear();
            registered.Clear();
            SceneManager.Reset();
            Resources.loaded.Clear();
            PlayerPrefs.Forget();
            Input.Reset();
            Time.now = Time.levelLoaded = 0;
            Time.frameDelta = Time.unscaledFrameDelta = 0f;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.clock.Restart();
            fixedBudget = 0f;
            FrameCount = 0;
            QuitRequested = quitting = false;
        }

        internal static GameObject[] Roots(SceneData scene)
        {
            return Object.all.OfType<GameObject>().Where(go => !go.destroyed && (object)go.transform.parent == null && go.sceneData == scene).ToArray();
        }

        // Calls a message by name (with arg when it takes one); false when the object has no such method.
        // An exception inside is logged and the frame goes on, as in Unity.
        internal static bool Call(Object target, string name, object arg)
        {
            object result;
            return Call(target, name, arg, out result);
        }

        internal static bool Call(Object target, string name, object arg, out object result)
        {
            result = null;
            MethodInfo method = Method(target.GetType(), name);
            if (method == null)
            {
                return false;
            }
            try
            {
                result = method.Invoke(target, method.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
            return true;
        }

        static MethodInfo Method(Type type, string name)
        {
            Tuple<Type, string> key = Tuple.Create(type, name);
            MethodInfo found;
            if (!methods.TryGetValue(key, out found))
            {
                for (Type t = type; found == null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
                {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1);
                }
                methods[key] = found;
            }
            return found;
        }

        // After an object (de)activates or moves: every script below it catches up with its state.
        internal static void Refresh(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour)
                {
                    ((MonoBehaviour)c).Sync();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                Refresh(child.gameObject);
            }
        }

        static void Broadcast(string message)
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.live && b.started)
                {
                    Call(b, message, null);
                }
            }
        }

        static void RunStarts()
        {
            while (starts.Count > 0)
            {
                MonoBehaviour[] due = starts.ToArray();
                starts.Clear();
                foreach (MonoBehaviour b in due)
                {
                    if (b.live && !b.started)
                    {
                        b.started = true;
                        // A Start that returns IEnumerator is only called here, so its body never
                        // runs, unlike Unity, which runs such a Start as a coroutine.
                        Call(b, "Start", null);
                    }
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (!owner.gameObject.alive)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine, method = method };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        // Runs the coroutine to its next yield and notes what it waits for; a yielded IEnumerator runs nested.
        static void Advance(Coroutine c)
        {
            try
            {
                if (!c.routine.MoveNext())
                {
                    c.done = true;
                    return;
                }
            }
            catch (Exception e)
            {
                c.done = true;
                Debug.LogException(e);
                return;
            }
            c.waitingFor = c.routine.Current;
            c.frame = FrameCount;
            if (c.waitingFor is WaitForSeconds)
            {
                c.resumeAt = Time.now + ((WaitForSeconds)c.waitingFor).seconds;
            }
            else if (c.waitingFor is IEnumerator)
            {
                c.waitingFor = StartCoroutine(c.owner, (IEnumerator)c.waitingFor, null);
            }
        }

        // Anything yielded waits for a later frame, except WaitForEndOfFrame.
        static bool Ready(Coroutine c, bool endOfFrame)
        {
            if (c.waitingFor is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || c.frame >= FrameCount)
            {
                return false;
            }
            if (c.waitingFor is WaitForSeconds)
            {
                return Time.now >= c.resumeAt;
            }
            if (c.waitingFor is WaitUntil)
            {
                return ((WaitUntil)c.waitingFor).predicate();
            }
            return !(c.waitingFor is Coroutine) || ((Coroutine)c.waitingFor).done;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                try
                {
                    if (!c.done && Ready(c, endOfFrame))
                    {
                        Advance(c);
                    }
                }
                catch (Exception e)
                {
                    c.done = true;
                    Debug.LogException(e);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunDestroys()
        {
            List<KeyValuePair<Object, double>> due;
            while ((due = destroyQueue.Where(d => d.Value <= Time.now).ToList()).Count > 0)
            {
                destroyQueue.RemoveAll(d => d.Value <= Time.now);
                foreach (KeyValuePair<Object, double> d in due)
                {
                    DestroyNow(d.Key);
                }
            }
            Sweep();
        }

        // OnDisable for the running scripts, OnDestroy for the awoken ones, then the objects are gone.
        internal static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            GameObject go = o as GameObject;
            List<Component> parts = new List<Component>();
            if ((object)go != null)
            {
                parts.AddRange(go.GetComponentsInChildren<Component>(true));
                foreach (Component c in parts)
                {
                    c.dying = c.gameObject.dying = true;
                }
                Refresh(go);
            }
            else if (o is Component)
            {
                parts.Add((Component)o);
                o.dying = true;
                if (o is MonoBehaviour)
                {
                    ((MonoBehaviour)o).Sync();
                }
            }
            foreach (Component c in parts)
            {
                if (c is MonoBehaviour && ((MonoBehaviour)c).awoken)
                {
                    Call(c, "OnDestroy", null);
                }
            }
            foreach (Component c in parts)
            {
                c.destroyed = true;
                if ((object)go == null)
                {
                    c.gameObject.components.Remove(c);
                }
                else
                {
                    c.gameObject.destroyed = true;
                }
            }
            o.destroyed = true;
            if ((object)go != null && (object)go.transform.parent != null)
            {
                go.transform.parent.children.Remove(go.transform);
                go.transform.parentTransform = null;
            }
        }

        static void Sweep()
        {
            Object.all.RemoveAll(o => o.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        internal static void Request(SceneRequest request)
        {
            request.frame = FrameCount;
            sceneRequests.Add(request);
        }

        // LoadScene requests are done at the end of their frame; async ones at the end of the next frame once
        // activation is allowed.
        static void RunSceneRequests()
        {
            foreach (SceneRequest r in sceneRequests.ToArray())
            {
                if (r.operation != null && (r.frame >= FrameCount || !r.operation.allowSceneActivation))
                {
                    continue;
                }
                sceneRequests.Remove(r);
                if (r.unload)
                {
                    SceneManager.Unload(r.name);
                }
                else
                {
                    SceneManager.Load(r.name, r.buildIndex, r.mode);
                }
                if (r.operation != null)
                {
                    r.operation.isDone = true;
                }
            }
            Sweep();
        }
    }
}
