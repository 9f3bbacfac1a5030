// Stand-in for UnityEngine.Animator (Unity engine): keeps its parameters and current state. Having no controller
// asset, it is told by the host which states a parameter leads to (AddState) and which animation events a clip
// holds (AddAnimationEvent); it sends those to its GameObject after their delay, as the clip would, each round of a
// looping clip.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> hashNames = new Dictionary<int, string>();
        static readonly List<Animator> waiting = new List<Animator>(), all = new List<Animator>();

        [NonSerialized] public Dictionary<string, float> Parameters = new Dictionary<string, float>();
        [NonSerialized] public string State = "";
        [NonSerialized] public string LastTrigger;
        [SerializeField] List<ClipState> states = new List<ClipState>();
        [SerializeField] List<ClipEvent> events = new List<ClipEvent>();
        readonly List<KeyValuePair<float, string>> pending = new List<KeyValuePair<float, string>>();
        ClipState current;
        float speedValue = 1f, clockBase, clockSince, stateStart;

        // The animator has no frame of its own among the scripts: its events are sent as a frame begins.
        static Animator()
        {
            EngineLoop.BeforeFrame += SendDueEvents;
        }

        public Animator()
        {
            all.Add(this);
        }

        public float speed
        {
            get { return speedValue; }
            set
            {
                clockBase = Clock;
                clockSince = Time.time;
                speedValue = value;
            }
        }

        // Seconds of clip time played so far, at the speeds it had.
        float Clock
        {
            get { return clockBase + (Time.time - clockSince) * speedValue; }
        }

        [Serializable]
        class ClipState
        {
            public string name, tag, parameter;
            public float length;
            public bool loop;
        }

        [Serializable]
        class ClipEvent
        {
            public string key, method;
            public float delay;
        }

        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
                hash = unchecked((hash ^ c) * 16777619);
            hashNames[(int)hash] = name;
            return (int)hash;
        }

        static string NameOf(int hash)
        {
            string name;
            return hashNames.TryGetValue(hash, out name) ? name : hash.ToString();
        }

        // Stand-in addition: setting trigger `parameter`, or bool `parameter` to true, plays state `state` (tagged
        // `tag`, its clip `length` seconds long); a bool's state ends when the bool turns false. A null `parameter`
        // makes it the entry state, played from the Animator's first frame and when a bool's state ends; a `loop` clip
        // sends its events again every `length` seconds while it plays.
        public void AddState(string state, string tag, string parameter, float length, bool loop = false)
        {
            states.Add(new ClipState { name = state, tag = tag, parameter = parameter, length = length, loop = loop });
        }

        ClipState Entry
        {
            get { return states.Find(s => s.parameter == null); }
        }

        // Stand-in addition: `delay` seconds of clip time after trigger or state `triggerOrState`, the Animator calls
        // `method` on its GameObject.
        public void AddAnimationEvent(string triggerOrState, string method, float delay)
        {
            events.Add(new ClipEvent { key = triggerOrState, method = method, delay = delay });
        }

        public void SetTrigger(string name)
        {
            LastTrigger = name;
            Parameters[name] = 1f;
            Schedule(name);
            ClipState state = states.Find(s => s.parameter == name);
            if (state != null)
            {
                Parameters[name] = 0f;
                Enter(state, state.name != name);
            }
        }

        public void SetTrigger(int id) { SetTrigger(NameOf(id)); }

        public void SetBool(string name, bool value)
        {
            Parameters[name] = value ? 1f : 0f;
            if (value)
            {
                ClipState state = states.Find(s => s.parameter == name);
                if (state != null && state != current)
                    Enter(state, true);
            }
            else if (current != null && current.parameter == name)
                Enter(Entry, Entry != null);
        }

        public void SetBool(int id, bool value) { SetBool(NameOf(id), value); }

        public bool GetBool(string name)
        {
            float value;
            return Parameters.TryGetValue(name, out value) && value != 0f;
        }

        public void SetFloat(string name, float value) { Parameters[name] = value; }

        public void SetFloat(int id, float value) { Parameters[NameOf(id)] = value; }

        public void SetInteger(string name, int value) { Parameters[name] = value; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            if (current == null)
                return new AnimatorStateInfo(0, 0f);
            return new AnimatorStateInfo(StringToHash(current.tag), current.length > 0f ? (Clock - stateStart) / current.length : 1f);
        }

        void Enter(ClipState state, bool schedule)
        {
            current = state;
            State = state == null ? "" : state.name;
            stateStart = Clock;
            if (schedule)
                Schedule(State);
        }

        void Schedule(string key)
        {
            foreach (ClipEvent e in events)
                if (e.key == key)
                    pending.Add(new KeyValuePair<float, string>(Clock + e.delay, e.method));
            if (pending.Count > 0 && !waiting.Contains(this))
                waiting.Add(this);
        }

        static void SendDueEvents()
        {
            foreach (Animator animator in all.ToArray())
            {
                if (animator == null)
                    all.Remove(animator);
                else if (animator.current == null && animator.enabled && animator.gameObject.alive && animator.Entry != null)
                    animator.Enter(animator.Entry, true);
            }
            foreach (Animator animator in waiting.ToArray())
            {
                if (animator == null)
                    waiting.Remove(animator);
                else if (animator.isActiveAndEnabled)
                {
                    foreach (KeyValuePair<float, string> e in animator.pending.ToArray())
                        if (animator.Clock >= e.Key)
                        {
                            animator.pending.Remove(e);
                            animator.gameObject.SendMessage(e.Value);
                        }
                    ClipState state = animator.current;
                    if (state != null && state.loop && animator.Clock >= animator.stateStart + state.length)
                    {
                        animator.stateStart += state.length;
                        animator.Schedule(state.name);
                    }
                    if (animator.pending.Count == 0 && (state == null || !state.loop))
                        waiting.Remove(animator);
                }
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int tagHash, float normalizedTime)
        {
            this.tagHash = tagHash;
            this.normalizedTime = normalizedTime;
        }

        public int tagHash { get; }
        public float normalizedTime { get; }
    }
}
