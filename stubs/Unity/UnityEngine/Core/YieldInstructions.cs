// Stand-in for Unity's coroutine types (Unity engine): Coroutine and what a coroutine may yield (WaitForSeconds,
// WaitUntil, WaitForEndOfFrame) plus AsyncOperation, the handle of a scene load or unload.
using System;
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal object waitingFor;
        internal double resumeAt;
        internal int frame;
        internal bool done;
    }

    // Waits in scaled time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }

        // Loading stops at 0.9 until the scene may be activated, as in Unity.
        public float progress { get { return isDone ? 1f : 0.9f; } }

        public bool allowSceneActivation { get; set; } = true;
    }
}
