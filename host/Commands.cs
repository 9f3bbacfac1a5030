/*
 * Drives the running game from text lines, so a script or a console can play it without a screen.
 * Run splits each line into a command word and the rest of the line. It finds targets by slash
 * path through Find, which searches every loaded scene root and then the DontDestroyOnLoad roots.
 * It then acts on UI components, pointer handlers, simulated Input or reflection calls. Most
 * commands then advance the engine with EngineLoop.Step or RunFor, so the game reacts before the
 * next line. Screen and Show report state back as text, with Describe formatting field values, and
 * bad input is written to the output as an error instead of ending the run.
 */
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
		/// <summary>
		/// Usage text printed after an unknown command word; PATH is a slash path or a plain object
		/// name as Find takes it, and numbers use a dot as the decimal point.
		/// </summary>
		public const string Help = "wait SECONDS | click PATH | toggle PATH | slide PATH VALUE | type PATH TEXT | tap X Y | drag X1 Y1 X2 Y2 | pinch X Y D1 D2 | press PATH | release PATH | mouse X Y | key NAME | call PATH:Component.Method [ARG...] | screen | show PATH[:Component] | quit";

		/// <summary>
		/// Roots of every loaded scene come first, then the DontDestroyOnLoad roots, so a path in a
		/// scene wins over a persistent object with the same root name.
		/// </summary>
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
			// For "Canvas/ShopPanel/Main", parts[0] is "Canvas" and "ShopPanel/Main" is looked up
			// below that root with Transform.Find.
			string[] parts = path.Split('/');
			// Several roots may share the first name; each is tried until one holds the rest of
			// the path.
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
			// Fallback: every object, inactive ones included, whose own name equals the whole
			// argument.
			List<GameObject> named = Roots().SelectMany(r => r.GetComponentsInChildren<Transform>(true)).Select(t => t.gameObject).Where(g => g.name == path).ToList();
			// An active match is preferred over a hidden one; with no match the result is null,
			// which Require turns into an error.
			return named.FirstOrDefault(g => g.activeInHierarchy) ?? named.FirstOrDefault();
		}

		public static string PathOf(Transform t)
		{
			// Builds the path up from the root, e.g. Main under ShopPanel under Canvas gives
			// "Canvas/ShopPanel/Main", the form Find accepts.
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
			// Blank lines and lines starting with # do nothing and keep the run going, so command
			// files can hold remarks.
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
			{
				return true;
			}
			// Only the first space splits: "type Canvas/Field hello world" gives the word "type"
			// and the rest "Canvas/Field hello world".
			string[] words = line.Split(' ', 2);
			string rest = words.Length > 1 ? words[1].Trim() : "";
			try
			{
				switch (words[0])
				{
					case "quit":
						return false;
					case "wait":
						// Advances the engine for that many seconds, e.g. "wait 0.5".
						EngineLoop.RunFor(Number(rest));
						break;
					case "click":
						output.WriteLine(Click(Require(rest)));
						break;
					case "toggle":
						Toggle toggle = Require(rest).GetComponent<Toggle>();
						// Setting isOn fires the toggle's onValueChanged as a tap would; the Step
						// lets the game react before the next command.
						toggle.isOn = !toggle.isOn;
						output.WriteLine(rest + " is " + (toggle.isOn ? "on" : "off"));
						EngineLoop.Step();
						break;
					case "slide":
						// The value follows the last space, so the path may contain spaces; with
						// no space, cut is -1 and Substring throws an ArgumentOutOfRangeException,
						// which is reported below as an error.
						int cut = rest.LastIndexOf(' ');
						Slider slider = Require(rest.Substring(0, cut)).GetComponent<Slider>();
						slider.value = Number(rest.Substring(cut + 1));
						// Prints the value as the Slider keeps it, clamped to its range, so "slide
						// X 5" on a 0 to 1 slider reports 1.
						output.WriteLine(rest.Substring(0, cut) + " = " + slider.value.ToString(CultureInfo.InvariantCulture));
						EngineLoop.Step();
						break;
					case "type":
						string[] pathAndText = rest.Split(' ', 2);
						// The path ends at the first space and the text is everything after it,
						// possibly empty.
						output.WriteLine(Type(Require(pathAndText[0]), pathAndText.Length > 1 ? pathAndText[1] : ""));
						EngineLoop.Step();
						break;
					case "tap":
						string[] xy = rest.Split(' ');
						Tap(new Vector2(Number(xy[0]), Number(xy[1])));
						break;
					case "drag":
						// drag X1 Y1 X2 Y2: one finger moves between the two points.
						float[] d = rest.Split(' ').Select(Number).ToArray();
						Touches(new Vector2(d[0], d[1]), new Vector2(d[2], d[3]), Vector2.zero);
						break;
					// pinch X Y D1 D2: the centre stays at X Y while the finger spacing goes from
					// D1 to D2.
					case "pinch":
						float[] p = rest.Split(' ').Select(Number).ToArray();
						Touches(new Vector2(p[0], p[1]), new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
						break;
					case "press":
						// Only the down handlers run, not up, click or a Button's onClick, so
						// press and a later release can hold a control down across waits.
						foreach (IPointerDownHandler handler in Handlers<IPointerDownHandler>(Require(rest)))
						{
							handler.OnPointerDown(PointerOn(Require(rest)));
						}
						output.WriteLine("pressed " + rest);
						EngineLoop.Step();
						break;
					case "release":
						foreach (IPointerUpHandler handler in Handlers<IPointerUpHandler>(Require(rest)))
						{
							handler.OnPointerUp(PointerOn(Require(rest)));
						}
						output.WriteLine("released " + rest);
						EngineLoop.Step();
						break;
					case "mouse":
						string[] mxy = rest.Split(' ');
						// Only the simulated mouse position moves; no button or touch is sent.
						Input.SetMousePosition(new Vector3(Number(mxy[0]), Number(mxy[1]), 0f));
						EngineLoop.Step();
						break;
					case "key":
						// The name is matched to KeyCode ignoring case, so "key escape" gives
						// KeyCode.Escape; an unknown name throws an ArgumentException.
						Input.SetKeyForFrame((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
						EngineLoop.Step();
						break;
					case "call":
						output.WriteLine(Call(rest));
						EngineLoop.Step();
						break;
					case "screen":
						// Screen and Show return text whose lines already end in newlines, hence
						// Write rather than WriteLine.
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
			catch (TargetInvocationException e)
			{
				// A called method that throws is logged, as the editor logs it, and play goes on.
				output.WriteLine("error: " + e.InnerException);
			}
			catch (Exception e) when (e is InvalidCastException || e is ArgumentException || e is FormatException || e is IndexOutOfRangeException || e is NullReferenceException || e is InvalidOperationException)
			{
				// Only the listed exception types reach here; any other exception leaves Run.
				output.WriteLine("error: " + e.Message);
			}
			// The run also ends when the game itself asks to quit during a command.
			return !EngineLoop.QuitRequested;
		}

		static float Number(string text)
		{
			// Invariant culture, so "0.5" parses the same under any machine locale.
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		/// <summary>The object's pointer handlers that the event system sends to: those enabled.</summary>
		static IEnumerable<T> Handlers<T>(GameObject go)
		{
			// Components that are not Behaviours cannot be disabled and always pass.
			return go.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled);
		}

		/// <summary>A pointer on the object's screen point: a UI object's place on its screen-sized canvas, another
		/// object's through the main camera.</summary>
		static PointerEventData PointerOn(GameObject go)
		{
			Transform root = go.transform.root;
			// A UI object, or any object when there is no main camera, gets the screen centre plus
			// its offset from its root. On a 1920x1080 screen, an object 100 units right of its
			// root maps to (1060, 540). Other objects are projected through Camera.main, and the
			// depth is dropped.
			Vector2 point = root is RectTransform || root.GetComponent<Canvas>() != null || Camera.main == null
				? new Vector2(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f) + (Vector2)(go.transform.position - root.position)
				: (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);
			return new PointerEventData(EventSystem.current) { position = point, pressPosition = point };
		}

		/// <summary>Presses an object as a pointer would: its pointer handlers, then a Button's onClick.</summary>
		public static string Click(GameObject go)
		{
			if (!go.activeInHierarchy)
			{
				return go.name + " is not shown";
			}
			// The message is settled before any handler runs: a disabled behaviour that takes
			// presses makes it "not enabled", yet the enabled handlers still receive the press.
			string result = go.GetComponents<Behaviour>().Any(b => !b.enabled && (b is IPointerDownHandler || b is IPointerClickHandler)) ? go.name + " is not enabled" : "clicked " + go.name;
			// One event object is carried through down, up and click, the order in which a real
			// press sends them.
			PointerEventData data = PointerOn(go);
			foreach (IPointerDownHandler handler in Handlers<IPointerDownHandler>(go))
			{
				handler.OnPointerDown(data);
			}
			foreach (IPointerUpHandler handler in Handlers<IPointerUpHandler>(go))
			{
				handler.OnPointerUp(data);
			}
			foreach (IPointerClickHandler handler in Handlers<IPointerClickHandler>(go))
			{
				handler.OnPointerClick(data);
			}
			Button button = go.GetComponent<Button>();
			if (button != null)
			{
				// A Button that is not interactable or is disabled skips onClick, and its message
				// replaces the earlier one.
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
			// Setting text does not end editing, so onEndEdit is invoked by hand with the same
			// text, as when the player leaves the field.
			input.onEndEdit.Invoke(text);
			return go.name + " = " + text;
		}

		/// <summary>A touch that begins in one frame and ends in the next.</summary>
		public static void Tap(Vector2 position)
		{
			// The mouse is moved to the touch point too, for code that reads the mouse rather than
			// touches.
			Input.SetMousePosition(position);
			Input.SetTouchesForFrame(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Began } });
			EngineLoop.Step();
			Input.SetTouchesForFrame(new[] { new Touch { fingerId = 0, position = position, phase = TouchPhase.Ended } });
			EngineLoop.Step();
		}

		/// <summary>A finger dragged from one point to another over ten frames, or two fingers about a centre
		/// whose distance apart goes from spread.x to spread.y (a pinch); then a frame with the fingers lifted.</summary>
		public static void Touches(Vector2 from, Vector2 to, Vector2 spread)
		{
			const int steps = 10;
			// Twelve touch frames: i = 0 begins, 1 to 10 move, 11 ends. t is the fraction of the
			// way done and last is the fraction one frame earlier, so delta is the move since the
			// previous frame. On the first and ending frames last equals t, so delta is zero.
			for (int i = 0; i <= steps + 1; i++)
			{
				TouchPhase phase = i == 0 ? TouchPhase.Began : (i > steps ? TouchPhase.Ended : TouchPhase.Moved);
				float t = Mathf.Min(i, steps) / (float)steps, last = i == 0 || i > steps ? t : (i - 1) / (float)steps;
				Vector2 at = Vector2.Lerp(from, to, t), delta = at - Vector2.Lerp(from, to, last);
				// half is half the current finger spacing along x. For pinch 100 100 50 150 at i =
				// 5 the spacing is 100, so the fingers sit at x 50 and 150, and each moving frame
				// spreads them 5 units further each way.
				Vector2 half = new Vector2(Mathf.Lerp(spread.x, spread.y, t) / 2f, 0f), halfDelta = half - new Vector2(Mathf.Lerp(spread.x, spread.y, last) / 2f, 0f);
				Input.SetMousePosition(at);
				// A zero spread means one finger, so a pinch whose distances are both 0 plays as a
				// single still touch.
				Input.SetTouchesForFrame(spread == Vector2.zero
					? new[] { new Touch { fingerId = 0, position = at, deltaPosition = delta, phase = phase } }
					: new[] { new Touch { fingerId = 0, position = at - half, deltaPosition = delta - halfDelta, phase = phase }, new Touch { fingerId = 1, position = at + half, deltaPosition = delta + halfDelta, phase = phase } });
				EngineLoop.Step();
			}
			// One more frame after the Ended touches; this method sets no new touches for it.
			EngineLoop.Step();
		}

		static string Call(string rest)
		{
			// For "Canvas:UIHandler.Method 1 two", parts[0] is the target and words are "1" and
			// "two"; the last colon separates the path from Component.Method.
			string[] parts = rest.Split(' ');
			string[] words = parts.Skip(1).ToArray();
			int colon = parts[0].LastIndexOf(':');
			string[] target = parts[0].Substring(colon + 1).Split('.');
			// The method name is target[1], so a target without a dot fails on that index and the
			// line reports an error.
			UnityEngine.Object component = Target(parts[0].Substring(0, colon), target[0]);
			// Each word is one argument; a one-argument method takes the rest of the line.
			MethodInfo method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(m => m.Name == target[1] && (m.GetParameters().Length == words.Length || (m.GetParameters().Length == 1 && words.Length > 1)))
				.OrderBy(m => m.GetParameters().Length != words.Length).FirstOrDefault();
			if (method == null)
			{
				return "no method " + target[1];
			}
			// The one-parameter fallback was picked, so all words become one argument joined by
			// single spaces.
			if (method.GetParameters().Length != words.Length)
			{
				words = new[] { string.Join(" ", words) };
			}
			// Each word is converted to its parameter's type by Parse, in order.
			object[] args = method.GetParameters().Select((p, i) => Parse(words[i], p.ParameterType)).ToArray();
			// Static methods are invoked without an instance; the binding flags above also reach
			// private ones.
			object result = method.Invoke(method.IsStatic ? null : component, args);
			// A coroutine method only builds its enumerator when invoked, so it is started on the
			// component here to make its body run.
			if (result is IEnumerator routine)
			{
				(component as MonoBehaviour).StartCoroutine(routine);
			}
			// A return value is printed only when there is one and it is not a coroutine.
			return "called " + component.GetType().Name + "." + method.Name + (result != null && !(result is IEnumerator) ? " = " + result : "");
		}

		static object Parse(string text, System.Type type)
		{
			// Enum names ignore case.
			if (type.IsEnum)
			{
				return Enum.Parse(type, text, true);
			}
			if (type == typeof(string))
			{
				return text;
			}
			if (typeof(UnityEngine.Object).IsAssignableFrom(type))
			{
				// The loaded object of that name or path (its component of that type), or else the asset of that name.
				GameObject go = Find(text);
				// A GameObject parameter takes the found object, and the null check below reports
				// a miss. A component type takes that component from the found object. Any other
				// Unity type, or a component type when no object was found, takes the first loaded
				// object or asset of that type with exactly that name.
				UnityEngine.Object found = type == typeof(GameObject) ? go : (go != null && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type)
					: Resources.FindObjectsOfTypeAll<UnityEngine.Object>().FirstOrDefault(o => type.IsInstanceOfType(o) && o.name == text));
				if (found == null)
				{
					throw new ArgumentException("no " + type.Name + " " + text);
				}
				return found;
			}
			// Other types, mostly numbers and bools, go through Convert with the invariant
			// culture, e.g. "1.5" to float or "true" to bool.
			return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
		}

		/// <summary>The named component of the object at PATH or, with no such object, the asset of that type and name
		/// (FOLDER/NAME for one under Resources), made blank the first time, as a new asset is in the editor.</summary>
		static UnityEngine.Object Target(string path, string type)
		{
			GameObject go = Find(path);
			// The type name is looked up in the assembly that holds MainMenuController, by full
			// name.
			System.Type assetType = typeof(MainMenuController).Assembly.GetType(type);
			// A found object, or a name that is not a ScriptableObject type there, means a
			// component on the object; Require then fails if nothing is at the path.
			if (go != null || assetType == null || !assetType.IsSubclassOf(typeof(ScriptableObject)))
			{
				return Component(Require(path), type);
			}
			int slash = path.LastIndexOf('/');
			// Without a slash, every loaded ScriptableObject is searched by name. With one, the
			// part before the last slash is a Resources folder loaded for that type, and the part
			// after is the name. Only an exact type match counts, not a subclass.
			UnityEngine.Object asset = (slash < 0 ? Resources.FindObjectsOfTypeAll<ScriptableObject>() : Resources.LoadAll(path.Substring(0, slash), assetType))
				.FirstOrDefault(a => a.name == path.Substring(slash + 1) && a.GetType() == assetType);
			if (asset == null)
			{
				// With nothing found, a new instance is created and named with the whole path.
				asset = ScriptableObject.CreateInstance(assetType);
				asset.name = path;
			}
			return asset;
		}

		static Component Component(GameObject go, string name)
		{
			// Matched on the class's short name only; a base class name does not match, and with
			// two components of one class the first wins.
			Component found = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == name);
			if (found == null)
			{
				throw new ArgumentException(go.name + " has no " + name);
			}
			return found;
		}

		static IEnumerable<GameObject> Shown()
		{
			// Only active roots and active children: includeInactive false skips everything under
			// a hidden parent.
			return Roots().Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<Transform>(false)).Select(t => t.gameObject);
		}

		/// <summary>What a player sees: loaded scenes, texts (those OnGUI draws too), open panels, buttons, toggles and sliders.</summary>
		public static string Screen()
		{
			StringBuilder text = new StringBuilder();
			List<string> scenes = new List<string>();
			for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				scenes.Add(SceneManager.GetSceneAt(i).name);
			}
			text.AppendLine("scenes: " + string.Join(", ", scenes));
			foreach (string label in GUI.Labels)
			{
				// Newlines become " | " so each entry stays on one output line.
				text.AppendLine("gui    " + label.Replace("\n", " | "));
			}
			List<GameObject> shown = Shown().ToList();
			foreach (GameObject go in shown)
			{
				string path = PathOf(go.transform);
				TMP_Text tmp = go.GetComponent<TMP_Text>();
				Text plain = go.GetComponent<Text>();
				// An enabled TextMeshPro text is preferred over a legacy Text on the same object;
				// empty text is not listed.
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
				// Panels are recognised by name only: any shown object whose name contains Panel,
				// Popup or Menu.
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
					// At most two decimals, e.g. 0.333 prints as 0.33 and 1 as 1.
					text.AppendLine("slider " + path + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
				}
				Image image = go.GetComponent<Image>();
				// An image filled below 1 is taken as a bar; full images are not listed.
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
			// "show PATH" lists every component of the object; "show PATH:Type" shows one
			// component, or an asset when no object is at PATH.
			int colon = rest.LastIndexOf(':');
			string path = colon < 0 ? rest : rest.Substring(0, colon);
			// Only the one-component form may go on without an object, since Target can return an
			// asset instead.
			GameObject go = colon < 0 ? Require(path) : Find(path);
			StringBuilder text = new StringBuilder();
			// The rotation is added only when it is not the identity.
			text.AppendLine(go == null ? path + " (asset)" : PathOf(go.transform) + (go.activeInHierarchy ? "" : " (hidden)") + " at " + go.transform.position + (go.transform.rotation == Quaternion.identity ? "" : " turned " + go.transform.eulerAngles));
			IEnumerable<UnityEngine.Object> components = colon < 0 ? go.GetComponents<Component>() : new[] { Target(path, rest.Substring(colon + 1)) };
			foreach (UnityEngine.Object component in components)
			{
				text.AppendLine("[" + component.GetType().Name + "]");
				// When all components are listed, Transform gets only its header, its position
				// being on the first line already.
				if (colon < 0 && component is Transform)
				{
					continue;
				}
				// Public instance fields only, each formatted by Describe starting at depth 0.
				foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
				{
					text.AppendLine("  " + field.Name + " = " + Describe(field.GetValue(component), 0));
				}
			}
			return text.ToString();
		}

		public static string Describe(object value, int depth)
		{
			// A destroyed Unity object compares equal to null through Unity's overloaded ==, so it
			// prints as null too.
			if (value == null || (value is UnityEngine.Object o && o == null))
			{
				return "null";
			}
			if (value is UnityEngine.Object unity)
			{
				return unity is Component c ? c.GetType().Name + "(" + c.name + ")" : unity.GetType().Name + "(" + unity.name + ")";
			}
			// Strings are handled before IEnumerable, which would otherwise list them character by
			// character.
			if (value is string s)
			{
				return "\"" + s + "\"";
			}
			// Primitive numbers print with the invariant culture, e.g. 0.5f as 0.5.
			if (value is IFormattable f && !(value is Enum) && value.GetType().IsPrimitive)
			{
				return f.ToString(null, CultureInfo.InvariantCulture);
			}
			// Dictionaries are handled before IEnumerable because they are enumerable too; both
			// show at most 50 entries.
			if (value is IDictionary map)
			{
				return "{" + string.Join(", ", map.Keys.Cast<object>().Take(50).Select(k => Describe(k, depth + 1) + ": " + Describe(map[k], depth + 1))) + "}";
			}
			if (value is IEnumerable list)
			{
				List<string> items = list.Cast<object>().Take(50).Select(v => Describe(v, depth + 1)).ToList();
				return "[" + string.Join(", ", items) + "]";
			}
			System.Type type = value.GetType();
			// Enums, UnityEngine structs such as Vector3, and delegates print through ToString.
			// Plain objects are opened at depths 0 and 1 and print through ToString from depth 2,
			// which bounds the recursion.
			if (type.IsEnum || type.IsPrimitive || type.Namespace == "UnityEngine" || depth > 1 || type.IsSubclassOf(typeof(Delegate)))
			{
				return value.ToString();
			}
			FieldInfo[] fields = type.GetFields(BindingFlags.Instance | BindingFlags.Public);
			// Other objects show their public fields as {name=value, ...}.
			return "{" + string.Join(", ", fields.Select(f => f.Name + "=" + Describe(f.GetValue(value), depth + 1))) + "}";
		}
	}
}
