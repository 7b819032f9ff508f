// Bridavo.Host: the start of the game. It stands in for the Unity player: it registers the scenes and prefabs (built in
// code from the project's classes, see Scenes/ and Prefabs/), loads the first scene, runs the frames of the engine
// stand-in, and takes the player's input as typed commands, one a line from standard input:
//   call Type.Method [arg] | tap Type[#n] | hold Type[#n] | type Type[#n] text | slide Type[#n] value | drag x0 y0 x1 y1
//   | key Name | wait s | show | quit
// `show` prints what the screen shows. At the end of input the app quits as the player would (Application.Quit).
// Usage: dotnet run --project host [-- SceneName]   (data folder: environment variable BRIDAVO_DATA_PATH)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Bridavo.Host
{
	/// <summary>The command loop.</summary>
	public static class Program
	{
		/// <summary>Game time run after each command so fades and page slides finish.</summary>
		private const float SETTLE_TIME = 1f;
		/// <summary>Length of a long press.</summary>
		private const float HOLD_TIME = 1.2f;
		/// <summary>Frames a drag takes from its start to its end point.</summary>
		private const int DRAG_FRAMES = 20;

		public static int Main(string[] args)
		{
			Console.OutputEncoding = Encoding.UTF8;
			string first = args.Length > 0 ? args[0] : "Title";
			Prefabs.RegisterAll();
			Scenes.RegisterAll();
			if (first != "Title")
			{
				TitleSceneBuilder.Boot();
			}
			SceneManager.LoadSceneNow(first);
			Frames(SETTLE_TIME);

			string line;
			while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				try
				{
					Run(line);
				}
				catch (TargetInvocationException e)
				{
					Console.WriteLine("error: " + e.InnerException);
				}
				catch (Exception e)
				{
					Console.WriteLine("error: " + e);
				}
			}
			if (!EngineHost.quitRequested)
			{
				Application.Quit();
			}
			return 0;
		}

		/// <summary>Runs one command line.</summary>
		private static void Run(string line)
		{
			string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length > 1 ? line.Substring(line.IndexOf(words[1], words[0].Length, StringComparison.Ordinal)) : "";
			switch (words[0])
			{
				case "call":
					if (words.Length < 2 || !Call(words[1], words.Length > 2 ? rest.Substring(words[1].Length).Trim() : null))
					{
						return;
					}
					break;
				case "tap":
				case "hold":
					if (words.Length != 2)
					{
						Console.WriteLine("usage: " + words[0] + " Type[#n]");
						return;
					}
					GameObject target = Target(words[1]);
					if (target == null)
					{
						return;
					}
					Press(target, words[0] == "hold");
					break;
				case "type":
					if (words.Length < 2)
					{
						Console.WriteLine("usage: type Type[#n] text");
						return;
					}
					if (!TypeText(words[1], rest.Substring(words[1].Length).Trim()))
					{
						return;
					}
					break;
				case "slide":
					float to;
					if (words.Length != 3 || !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out to))
					{
						Console.WriteLine("usage: slide Type[#n] value");
						return;
					}
					if (!SlideTo(words[1], to))
					{
						return;
					}
					break;
				case "drag":
					float[] p = new float[4];
					if (words.Length != 5 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out p[0])
						|| !float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out p[1])
						|| !float.TryParse(words[3], NumberStyles.Float, CultureInfo.InvariantCulture, out p[2])
						|| !float.TryParse(words[4], NumberStyles.Float, CultureInfo.InvariantCulture, out p[3]))
					{
						Console.WriteLine("usage: drag x0 y0 x1 y1");
						return;
					}
					Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
					break;
				case "key":
					KeyCode key;
					if (words.Length != 2 || !Enum.TryParse(words[1], true, out key))
					{
						Console.WriteLine("unknown key: " + rest);
						return;
					}
					Input.SetKey(key, true);
					EngineHost.Step();
					Input.SetKey(key, false);
					break;
				case "wait":
					float seconds;
					if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
					{
						Console.WriteLine("usage: wait seconds");
						return;
					}
					Frames(seconds);
					return;
				case "show":
					Show();
					return;
				case "quit":
					Application.Quit();
					return;
				default:
					Console.WriteLine("unknown command: " + words[0]);
					return;
			}
			Frames(SETTLE_TIME);
		}

		/// <summary>Runs frames; an exception in a frame is printed as Unity's console would, and the game goes on.</summary>
		private static void Frames(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60f);
			for (int i = 0; i < frames && !EngineHost.quitRequested; i++)
			{
				try
				{
					EngineHost.Step();
				}
				catch (Exception e)
				{
					Console.WriteLine("Exception: " + e);
				}
			}
		}

		/// <summary>The project's type of that name (the game's classes first, then the engine's and the host's).</summary>
		private static System.Type FindType(string name)
		{
			foreach (Assembly a in new Assembly[] { typeof(MelmeRa.BridavoScene.MainScene).Assembly, typeof(GameObject).Assembly, typeof(Program).Assembly })
			{
				foreach (System.Type t in a.GetTypes())
				{
					if (t.Name == name || t.FullName == name)
					{
						return t;
					}
				}
			}
			Console.WriteLine("unknown type: " + name);
			return null;
		}

		/// <summary>Active, enabled components of the type, in scene order.</summary>
		private static List<Component> Active(System.Type type)
		{
			List<Component> list = new List<Component>();
			foreach (Transform root in Roots())
			{
				foreach (Component c in root.GetComponentsInChildren<Component>())
				{
					if (type.IsInstanceOfType(c) && (!(c is Behaviour) || ((Behaviour)c).enabled))
					{
						list.Add(c);
					}
				}
			}
			return list;
		}

		/// <summary>The n-th active object holding the component named in "Type[#n]" (null after saying why).</summary>
		private static GameObject Target(string spec)
		{
			int n = 0;
			int hash = spec.IndexOf('#');
			if (hash >= 0)
			{
				if (!int.TryParse(spec.Substring(hash + 1), out n) || n < 0)
				{
					Console.WriteLine("bad index: " + spec);
					return null;
				}
				spec = spec.Substring(0, hash);
			}
			System.Type type = FindType(spec);
			if (type == null)
			{
				return null;
			}
			List<GameObject> objects = new List<GameObject>();
			foreach (Component c in Active(type))
			{
				if (!objects.Contains(c.gameObject))
				{
					objects.Add(c.gameObject);
				}
			}
			if (n >= objects.Count)
			{
				Console.WriteLine("no active " + spec + "#" + n + " (" + objects.Count + " on screen)");
				return null;
			}
			return objects[n];
		}

		/// <summary>call Type.Method [arg]: invokes that public method on the active component of the type (the topmost).</summary>
		private static bool Call(string spec, string arg)
		{
			int dot = spec.LastIndexOf('.');
			if (dot <= 0)
			{
				Console.WriteLine("usage: call Type.Method [arg]");
				return false;
			}
			System.Type type = FindType(spec.Substring(0, dot));
			if (type == null)
			{
				return false;
			}
			string name = spec.Substring(dot + 1);
			int count = arg == null ? 0 : 1;
			MethodInfo method = null;
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (m.Name == name && m.GetParameters().Length == count)
				{
					method = m;
					break;
				}
			}
			if (method == null)
			{
				Console.WriteLine("unknown method: " + type.Name + "." + name + (count == 0 ? "()" : "(arg)"));
				return false;
			}
			List<Component> found = Active(type);
			if (found.Count == 0)
			{
				Console.WriteLine("no active " + type.Name);
				return false;
			}
			object[] values = new object[count];
			if (count == 1)
			{
				System.Type p = method.GetParameters()[0].ParameterType;
				try
				{
					values[0] = p.IsEnum ? Enum.Parse(p, arg, true) : Convert.ChangeType(arg, p, CultureInfo.InvariantCulture);
				}
				catch (Exception)
				{
					Console.WriteLine("bad argument for " + p.Name + ": " + arg);
					return false;
				}
			}
			// The topmost one: the last made (a dialog opened over another).
			method.Invoke(found[found.Count - 1], values);
			return true;
		}

		/// <summary>type Type[#n] text: types into the object's InputField and ends the edit.</summary>
		private static bool TypeText(string spec, string text)
		{
			GameObject go = Target(spec);
			if (go == null)
			{
				return false;
			}
			InputField field = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
			if (field == null)
			{
				Console.WriteLine("no InputField on " + go.name);
				return false;
			}
			field.text = text;
			field.onEndEdit.Invoke(field.text);
			return true;
		}

		/// <summary>slide Type[#n] value: moves the object's Slider to the value, as a drag of its handle would.</summary>
		private static bool SlideTo(string spec, float value)
		{
			GameObject go = Target(spec);
			if (go == null)
			{
				return false;
			}
			Slider slider = go.GetComponent<Slider>();
			if (slider == null)
			{
				Console.WriteLine("no Slider on " + go.name);
				return false;
			}
			slider.value = value;
			return true;
		}

		/// <summary>A tap (down, up, click) or a long press (down, 1.2 s, up) on the object's pointer handlers.</summary>
		private static void Press(GameObject go, bool hold)
		{
			PointerEventData data = new PointerEventData(EventSystem.current);
			foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>())
			{
				h.OnPointerDown(data);
			}
			if (hold)
			{
				Frames(HOLD_TIME);
			}
			foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>())
			{
				h.OnPointerUp(data);
			}
			if (!hold)
			{
				foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>())
				{
					h.OnPointerClick(data);
				}
			}
		}

		/// <summary>
		/// drag: presses the screen at a, moves to b over some frames and lets go (Input's mouse), and calls the drag
		/// handlers of the active objects that take drags (the editor canvas) and the pointer handlers of the slide boxes.
		/// </summary>
		private static void Drag(Vector2 a, Vector2 b)
		{
			List<Component> handlers = Active(typeof(IDragHandler));
			handlers.AddRange(Active(typeof(MelmeRa.BridavoUI.SlideBox)));
			PointerEventData data = new PointerEventData(EventSystem.current);
			data.position = a;
			Input.SetMousePosition(a);
			Input.SetMouseButton(0, true);
			foreach (Component c in handlers)
			{
				IPointerDownHandler down = c as IPointerDownHandler;
				if (down != null)
				{
					down.OnPointerDown(data);
				}
			}
			Frames(EngineHost.FRAME_TIME);
			for (int i = 1; i <= DRAG_FRAMES; i++)
			{
				Vector2 pos = Vector2.Lerp(a, b, (float)i / DRAG_FRAMES);
				data.position = pos;
				Input.SetMousePosition(pos);
				foreach (Component c in handlers)
				{
					if (c != null && c is IDragHandler)
					{
						((IDragHandler)c).OnDrag(data);
					}
				}
				Frames(EngineHost.FRAME_TIME);
			}
			Input.SetMouseButton(0, false);
			foreach (Component c in handlers)
			{
				IPointerUpHandler up = c as IPointerUpHandler;
				if (c != null && up != null)
				{
					up.OnPointerUp(data);
				}
			}
		}

		/// <summary>Root transforms of the scene's active objects, in scene order.</summary>
		private static List<Transform> Roots()
		{
			List<Transform> roots = new List<Transform>();
			foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			{
				Transform r = t.root;
				if (r.gameObject.activeInHierarchy && !roots.Contains(r))
				{
					roots.Add(r);
				}
			}
			return roots;
		}

		/// <summary>show: the scene name, then each active non-empty Text, the gauges shown part full and the values of active inputs.</summary>
		private static void Show()
		{
			Console.WriteLine("scene: " + SceneManager.GetActiveScene().name);
			foreach (Transform root in Roots())
			{
				ShowTree(root, root.name);
			}
		}

		private static void ShowTree(Transform t, string path)
		{
			if (!t.gameObject.activeInHierarchy)
			{
				return;
			}
			foreach (Component c in t.GetComponents<Component>())
			{
				Behaviour b = c as Behaviour;
				if (b != null && !b.enabled)
				{
					continue;
				}
				if (c is Text && !string.IsNullOrEmpty(((Text)c).text))
				{
					Console.WriteLine(path + ": " + ((Text)c).text.Replace("\r", "").Replace("\n", "\\n"));
				}
				else if (c is Image && ((Image)c).fillAmount < 1f)
				{
					// A gauge (life, damage) shown part full.
					Console.WriteLine(path + " [fill]: " + ((Image)c).fillAmount.ToString("0.###", CultureInfo.InvariantCulture));
				}
				else if (c is Slider)
				{
					Console.WriteLine(path + " [slider]: " + ((Slider)c).value.ToString("0.###", CultureInfo.InvariantCulture));
				}
				else if (c is Toggle)
				{
					Console.WriteLine(path + " [toggle]: " + (((Toggle)c).isOn ? "on" : "off"));
				}
				else if (c is InputField)
				{
					Console.WriteLine(path + " [input]: " + ((InputField)c).text);
				}
				else if (c is Button && c.GetComponent<Image>() != null && c.GetComponent<Image>().color != Color.white)
				{
					// A marked button (the menu's current page): its colour.
					Color32 col = c.GetComponent<Image>().color;
					Console.WriteLine(path + " [button]: #" + col.r.ToString("X2") + col.g.ToString("X2") + col.b.ToString("X2"));
				}
				else if (c is Dropdown)
				{
					Dropdown d = (Dropdown)c;
					string caption = d.value < d.options.Count ? " " + d.options[d.value].text : "";
					Console.WriteLine(path + " [dropdown]: " + d.value + caption);
				}
			}
			foreach (Transform child in t)
			{
				ShowTree(child, path + "/" + child.name);
			}
		}
	}
}
