// Stand-in for UnityEngine.MonoBehaviour (Unity engine): a script. Its messages (Awake, OnEnable, Start, Update...)
// are sent by EngineLoop; it runs coroutines and delayed Invoke calls.
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;

        // Brings the script's state in line with its object: Awake once the object is first active in a scene,
        // OnEnable/OnDisable as it starts or stops running, Start queued for before its first Update.
        internal void Sync()
        {
            if (destroyed)
            {
                return;
            }
            if (dying || !gameObject.alive)
            {
                StopAllCoroutines();
            }
            if (!dying && gameObject.alive && !awoken)
            {
                awoken = true;
                EngineLoop.Call(this, "Awake", null);
            }
            bool on = enabledSelf && !dying && gameObject.alive;
            if (on != live)
            {
                live = on;
                EngineLoop.Call(this, on ? "OnEnable" : "OnDisable", null);
                if (on && !started)
                {
                    EngineLoop.starts.Add(this);
                }
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return EngineLoop.StartCoroutine(this, routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            object routine;
            EngineLoop.Call(this, methodName, null, out routine);
            return EngineLoop.StartCoroutine(this, routine as IEnumerator, methodName);
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in EngineLoop.coroutines)
            {
                if (ReferenceEquals(c.owner, this) && c.method == methodName)
                {
                    c.done = true;
                }
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Coroutine c in EngineLoop.coroutines)
            {
                if (ReferenceEquals(c.owner, this))
                {
                    c.done = true;
                }
            }
        }

        public void Invoke(string methodName, float time)
        {
            EngineLoop.invokes.Add(new EngineLoop.Invocation { target = this, method = methodName, due = Time.now + time });
        }
    }
}
