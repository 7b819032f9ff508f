// Stand-in for Unity's player loop (EngineHost, host hook), object lifetime, messages and coroutines (Coroutine and yield instructions).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>Host hook: the engine's frame loop, object registry, message dispatch and coroutine scheduler.</summary>
	public static class EngineHost
	{
		/// <summary>Frame length: 1/60 s.</summary>
		public const float FRAME_TIME = 1f / 60f;
		/// <summary>Fixed step: 0.02 s.</summary>
		public const float FIXED_TIME = 0.02f;
		// time in 1/300 s ticks so that frames (5 ticks) and fixed steps (6 ticks) add up exactly
		private const int FRAME_TICKS = 5;
		private const int FIXED_TICKS = 6;

		internal static List<GameObject> s_gameObjects = new List<GameObject>();
		internal static List<Component> s_live = new List<Component>();
		internal static List<Coroutine> s_coroutines = new List<Coroutine>();
		private static List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
		private static Dictionary<Type, Dictionary<string, MethodInfo>> s_messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();
		private static int s_fixedTicks;
		private static int s_frameCount;
		private static bool s_inFixed;
		private static bool s_quitRequested;

		/// <summary>Host hook: frames run so far.</summary>
		public static int frameCount { get { return s_frameCount; } }

		/// <summary>Host hook: set by Application.Quit after OnApplicationQuit ran on all.</summary>
		public static bool quitRequested
		{
			get { return s_quitRequested; }
			internal set { s_quitRequested = value; }
		}

		internal static float time { get { return (float)(s_frameCount / 60.0); } }

		internal static bool inFixedUpdate { get { return s_inFixed; } }

		/// <summary>Host hook: destroys every object (no messages) and clears all engine state and registrations.</summary>
		public static void Reset()
		{
			foreach (GameObject g in s_gameObjects)
			{
				g.m_destroyed = true;
				foreach (Component c in g.m_components)
				{
					c.m_destroyed = true;
				}
			}
			s_gameObjects.Clear();
			s_live.Clear();
			s_coroutines.Clear();
			s_pendingDestroy.Clear();
			s_fixedTicks = 0;
			s_frameCount = 0;
			s_inFixed = false;
			s_quitRequested = false;
			Input.ResetState();
			Resources.ResetState();
			SceneManager.ResetState();
			Application.ResetState();
			Physics2D.ResetState();
			Random.ResetState();
		}

		/// <summary>Host hook: makes a GameObject that is not in the scene (no messages, not found, kept across loads).</summary>
		public static GameObject CreatePrefab(string name)
		{
			GameObject g = new GameObject(name);
			g.m_prefab = true;
			return g;
		}

		/// <summary>Host hook: runs frames for the given game time (stops early when the app quit).</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds * 60f);
			for (int i = 0; i < frames && !s_quitRequested; i++)
			{
				Step();
			}
		}

		/// <summary>Host hook: runs one frame of 1/60 s.</summary>
		public static void Step()
		{
			s_frameCount++;
			StartPass();
			s_fixedTicks += FRAME_TICKS;
			while (s_fixedTicks >= FIXED_TICKS)
			{
				s_fixedTicks -= FIXED_TICKS;
				s_inFixed = true;
				try
				{
					foreach (Component c in s_live.ToArray())
					{
						if (Runs(c))
						{
							CallMessage(c, "FixedUpdate", null, false);
						}
					}
					Physics2D.Simulate(FIXED_TIME);
				}
				finally
				{
					s_inFixed = false;
				}
			}
			StartPass();
			foreach (Component c in s_live.ToArray())
			{
				if (Runs(c))
				{
					CallMessage(c, "Update", null, false);
				}
			}
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.ReadyInUpdate())
				{
					co.Advance();
				}
			}
			foreach (Component c in s_live.ToArray())
			{
				if (Runs(c))
				{
					CallMessage(c, "LateUpdate", null, false);
				}
			}
			foreach (Coroutine co in s_coroutines.ToArray())
			{
				if (co.ReadyAtEndOfFrame())
				{
					co.Advance();
				}
			}
			float now = time;
			List<Object> due = new List<Object>();
			s_pendingDestroy.RemoveAll(p =>
			{
				if (p.Value <= now + 0.0001f)
				{
					due.Add(p.Key);
					return true;
				}
				return false;
			});
			foreach (Object o in due)
			{
				DestroyNow(o);
			}
			SceneManager.ProcessPending();
			Input.EndFrame();
		}

		private static bool Runs(Component c)
		{
			return !c.m_destroyed && c.m_started && c.isEnabledFlag && c.m_gameObject.activeInHierarchy;
		}

		/// <summary>Runs Start on behaviours that are awake, enabled and active but not started yet.</summary>
		private static void StartPass()
		{
			foreach (Component c in s_live.ToArray())
			{
				if (!c.m_started && !c.m_destroyed && c.isEnabledFlag && c.m_gameObject.activeInHierarchy)
				{
					c.m_started = true;
					CallMessage(c, "Start", null, false);
				}
			}
		}

		/// <summary>Host hook (used by PlayMaker's FsmStateAction): starts a coroutine on the owner; the first step runs now.</summary>
		public static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
			{
				return null;
			}
			if (owner == null || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogWarning("Coroutine couldn't be started because the the game object '" + (owner == null ? "null" : owner.name) + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			s_coroutines.Add(co);
			co.Advance();
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner == owner)
				{
					c.Stop();
				}
			}
		}

		/// <summary>The GameObject of a GameObject or Component, else null.</summary>
		internal static GameObject GameObjectOf(Object o)
		{
			if (o is GameObject)
			{
				return (GameObject)o;
			}
			if (o is Component)
			{
				return ((Component)o).m_gameObject;
			}
			return null;
		}

		/// <summary>Live active scene objects' components (or GameObjects) of the type, in creation order.</summary>
		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (GameObject g in s_gameObjects.ToArray())
			{
				if (!g.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(g))
				{
					yield return g;
				}
				foreach (Component c in g.m_components.ToArray())
				{
					if (!c.m_destroyed && type.IsInstanceOfType(c))
					{
						yield return c;
					}
				}
			}
		}

		/// <summary>Runs Awake (once) and then OnEnable (when enabled) on a component of a live active object.</summary>
		internal static void AwakeAndEnable(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			if (!c.m_awoken)
			{
				c.m_awoken = true;
				s_live.Add(c);
				CallMessage(c, "Awake", null, false);
			}
			if (c.isEnabledFlag && !c.m_destroyed && c.m_gameObject.activeInHierarchy)
			{
				Enable(c);
			}
		}

		internal static void Enable(Component c)
		{
			if (!c.m_enabledCalled)
			{
				c.m_enabledCalled = true;
				CallMessage(c, "OnEnable", null, false);
			}
		}

		internal static void Disable(Component c)
		{
			if (c.m_enabledCalled)
			{
				c.m_enabledCalled = false;
				CallMessage(c, "OnDisable", null, false);
			}
		}

		/// <summary>Called after a GameObject became active in the hierarchy: Awake/OnEnable down the tree.</summary>
		internal static void Activate(GameObject go)
		{
			if (!go.m_activeSelf || go.m_destroyed)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				if (go.activeInHierarchy)
				{
					AwakeAndEnable(c);
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				if (go.activeInHierarchy)
				{
					Activate(child.m_gameObject);
				}
			}
		}

		/// <summary>Called before a GameObject stops being active in the hierarchy: OnDisable down the tree, coroutines stopped.</summary>
		internal static void Deactivate(GameObject go)
		{
			if (!go.m_activeSelf)
			{
				return;
			}
			foreach (Component c in go.m_components.ToArray())
			{
				Disable(c);
				if (c is MonoBehaviour)
				{
					StopCoroutines((MonoBehaviour)c);
				}
			}
			foreach (Transform child in go.m_transform.m_children.ToArray())
			{
				Deactivate(child.m_gameObject);
			}
		}

		internal static void QueueDestroy(Object obj, float t)
		{
			if (obj == null)
			{
				return;
			}
			s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, time + Math.Max(0f, t)));
		}

		/// <summary>Destroys at once: OnDisable then OnDestroy on the components of the whole tree; they then equal null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
			{
				return;
			}
			if (obj is GameObject)
			{
				GameObject go = (GameObject)obj;
				List<GameObject> tree = new List<GameObject>();
				CollectTree(go, tree);
				if (go.activeInHierarchy)
				{
					Deactivate(go);
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						DestroyComponent(c);
					}
				}
				Transform parent = go.m_transform.m_parent;
				if (parent != null)
				{
					parent.m_children.Remove(go.m_transform);
				}
				foreach (GameObject g in tree)
				{
					g.m_destroyed = true;
					s_gameObjects.Remove(g);
				}
			}
			else if (obj is Component)
			{
				Component c = (Component)obj;
				if (c is Transform)
				{
					Debug.LogError("Can't destroy Transform component of '" + c.name + "'.");
					return;
				}
				Disable(c);
				DestroyComponent(c);
				c.m_gameObject.m_components.Remove(c);
			}
			else
			{
				obj.m_destroyed = true;
			}
		}

		private static void DestroyComponent(Component c)
		{
			if (c.m_destroyed)
			{
				return;
			}
			if (c is MonoBehaviour)
			{
				StopCoroutines((MonoBehaviour)c);
			}
			if (c.m_awoken)
			{
				CallMessage(c, "OnDestroy", null, false);
			}
			c.m_destroyed = true;
			s_live.Remove(c);
		}

		private static void CollectTree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform t in go.m_transform.m_children)
			{
				CollectTree(t.m_gameObject, list);
			}
		}

		/// <summary>Destroys every scene object whose root is not kept by DontDestroyOnLoad (scene load).</summary>
		internal static void DestroySceneObjects()
		{
			foreach (GameObject g in s_gameObjects.ToArray())
			{
				if (!g.m_destroyed && g.m_transform.m_parent == null && !g.m_prefab && !g.m_dontDestroy)
				{
					DestroyNow(g);
				}
			}
			s_pendingDestroy.RemoveAll(p => p.Key == null);
		}

		/// <summary>Calls OnApplicationQuit on every live behaviour of an active object.</summary>
		internal static void QuitAll()
		{
			foreach (Component c in s_live.ToArray())
			{
				if (!c.m_destroyed && c.m_gameObject.activeInHierarchy)
				{
					CallMessage(c, "OnApplicationQuit", null, false);
				}
			}
		}

		/// <summary>Finds an instance method by name (private and base classes included) taking at most maxArgs arguments.</summary>
		internal static MethodInfo FindMethod(Type type, string name, int maxArgs)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				MethodInfo best = null;
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (mi.Name == name && !mi.IsGenericMethodDefinition)
					{
						int n = mi.GetParameters().Length;
						if (n <= maxArgs && (best == null || n > best.GetParameters().Length))
						{
							best = mi;
						}
					}
				}
				if (best != null)
				{
					return best;
				}
			}
			return null;
		}

		/// <summary>Calls a message by reflection (cached per type); an IEnumerator result runs as a coroutine; exceptions are logged.</summary>
		internal static void CallMessage(Component c, string name, object arg, bool withArg)
		{
			Type type = c.GetType();
			Dictionary<string, MethodInfo> cache;
			if (!s_messageCache.TryGetValue(type, out cache))
			{
				cache = new Dictionary<string, MethodInfo>();
				s_messageCache[type] = cache;
			}
			string key = withArg ? name + "/1" : name;
			MethodInfo mi;
			if (!cache.TryGetValue(key, out mi))
			{
				mi = FindMethod(type, name, withArg ? 1 : 0);
				cache[key] = mi;
			}
			if (mi == null)
			{
				return;
			}
			try
			{
				object result = mi.Invoke(c, mi.GetParameters().Length == 1 ? new object[] { arg } : null);
				if (result is IEnumerator && c is MonoBehaviour)
				{
					StartCoroutine((MonoBehaviour)c, (IEnumerator)result);
				}
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
		}
	}

	/// <summary>Base of the yield instructions.</summary>
	public class YieldInstruction
	{
	}

	/// <summary>Waits the given game time (scaled time) before the coroutine goes on.</summary>
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	/// <summary>Resumes the coroutine after LateUpdate of the frame.</summary>
	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	/// <summary>A running coroutine: a stack of IEnumerators (nested ones run as sub-coroutines).</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_root;
		internal Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
		internal bool m_done;
		private int m_lastFrame = -1;
		private object m_wait;
		private float m_waitUntil;
		private List<Coroutine> m_waiters = new List<Coroutine>();

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			m_owner = owner;
			m_root = routine;
			m_stack.Push(routine);
		}

		internal bool ReadyInUpdate()
		{
			if (m_done || m_lastFrame >= EngineHost.frameCount || m_owner == null)
			{
				return false;
			}
			if (m_wait == null)
			{
				return true;
			}
			if (m_wait is WaitForSeconds)
			{
				return EngineHost.time >= m_waitUntil - 0.0001f;
			}
			if (m_wait is AsyncOperation)
			{
				return ((AsyncOperation)m_wait).isDone;
			}
			return false;
		}

		internal bool ReadyAtEndOfFrame()
		{
			return !m_done && m_wait is WaitForEndOfFrame && m_owner != null;
		}

		internal void Stop()
		{
			if (m_done)
			{
				return;
			}
			m_done = true;
			m_stack.Clear();
			EngineHost.s_coroutines.Remove(this);
		}

		private void Finish()
		{
			Stop();
			foreach (Coroutine w in m_waiters.ToArray())
			{
				if (!w.m_done && w.m_wait == this)
				{
					w.Advance();
				}
			}
			m_waiters.Clear();
		}

		/// <summary>Runs steps until the coroutine waits for something or ends.</summary>
		internal void Advance()
		{
			m_lastFrame = EngineHost.frameCount;
			m_wait = null;
			while (!m_done)
			{
				if (m_owner == null)
				{
					Stop();
					return;
				}
				IEnumerator top = m_stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (m_done)
				{
					return;
				}
				if (!more)
				{
					m_stack.Pop();
					if (m_stack.Count == 0)
					{
						Finish();
						return;
					}
					continue;
				}
				object cur = top.Current;
				if (cur is IEnumerator)
				{
					m_stack.Push((IEnumerator)cur);
					continue;
				}
				if (cur is Coroutine)
				{
					Coroutine other = (Coroutine)cur;
					if (other.m_done)
					{
						continue;
					}
					m_wait = other;
					other.m_waiters.Add(this);
					return;
				}
				if (cur is WaitForSeconds)
				{
					m_waitUntil = EngineHost.time + ((WaitForSeconds)cur).m_Seconds;
				}
				m_wait = cur is YieldInstruction ? cur : null;
				return;
			}
		}
	}
}
