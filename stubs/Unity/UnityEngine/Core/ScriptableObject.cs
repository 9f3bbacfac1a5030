// Stand-in for UnityEngine.ScriptableObject (Unity engine): a data object outside the scenes; it gets Awake and
// OnEnable when made.
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            return Enable((ScriptableObject)Activator.CreateInstance(type, true));
        }

        internal static ScriptableObject Enable(ScriptableObject asset)
        {
            EngineLoop.Call(asset, "Awake", null);
            EngineLoop.Call(asset, "OnEnable", null);
            return asset;
        }
    }
}
