// Stand-in for UnityEngine's Time, Application, Debug, Screen, Input (Touch, TouchPhase, KeyCode) and Camera.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>Game time: fixed frames of 1/60 s, fixed steps of 0.02 s.</summary>
	public static class Time
	{
		public static float deltaTime { get { return EngineHost.inFixedUpdate ? fixedDeltaTime : EngineHost.FRAME_TIME; } }

		public static float fixedDeltaTime
		{
			get { return EngineHost.FIXED_TIME; }
			set { }
		}

		/// <summary>Game time too, so that runs repeat exactly.</summary>
		public static float realtimeSinceStartup { get { return EngineHost.time; } }
	}

	/// <summary>Application: data path from BRIDAVO_DATA_PATH, quitting.</summary>
	public static class Application
	{
		private static string s_persistentDataPath;

		public static string version { get { return "1.0"; } }

		/// <summary>Environment variable BRIDAVO_DATA_PATH, else a folder under the temp dir; created if missing.</summary>
		public static string persistentDataPath
		{
			get
			{
				if (s_persistentDataPath == null)
				{
					string path = Environment.GetEnvironmentVariable("BRIDAVO_DATA_PATH");
					if (string.IsNullOrEmpty(path))
					{
						path = Path.Combine(Path.GetTempPath(), "Bridavo");
					}
					Directory.CreateDirectory(path);
					s_persistentDataPath = path;
				}
				return s_persistentDataPath;
			}
		}

		/// <summary>Runs OnApplicationQuit on all behaviours, then sets EngineHost.quitRequested.</summary>
		public static void Quit()
		{
			if (EngineHost.quitRequested)
			{
				return;
			}
			EngineHost.QuitAll();
			EngineHost.quitRequested = true;
		}

		internal static void ResetState() { s_persistentDataPath = null; }
	}

	/// <summary>Logging to standard output with the level.</summary>
	public static class Debug
	{
		public static void Log(object message) { Write("Log", message); }

		public static void LogWarning(object message) { Write("Warning", message); }

		public static void LogError(object message) { Write("Error", message); }

		public static void LogException(Exception exception) { Write("Exception", exception); }

		private static void Write(string level, object message)
		{
			Console.Out.WriteLine("[" + level + "] " + (message == null ? "Null" : message.ToString()));
		}
	}

	/// <summary>The screen: 720x1280 pixels.</summary>
	public static class Screen
	{
		public static int width { get { return 720; } }

		public static int height { get { return 1280; } }
	}

	/// <summary>Phase of a touch.</summary>
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Ended = 3,
		Canceled = 4
	}

	/// <summary>A finger on the screen (there are none in the stand-in).</summary>
	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Keys the scripts ask for.</summary>
	public enum KeyCode
	{
		Escape = 27
	}

	/// <summary>Mouse and keys as the host sets them; touchCount is 0.</summary>
	public static class Input
	{
		private static Vector3 s_mousePosition;
		private static bool[] s_button = new bool[3];
		private static bool[] s_buttonDown = new bool[3];
		private static bool[] s_buttonUp = new bool[3];
		private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		private static HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return s_mousePosition; } }

		public static int touchCount { get { return 0; } }

		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }

		public static bool GetMouseButtonDown(int button) { return s_buttonDown[button]; }

		public static bool GetMouseButtonUp(int button) { return s_buttonUp[button]; }

		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key); }

		/// <summary>Host hook: moves the mouse (screen pixels, origin bottom-left).</summary>
		public static void SetMousePosition(Vector3 position) { s_mousePosition = position; }

		/// <summary>Host hook: presses or releases a mouse button; Down/Up report it until the end of the next frame.</summary>
		public static void SetMouseButton(int button, bool pressed)
		{
			if (s_button[button] == pressed)
			{
				return;
			}
			s_button[button] = pressed;
			if (pressed)
			{
				s_buttonDown[button] = true;
			}
			else
			{
				s_buttonUp[button] = true;
			}
		}

		/// <summary>Host hook: presses or releases a key; KeyDown/KeyUp report it until the end of the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (s_keys.Contains(key) == pressed)
			{
				return;
			}
			if (pressed)
			{
				s_keys.Add(key);
				s_keysDown.Add(key);
			}
			else
			{
				s_keys.Remove(key);
				s_keysUp.Add(key);
			}
		}

		/// <summary>Clears the one-frame Down/Up flags (end of each frame).</summary>
		internal static void EndFrame()
		{
			for (int i = 0; i < 3; i++)
			{
				s_buttonDown[i] = false;
				s_buttonUp[i] = false;
			}
			s_keysDown.Clear();
			s_keysUp.Clear();
		}

		internal static void ResetState()
		{
			EndFrame();
			s_mousePosition = Vector3.zero;
			s_button = new bool[3];
			s_keys.Clear();
		}
	}

	/// <summary>An orthographic camera; Camera.main is the enabled one tagged MainCamera.</summary>
	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;

		public static Camera main
		{
			get
			{
				foreach (Object o in EngineHost.FindAll(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.m_enabled && c.m_gameObject.m_tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		private float unitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

		/// <summary>Screen pixels (z = distance from the camera) to world.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			return new Vector3(cam.x + (position.x - Screen.width / 2f) * unitsPerPixel, cam.y + (position.y - Screen.height / 2f) * unitsPerPixel, cam.z + position.z);
		}

		/// <summary>World to screen pixels (z = distance from the camera).</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 cam = transform.position;
			return new Vector3((position.x - cam.x) / unitsPerPixel + Screen.width / 2f, (position.y - cam.y) / unitsPerPixel + Screen.height / 2f, position.z - cam.z);
		}
	}
}
