using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
	/// <summary>The player's commands: each acts on the loaded scenes and returns what it prints.</summary>
	public static class Commands
	{
		public const string Help = "wait SECONDS | click PATH | toggle PATH | slide PATH VALUE | type PATH TEXT | tap X Y | mouse X Y | key NAME | call PATH:Component.Method [ARG] | screen | show PATH[:Component] | quit";

		static IEnumerable<GameObject> Roots()
		{
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				foreach (GameObject go in SceneManager.GetSceneAt(i).GetRootGameObjects())
				{
					yield return go;
				}
			}
			foreach (GameObject go in EngineLoop.DontDestroyOnLoadRoots)
			{
				yield return go;
			}
		}

		/// <summary>The object at a slash path from a scene root, or else the one object of that name.</summary>
		public static GameObject Find(string path)
		{
			string[] parts = path.Split('/');
			foreach (GameObject root in Roots())
			{
				if (root.name != parts[0])
				{
					continue;
				}
				Transform found = parts.Length == 1 ? root.transform : root.transform.Find(string.Join("/", parts.Skip(1)));
				if (found != null)
				{
					return found.gameObject;
				}
			}
			List<GameObject> named = Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).Where(g => g.name == path).ToList();
			return named.FirstOrDefault(g => g.activeInHierarchy) ?? named.FirstOrDefault();
		}

		public static string PathOf(Transform t)
		{
			return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
		}

		static GameObject Require(string path)
		{
			GameObject go = Find(path);
			if (go == null)
			{
				throw new ArgumentException("no object " + path);
			}
			return go;
		}

		/// <summary>Runs one command line; returns false on quit.</summary>
		public static bool Run(string line, TextWriter output)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return true;
			}
			string[] words = line.Split(' ', 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0])
				{
					case "quit":
						return false;
					case "wait":
						EngineLoop.RunFor(Number(rest), true);
						break;
					case "click":
						output.WriteLine(Click(Require(rest)));
						break;
					case "toggle":
						Toggle toggle = Require(rest).GetComponent<Toggle>();
						toggle.isOn = !toggle.isOn;
						output.WriteLine(rest + " is " + (toggle.isOn ? "on" : "off"));
						EngineLoop.Step();
						break;
					case "slide":
						int cut = rest.LastIndexOf(' ');
						Slider slider = Require(rest.Substring(0, cut)).GetComponent<Slider>();
						slider.value = Number(rest.Substring(cut + 1));
						output.WriteLine(rest.Substring(0, cut) + " = " + slider.value.ToString(CultureInfo.InvariantCulture));
						EngineLoop.Step();
						break;
					case "type":
						string[] pathAndText = rest.Split(' ', 2);
						output.WriteLine(Type(Require(pathAndText[0]), pathAndText.Length > 1 ? pathAndText[1] : ""));
						EngineLoop.Step();
						break;
					case "tap":
						string[] xy = rest.Split(' ');
						Tap(new Vector2(Number(xy[0]), Number(xy[1])));
						break;
					case "mouse":
						string[] mxy = rest.Split(' ');
						Input.SetMousePosition(new Vector3(Number(mxy[0]), Number(mxy[1]), 0f));
						EngineLoop.Step();
						break;
					case "key":
						Input.SetKeyForFrame((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
						EngineLoop.Step();
						break;
					case "call":
						output.WriteLine(Call(rest));
						EngineLoop.Step();
						break;
					case "screen":
						output.Write(Screen());
						break;
					case "show":
						output.Write(Show(rest));
						break;
					default:
						output.WriteLine("unknown command: " + words[0] + ". Commands: " + Help);
						break;
				}
			}
			catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException || e is InvalidOperationException)
			{
				output.WriteLine("error: " + e.Message);
			}
			return !EngineLoop.QuitRequested;
		}

		static float Number(string text)
		{
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>Presses an object as a pointer would: its pointer handlers, then a Button's onClick.</summary>
		public static string Click(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return go.name + " is not shown";
			}
			PointerEventData data = new PointerEventData(EventSystem.current);
			foreach (IPointerDownHandler handler in go.GetComponents<IPointerDownHandler>())
			{
				handler.OnPointerDown(data);
			}
			foreach (IPointerUpHandler handler in go.GetComponents<IPointerUpHandler>())
			{
				handler.OnPointerUp(data);
			}
			foreach (IPointerClickHandler handler in go.GetComponents<IPointerClickHandler>())
			{
				handler.OnPointerClick(data);
			}
			Button button = go.GetComponent<Button>();
			string result = "clicked " + go.name;
			if (button != null)
			{
				if (!button.interactable || !button.enabled)
				{
					result = go.name + " is not interactable";
				}
				else
				{
					button.onClick.Invoke();
				}
			}
			EngineLoop.Step();
			return result;
		}

		static string Type(GameObject go, string text)
		{
			TMP_InputField input = go.GetComponent<TMP_InputField>();
			input.text = text;
			input.onEndEdit.Invoke(text);
			return go.name + " = " + text;
		}

		/// <summary>A touch that begins in one frame and ends in the next.</summary>
		public static void Tap(Vector2 position)
		{
			Input.SetMousePosition(position);
			Input.SetTouchesForFrame(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Began } });
			EngineLoop.Step();
			Input.SetTouchesForFrame(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended } });
			EngineLoop.Step();
		}

		static string Call(string rest)
		{
			string[] parts = rest.Split(' ', 2);
			int colon = parts[0].LastIndexOf(':');
			string[] target = parts[0].Substring(colon + 1).Split('.');
			Component component = Component(Require(parts[0].Substring(0, colon)), target[0]);
			MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(m => m.Name == target[1] && m.GetParameters().Length == (parts.Length > 1 ? 1 : 0)).FirstOrDefault();
			if (method == null)
			{
				return "no method " + target[1];
			}
			object[] args = parts.Length > 1 ? new[] { Parse(parts[1], method.GetParameters()[0].ParameterType) } : new object[0];
			object result = method.Invoke(method.IsStatic ? null : component, args);
			if (result is IEnumerator routine)
			{
				(component as MonoBehaviour).StartCoroutine(routine);
			}
			return "called " + component.GetType().Name + "." + method.Name + (result != null && !(result is IEnumerator) ? " = " + result : "");
		}

		static object Parse(string text, System.Type type)
		{
			if (type.IsEnum)
			{
				return Enum.Parse(type, text, true);
			}
			if (type == typeof(string))
			{
				return text;
			}
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		static Component Component(GameObject go, string name)
		{
			Component found = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name);
			if (found == null)
			{
				throw new ArgumentException(go.name + " has no " + name);
			}
			return found;
		}

		static IEnumerable<GameObject> Shown()
		{
			return Roots().Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<Transform>(false)).Select(t => t.gameObject);
		}

		/// <summary>What a player sees: loaded scenes, texts, open panels, buttons, toggles and sliders.</summary>
		public static string Screen()
		{
			StringBuilder text = new StringBuilder();
			List<string> scenes = new List<string>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				scenes.Add(SceneManager.GetSceneAt(i).name);
			}
			text.AppendLine("scenes: " + string.Join(", ", scenes));
			List<GameObject> shown = Shown().ToList();
			foreach (GameObject go in shown)
			{
				string path = PathOf(go.transform);
				TMP_Text tmp = go.GetComponent<TMP_Text>();
				Text plain = go.GetComponent<Text>();
				string words = tmp != null && tmp.enabled ? tmp.text : (plain != null && plain.enabled ? plain.text : null);
				if (!string.IsNullOrEmpty(words))
				{
					text.AppendLine("text   " + path + ": " + words.Replace("\n", " | "));
				}
				TMP_InputField input = go.GetComponent<TMP_InputField>();
				if (input != null)
				{
					text.AppendLine("input  " + path + ": " + input.text);
				}
				if (go.name.Contains("Panel") || go.name.Contains("Popup") || go.name.Contains("Menu"))
				{
					text.AppendLine("panel  " + path);
				}
				Button button = go.GetComponent<Button>();
				if (button != null)
				{
					text.AppendLine("button " + path + (button.interactable ? "" : " (not interactable)"));
				}
				Toggle toggle = go.GetComponent<Toggle>();
				if (toggle != null)
				{
					text.AppendLine("toggle " + path + ": " + (toggle.isOn ? "on" : "off"));
				}
				Slider slider = go.GetComponent<Slider>();
				if (slider != null)
				{
					text.AppendLine("slider " + path + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
				}
				Image image = go.GetComponent<Image>();
				if (image != null && image.fillAmount < 1f)
				{
					text.AppendLine("bar    " + path + ": " + image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
				}
			}
			return text.ToString();
		}

		/// <summary>A component's public fields and properties, as the inspector shows them.</summary>
		public static string Show(string rest)
		{
			int colon = rest.LastIndexOf(':');
			GameObject go = Require(colon < 0 ? rest : rest.Substring(0, colon));
			StringBuilder text = new StringBuilder();
			text.AppendLine(PathOf(go.transform) + (go.activeInHierarchy ? "" : " (hidden)") + " at " + go.transform.position);
			IEnumerable<Component> components = colon < 0 ? go.GetComponents<Component>() : new[] { Component(go, rest.Substring(colon + 1)) };
			foreach (Component component in components)
			{
				text.AppendLine("[" + component.GetType().Name + "]");
				if (colon < 0 && component is Transform)
				{
					continue;
				}
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					text.AppendLine("  " + field.Name + " = " + Describe(field.GetValue(component), 0));
				}
			}
			return text.ToString();
		}

		public static string Describe(object value, int depth)
		{
			if (value == null || (value is UnityEngine.Object o && o == null))
			{
				return "null";
			}
			if (value is UnityEngine.Object unity)
			{
				return unity is Component c ? c.GetType().Name + "(" + c.name + ")" : unity.GetType().Name + "(" + unity.name + ")";
			}
			if (value is string s)
			{
				return "\"" + s + "\"";
			}
			if (value is IFormattable f && !(value is Enum) && value.GetType().IsPrimitive)
			{
				return f.ToString(null, CultureInfo.InvariantCulture);
			}
			if (value is IEnumerable list)
			{
				List<string> items = list.Cast<object>().Take(50).Select(v => Describe(v, depth + 1)).ToList();
				return "[" + string.Join(", ", items) + "]";
			}
			System.Type type = value.GetType();
			if (type.IsEnum || type.IsPrimitive || type.Namespace == "UnityEngine" || depth > 1 || type.IsSubclassOf(typeof(Delegate)))
			{
				return value.ToString();
			}
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			return "{" + string.Join(", ", fields.Select(f => f.Name + "=" + Describe(f.GetValue(value), depth + 1))) + "}";
		}
	}
}
