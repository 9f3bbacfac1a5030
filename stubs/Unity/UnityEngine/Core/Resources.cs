// Stand-in for UnityEngine.Resources (Unity engine): assets under Assets/Resources, kept as JSON files, one asset each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        // Each file is read once, so later loads return the same asset, as in Unity.
        internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            ReadCommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true,
            Converters = { new JsonStringEnumConverter(), new AssetReference() }
        };

        // The env var UNITY_ASSETS_PATH, else the first Assets folder met walking up from the current directory.
        static string AssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH");
                for (DirectoryInfo dir = new DirectoryInfo(Directory.GetCurrentDirectory()); string.IsNullOrEmpty(path) && dir != null; dir = dir.Parent)
                {
                    if (Directory.Exists(Path.Combine(dir.FullName, "Assets")))
                    {
                        path = Path.Combine(dir.FullName, "Assets");
                    }
                }
                return path ?? "Assets";
            }
        }

        // Reads Assets/Resources/path/*.json as systemTypeInstance (name order); a ScriptableObject then gets
        // Awake and OnEnable.
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            List<Object> found = new List<Object>();
            string dir = Path.Combine(AssetsPath, "Resources", path);
            if (!Directory.Exists(dir))
            {
                return found.ToArray();
            }
            string[] files = Directory.GetFiles(dir, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                Object asset;
                if (!loaded.TryGetValue(file, out asset))
                {
                    asset = (Object)JsonSerializer.Deserialize(File.ReadAllText(file), systemTypeInstance, options);
                    asset.name = Path.GetFileNameWithoutExtension(file);
                    if (asset is ScriptableObject)
                    {
                        ScriptableObject.Enable((ScriptableObject)asset);
                    }
                    loaded[file] = asset;
                }
                if (systemTypeInstance.IsInstanceOfType(asset))
                {
                    found.Add(asset);
                }
            }
            return found.ToArray();
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
        }

        // Every object of the type, loaded or made, active or not.
        public static T[] FindObjectsOfTypeAll<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (Object o in Object.all)
            {
                if (o is T && !o.destroyed)
                {
                    found.Add((T)o);
                }
            }
            return found.ToArray();
        }

        // A string in an engine-object field of an asset names a prefab (a template the host marked, kept out of the
        // scenes), or for other assets (materials, sprites...) a blank one of that name, as missing art.
        sealed class AssetReference : JsonConverterFactory
        {
            public override bool CanConvert(Type type)
            {
                return typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type);
            }

            public override JsonConverter CreateConverter(Type type, JsonSerializerOptions options)
            {
                return (JsonConverter)Activator.CreateInstance(typeof(Reference<>).MakeGenericType(type));
            }
        }

        sealed class Reference<T> : JsonConverter<T> where T : Object
        {
            public override T Read(ref Utf8JsonReader reader, Type type, JsonSerializerOptions options)
            {
                string name = reader.GetString();
                if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
                {
                    Object blank = (Object)Activator.CreateInstance(type, true);
                    blank.name = name;
                    return (T)blank;
                }
                foreach (Object o in Object.all)
                {
                    GameObject go = o as GameObject;
                    if ((object)go != null && !go.destroyed && go.sceneData == null && go.name == name)
                    {
                        return type == typeof(GameObject) ? (T)(Object)go : (T)(Object)go.GetComponent(type);
                    }
                }
                return null;
            }

            public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options)
            {
                writer.WriteStringValue(value.name);
            }
        }
    }
}
