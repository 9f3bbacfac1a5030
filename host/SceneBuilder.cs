using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// Sets up one scene the way the engine would load it: objects are made inactive, their fields are filled
	/// from Assets/Data, still-empty references are wired or given blank placeholders, and then the objects are
	/// activated in the order they were made, so Awake, OnEnable and Start run as in the engine.
	/// </summary>
	public class SceneBuilder
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static readonly Assembly GameAssembly = typeof(MainMenuController).Assembly;

		readonly List<GameObject> roots = new List<GameObject>();

		readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();

		/// <summary>Templates that the game instantiates: kept inactive, never activated.</summary>
		readonly List<GameObject> prefabs = new List<GameObject>();

		/// <summary>Fields given null in the data: left empty, as an unassigned slot in a scene is.</summary>
		readonly HashSet<(object, FieldInfo)> unassigned = new HashSet<(object, FieldInfo)>();

		public static string AssetsPath
		{
			get
			{
				string env = Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH");
				if (!string.IsNullOrEmpty(env))
				{
					return env;
				}
				for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
				{
					string candidate = Path.Combine(dir.FullName, "Assets");
					if (Directory.Exists(Path.Combine(candidate, "Data")))
					{
						return candidate;
					}
				}
				return Path.Combine(Directory.GetCurrentDirectory(), "Assets");
			}
		}

		/// <summary>Makes (or returns) the object at a slash path; new ones start inactive at the root.</summary>
		public GameObject Object(string path)
		{
			if (made.TryGetValue(path, out GameObject existing))
			{
				return existing;
			}
			int slash = path.LastIndexOf('/');
			GameObject go = new GameObject(slash < 0 ? path : path.Substring(slash + 1));
			if (slash < 0)
			{
				go.SetActive(false);
				roots.Add(go);
			}
			else
			{
				go.transform.SetParent(Object(path.Substring(0, slash)).transform, false);
			}
			made[path] = go;
			return go;
		}

		public T Add<T>(string path) where T : Component
		{
			GameObject go = Object(path);
			T existing = go.GetComponent<T>();
			return existing != null ? existing : go.AddComponent<T>();
		}

		/// <summary>A template the game instantiates; it stays inactive and outside the activation.</summary>
		public GameObject Prefab(string path)
		{
			GameObject go = Object(path);
			if (!prefabs.Contains(go) && path.IndexOf('/') < 0)
			{
				prefabs.Add(go);
				roots.Remove(go);
			}
			return go;
		}

		/// <summary>An object that starts hidden, as a closed panel does in a scene.</summary>
		public GameObject Hidden(string path)
		{
			GameObject go = Object(path);
			if (path.IndexOf('/') >= 0)
			{
				go.SetActive(false);
			}
			return go;
		}

		public Button Button(string path, UnityAction onClick)
		{
			Button button = Add<Button>(path);
			if (onClick != null)
			{
				button.onClick.AddListener(onClick);
			}
			return button;
		}

		public Toggle Toggle(string path, UnityAction onChange)
		{
			Toggle toggle = Add<Toggle>(path);
			toggle.onValueChanged.AddListener(delegate { onChange(); });
			return toggle;
		}

		public Slider Slider(string path, UnityAction onChange)
		{
			Slider slider = Add<Slider>(path);
			slider.onValueChanged.AddListener(delegate { onChange(); });
			return slider;
		}

		/// <summary>Fills, wires and activates everything made so far, in the order it was made.</summary>
		public void Finish()
		{
			List<Component> all = new List<Component>();
			foreach (GameObject go in roots.Concat(prefabs))
			{
				all.AddRange(go.GetComponentsInChildren<Component>(true));
			}
			foreach (Component component in all.Where(c => c.GetType().Assembly == GameAssembly).ToList())
			{
				Fill(component);
			}
			foreach (Component component in all.Where(c => c.GetType().Assembly == GameAssembly).ToList())
			{
				Wire(component, all);
			}
			foreach (GameObject go in prefabs)
			{
				EngineLoop.MarkPrefab(go);
			}
			foreach (GameObject go in roots)
			{
				go.SetActive(true);
			}
		}

		/// <summary>Sets a component's serialized fields from Assets/Data/TypeName.json (object name prefixed
		/// TypeName@ObjectName.json for one of several).</summary>
		void Fill(Component component)
		{
			string dir = Path.Combine(AssetsPath, "Data");
			string file = Path.Combine(dir, component.GetType().Name + "@" + component.gameObject.name + ".json");
			if (!File.Exists(file))
			{
				file = Path.Combine(dir, component.GetType().Name + ".json");
			}
			if (!File.Exists(file))
			{
				return;
			}
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
			{
				Populate(component, doc.RootElement);
			}
		}

		void Populate(object target, JsonElement json)
		{
			foreach (JsonProperty property in json.EnumerateObject())
			{
				FieldInfo field = FindField(target.GetType(), property.Name);
				if (field == null)
				{
					throw new InvalidDataException(target.GetType().Name + " has no field " + property.Name);
				}
				if (property.Value.ValueKind == JsonValueKind.Null)
				{
					unassigned.Add((target, field));
				}
				field.SetValue(target, Convert(property.Value, field.FieldType, field.GetValue(target)));
			}
		}

		static FieldInfo FindField(Type type, string name)
		{
			for (; type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, Fields | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return field;
				}
			}
			return null;
		}

		/// <summary>Reads a JSON value as the given type. A string for an engine object is the path of an object
		/// made in this scene (PATH or PATH:Component), or for an asset its name.</summary>
		object Convert(JsonElement json, Type type, object current)
		{
			if (json.ValueKind == JsonValueKind.Null)
			{
				return null;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				return Reference(json.GetString(), type);
			}
			if (type == typeof(UnityEvent))
			{
				// The event's persistent calls, each "PATH:Component.Method" with no argument.
				UnityEvent calls = new UnityEvent();
				foreach (JsonElement call in json.EnumerateArray())
				{
					string text = call.GetString();
					int dot = text.LastIndexOf('.');
					Component target = (Component)Reference(text.Substring(0, dot), typeof(Component));
					MethodInfo method = target.GetType().GetMethod(text.Substring(dot + 1), Type.EmptyTypes);
					calls.AddListener(() => method.Invoke(target, null));
				}
				return calls;
			}
			if (type.IsEnum)
			{
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString()) : Enum.ToObject(type, json.GetInt32());
			}
			if (type == typeof(string) || type.IsPrimitive || type == typeof(decimal))
			{
				return JsonSerializer.Deserialize(json.GetRawText(), type);
			}
			if (type.IsArray)
			{
				Type element = type.GetElementType();
				JsonElement[] items = json.EnumerateArray().ToArray();
				Array array = Array.CreateInstance(element, items.Length);
				for (int i = 0; i < items.Length; i++)
				{
					array.SetValue(Convert(items[i], element, null), i);
				}
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in json.EnumerateArray())
				{
					list.Add(Convert(item, type.GetGenericArguments()[0], null));
				}
				return list;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
				Type[] args = type.GetGenericArguments();
				foreach (JsonProperty item in json.EnumerateObject())
				{
					object key = args[0].IsEnum ? Enum.Parse(args[0], item.Name) : System.Convert.ChangeType(item.Name, args[0]);
					dictionary[key] = Convert(item.Value, args[1], null);
				}
				return dictionary;
			}
			object value = current ?? Activator.CreateInstance(type, true);
			Populate(value, json);
			return value;
		}

		UnityEngine.Object Reference(string path, Type type)
		{
			if (type != typeof(GameObject) && !typeof(Component).IsAssignableFrom(type))
			{
				return Blank(type, path);
			}
			string component = null;
			int colon = path.IndexOf(':');
			if (colon >= 0)
			{
				component = path.Substring(colon + 1);
				path = path.Substring(0, colon);
			}
			GameObject go = made.TryGetValue(path, out GameObject found) ? found : Commands.Find(path);
			if (go == null)
			{
				throw new InvalidDataException("no object " + path);
			}
			if (type == typeof(GameObject))
			{
				return go;
			}
			if (component != null)
			{
				return go.GetComponents<Component>().First(c => c.GetType().Name == component);
			}
			return go.GetComponent(type);
		}

		/// <summary>Points still-empty fields at the one instance of a game type, or at a blank placeholder for
		/// engine types, as a scene's missing art would be.</summary>
		void Wire(Component component, List<Component> here)
		{
			for (Type type = component.GetType(); type != null && type.Assembly == GameAssembly; type = type.BaseType)
			{
				foreach (FieldInfo field in type.GetFields(Fields | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(field) || !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
					{
						continue;
					}
					if (field.GetValue(component) as UnityEngine.Object != null || unassigned.Contains((component, field)))
					{
						continue;
					}
					object value = field.FieldType.Assembly == GameAssembly ? Single(field.FieldType, here) : Placeholder(field, component);
					if (value != null)
					{
						field.SetValue(component, value);
					}
				}
			}
		}

		static bool IsSerialized(FieldInfo field)
		{
			return !field.IsStatic && !field.IsInitOnly && (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null) && field.GetCustomAttribute<NonSerializedAttribute>() == null;
		}

		static object Single(Type type, List<Component> here)
		{
			List<Component> found = here.Where(c => type.IsInstanceOfType(c)).ToList();
			if (found.Count == 0)
			{
				found = UnityEngine.Object.FindObjectsOfType(type).Cast<Component>().ToList();
			}
			return found.Count == 1 ? found[0] : null;
		}

		static object Placeholder(FieldInfo field, Component owner)
		{
			Type type = field.FieldType;
			if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				GameObject go = new GameObject(field.Name);
				go.transform.SetParent(owner.transform, false);
				if (type == typeof(GameObject))
				{
					return go;
				}
				if (type == typeof(Transform))
				{
					return go.transform;
				}
				if (type.IsAbstract)
				{
					return null;
				}
				return go.GetComponent(type) ?? go.AddComponent(type);
			}
			return type.IsAbstract ? null : Blank(type, field.Name);
		}

		/// <summary>A blank asset (material, sprite, clip...) of that name, as missing art.</summary>
		static UnityEngine.Object Blank(Type type, string name)
		{
			UnityEngine.Object blank = type.IsSubclassOf(typeof(ScriptableObject)) ? ScriptableObject.CreateInstance(type) : (UnityEngine.Object)Activator.CreateInstance(type, true);
			blank.name = name;
			return blank;
		}
	}
}
