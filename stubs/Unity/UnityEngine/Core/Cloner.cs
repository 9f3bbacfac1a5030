// Stand-in for Unity's Instantiate copy (Unity engine): copies an object tree with its components' serialized fields,
// pointing references inside the tree at the copies and leaving references outside it alone.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject source = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if ((object)source == null)
            {
                Object copy = (Object)New(original.GetType());
                CopyFields(original, copy, original.GetType(), map);
                copy.name = original.name + "(Clone)";
                return original is ScriptableObject ? ScriptableObject.Enable((ScriptableObject)copy) : copy;
            }
            GameObject root = CopyTree(source, map);
            root.name = source.name + "(Clone)";
            if ((object)parent != null)
            {
                root.transform.SetParent(parent, false);
            }
            if (place)
            {
                root.transform.position = position;
                root.transform.rotation = rotation;
            }
            List<KeyValuePair<object, object>> pairs = new List<KeyValuePair<object, object>>(map);
            foreach (KeyValuePair<object, object> pair in pairs)
            {
                if (pair.Key is Component && !(pair.Key is Transform))
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            // The whole tree is in place before the first Awake, as in Unity.
            root.SetActive(source.activeSelf);
            return (Object)map[original];
        }

        // Made inactive at the root, so nothing wakes until the fields are copied.
        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(source.name);
            go.active = false;
            go.tag = source.tag;
            go.layer = source.layer;
            // Only sizeDelta is carried over here; Unity's copy also keeps the RectTransform's
            // anchors, pivot and anchored position.
            if (source.transform is RectTransform)
            {
                ((RectTransform)go.AddComponent(source.transform.GetType())).sizeDelta = ((RectTransform)source.transform).sizeDelta;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components)
            {
                if (!(c is Transform))
                {
                    Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    if (c is Behaviour)
                    {
                        ((Behaviour)copy).enabledSelf = ((Behaviour)c).enabledSelf;
                    }
                    go.Attach(copy);
                    map[c] = copy;
                }
            }
            foreach (Transform child in source.transform.children)
            {
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.active = child.gameObject.active;
                childCopy.transform.SetParent(go.transform, false);
            }
            return go;
        }

        // Fields of the engine stand-in's own component types are copied whole; a script's only when Unity would
        // serialize them (public or [SerializeField] or [OdinSerialize], not readonly or [NonSerialized]).
        static void CopyFields(object source, object target, Type type, Dictionary<object, object> map)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(ScriptableObject) && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in t.GetFields(Fields))
                {
                    object value;
                    if ((engine || Serialized(field)) && Copy(field.GetValue(source), engine, map, out value))
                    {
                        field.SetValue(target, value);
                    }
                }
            }
        }

        static bool Serialized(FieldInfo field)
        {
            if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute)))
            {
                return false;
            }
            if (field.IsPublic || field.IsDefined(typeof(SerializeField)))
            {
                return true;
            }
            foreach (Attribute a in field.GetCustomAttributes())
            {
                if (a.GetType().Name == "OdinSerializeAttribute")
                {
                    return true;
                }
            }
            return false;
        }

        // False when Unity would not serialize the value, so the copy keeps what its constructor gave it.
        static bool Copy(object value, bool engine, Dictionary<object, object> map, out object copy)
        {
            copy = value;
            // A null field stays null in the copy; Unity's serializer fills a null field of a
            // [Serializable] class type with a new instance.
            if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is decimal)
            {
                return true;
            }
            if (value is Object)
            {
                object mapped;
                copy = map.TryGetValue(value, out mapped) ? mapped : value;
                return true;
            }
            if (map.TryGetValue(value, out copy))
            {
                return true;
            }
            Type type = value.GetType();
            bool own = type.Namespace == null || !type.Namespace.StartsWith("System");
            if (value is Delegate)
            {
                copy = engine ? Rebind((Delegate)value, map) : null;
                return engine;
            }
            if (value is Array)
            {
                Array array = (Array)value, items = Array.CreateInstance(type.GetElementType(), array.Length);
                map[value] = items;
                for (int i = 0; i < array.Length; i++)
                {
                    object item;
                    if (!Copy(array.GetValue(i), engine, map, out item))
                    {
                        return false;
                    }
                    items.SetValue(item, i);
                }
                copy = items;
                return true;
            }
            // Dictionaries and any generic IList are copied here; Unity serializes only arrays and
            // List<T>, so it leaves dictionaries as the constructor made them.
            if (value is IList && type.IsGenericType || value is IDictionary)
            {
                object collection = Activator.CreateInstance(type);
                map[value] = collection;
                if (value is IDictionary)
                {
                    foreach (DictionaryEntry entry in (IDictionary)value)
                    {
                        object key, item;
                        if (!Copy(entry.Key, engine, map, out key) || !Copy(entry.Value, engine, map, out item))
                        {
                            return false;
                        }
                        ((IDictionary)collection)[key] = item;
                    }
                }
                else
                {
                    foreach (object entry in (IList)value)
                    {
                        object item;
                        if (!Copy(entry, engine, map, out item))
                        {
                            return false;
                        }
                        ((IList)collection).Add(item);
                    }
                }
                copy = collection;
                return true;
            }
            // Any struct of the script's own code is copied; Unity serializes a custom struct only
            // when it is marked [Serializable].
            if (own && (type.IsValueType || engine || type.IsDefined(typeof(SerializableAttribute))))
            {
                // The copy takes the value's runtime type; Unity, without [SerializeReference],
                // rebuilds a plain class field as the field's declared type.
                copy = type.IsValueType ? value : New(type);
                if (!type.IsValueType)
                {
                    // Mapping the copy keeps shared references and cycles shared; Unity inlines
                    // plain serializable classes, so two fields that share one object get separate
                    // copies.
                    map[value] = copy;
                }
                CopyFields(value, copy, type, map);
                return true;
            }
            return engine || type.IsValueType;
        }

        // With the parameterless constructor where there is one, as Unity does.
        static object New(Type type)
        {
            return type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // A listener on an object inside the tree is pointed at its copy, as a persistent listener would be.
        static Delegate Rebind(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                object target;
                result = Delegate.Combine(result, part.Target != null && map.TryGetValue(part.Target, out target) ? Delegate.CreateDelegate(part.GetType(), target, part.Method) : part);
            }
            return result;
        }
    }
}
