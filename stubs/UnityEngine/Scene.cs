// Stand-in for UnityEngine.SceneManagement (SceneManager, Scene, LoadSceneMode) and UnityEngine.AsyncOperation: scenes are builders the host registers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A scene load in progress; yielded by coroutines.</summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool m_isDone;
		internal float m_progress;

		public bool isDone { get { return m_isDone; } }

		public float progress { get { return m_progress; } }

		/// <summary>While false the load stops at progress 0.9.</summary>
		public bool allowSceneActivation { get; set; } = true;
	}
}

namespace UnityEngine.SceneManagement
{
	/// <summary>A loaded scene.</summary>
	public struct Scene
	{
		internal string m_name;

		public string name { get { return m_name; } }
	}

	/// <summary>Loads scenes by running the builder the host registered for the name.</summary>
	public static class SceneManager
	{
		private static Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
		private static List<KeyValuePair<string, AsyncOperation>> s_pending = new List<KeyValuePair<string, AsyncOperation>>();
		private static string s_active;

		/// <summary>Host hook: registers the builder that makes the objects of a scene.</summary>
		public static void RegisterScene(string name, Action builder) { s_builders[name] = builder; }

		public static Scene GetActiveScene() { return new Scene { m_name = s_active ?? "" }; }

		/// <summary>Loads the scene at the end of this frame.</summary>
		public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }

		/// <summary>Loads the scene at the end of the frame once allowSceneActivation is true.</summary>
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			if (!s_builders.ContainsKey(sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			AsyncOperation op = new AsyncOperation();
			s_pending.Add(new KeyValuePair<string, AsyncOperation>(sceneName, op));
			return op;
		}

		/// <summary>Host hook: loads a scene at once (destroys the scene objects not kept, runs the builder).</summary>
		public static void LoadSceneNow(string sceneName)
		{
			Action builder;
			if (!s_builders.TryGetValue(sceneName, out builder))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			EngineHost.DestroySceneObjects();
			s_active = sceneName;
			builder();
		}

		/// <summary>End of frame: runs the loads whose activation is allowed.</summary>
		internal static void ProcessPending()
		{
			while (s_pending.Count > 0)
			{
				KeyValuePair<string, AsyncOperation> p = s_pending[0];
				if (!p.Value.allowSceneActivation)
				{
					p.Value.m_progress = 0.9f;
					return;
				}
				s_pending.RemoveAt(0);
				LoadSceneNow(p.Key);
				p.Value.m_progress = 1f;
				p.Value.m_isDone = true;
			}
		}

		internal static void ResetState()
		{
			s_builders.Clear();
			s_pending.Clear();
			s_active = null;
		}
	}
}
