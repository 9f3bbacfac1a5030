// Stand-in for UnityEngine.Object (Unity engine): the base of engine objects, with Unity's null rules (a destroyed
// object equals null), the registry of live objects, Instantiate, Destroy and the Find functions.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        // Every object made and not yet destroyed (destroyed ones are swept out after each batch of destroys).
        internal static readonly List<Object> all = new List<Object>();

        internal bool destroyed;
        internal bool dying;
        string objectName = "";

        public Object()
        {
            all.Add(this);
        }

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && !o.destroyed;
        }

        // A destroyed object equals null; two live or destroyed objects are equal only when they are the same.
        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null)
            {
                return !a && !b;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return (other == null || other is Object) && this == (Object)other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        // The object goes at the end of the frame, or at the end of the first frame t seconds later.
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj)
            {
                EngineLoop.destroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
            }
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if ((object)go == null)
            {
                return;
            }
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.sceneData = SceneManagement.SceneManager.dontDestroy;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Clone(original, null, true, position, rotation);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true, position, rotation);
        }

        // Found only on active objects in loaded scenes (prefab templates and inactive objects are skipped).
        internal static bool Findable(Object o)
        {
            if (o.destroyed)
            {
                return false;
            }
            GameObject go = o as GameObject ?? (o is Component ? ((Component)o).gameObject : null);
            return (object)go == null || go.alive;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>();
            foreach (Object o in all)
            {
                if (type.IsInstanceOfType(o) && Findable(o))
                {
                    found.Add(o);
                }
            }
            return found.ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Array.ConvertAll(FindObjectsOfType(typeof(T)), o => (T)o);
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in all)
            {
                if (type.IsInstanceOfType(o) && Findable(o))
                {
                    return o;
                }
            }
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }
    }
}
