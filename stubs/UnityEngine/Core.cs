// Stand-in for UnityEngine core objects: Object, GameObject, Component, Behaviour, MonoBehaviour, Transform, RectTransform, attributes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Options of GameObject.SendMessage.</summary>
	public enum SendMessageOptions
	{
		DontRequireReceiver = 1
	}

	/// <summary>Base of every engine object, with Unity's null semantics (a destroyed object equals null).</summary>
	public class Object
	{
		private static int s_nextId = 1;
		internal int m_instanceId;
		internal bool m_destroyed;
		internal string m_name = "";

		public Object()
		{
			m_instanceId = s_nextId++;
		}

		/// <summary>Name of the object (a component shares its GameObject's name).</summary>
		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return m_name; }

		internal virtual void SetName(string value) { m_name = value; }

		public int GetInstanceID() { return m_instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && m_destroyed); }

		public override int GetHashCode() { return m_instanceId; }

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = ReferenceEquals(x, null) || x.m_destroyed;
			bool yNull = ReferenceEquals(y, null) || y.m_destroyed;
			if (xNull || yNull)
			{
				return xNull && yNull;
			}
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !ReferenceEquals(exists, null) && !exists.m_destroyed; }

		/// <summary>Destroys the object at the end of the frame, or after t seconds. Null is a no-op.</summary>
		public static void Destroy(Object obj, float t = 0f) { EngineHost.QueueDestroy(obj, t); }

		/// <summary>Destroys the object at once.</summary>
		public static void DestroyImmediate(Object obj) { EngineHost.DestroyNow(obj); }

		/// <summary>Keeps the object's root across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = EngineHost.GameObjectOf(target);
			if (go != null)
			{
				go.transform.root.gameObject.m_dontDestroy = true;
			}
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Clone(original, null, true, position, rotation); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original, null, false, null, null); }

		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Cloner.Clone(original, parent, worldPositionStays, null, null); }

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)Cloner.Clone(original, null, true, position, rotation); }

		/// <summary>First live component (or GameObject) of the type on an active scene object, else null.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in EngineHost.FindAll(type))
			{
				return o;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> result = new List<T>();
			foreach (Object o in EngineHost.FindAll(typeof(T)))
			{
				result.Add((T)o);
			}
			return result.ToArray();
		}
	}

	/// <summary>An object of the scene: a Transform plus components.</summary>
	public sealed class GameObject : Object
	{
		internal List<Component> m_components = new List<Component>();
		internal bool m_activeSelf = true;
		internal bool m_prefab;
		internal bool m_dontDestroy;
		internal string m_tag = "Untagged";
		internal int m_layer;
		internal Transform m_transform;

		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool withTransform)
		{
			m_name = name ?? "";
			if (withTransform)
			{
				Transform t = new Transform();
				t.m_gameObject = this;
				m_transform = t;
				m_components.Add(t);
			}
			EngineHost.s_gameObjects.Add(this);
		}

		public Transform transform { get { return m_transform; } }

		public string tag
		{
			get { return m_tag; }
			// This stub accepts any string as a tag. Unity throws when the tag is not defined in
			// the project's tag list.
			set { m_tag = value; }
		}

		public int layer
		{
			get { return m_layer; }
			// This stub does no range check. Unity accepts only layers 0 to 31 and logs an error
			// for any other value.
			set { m_layer = value; }
		}

		public bool activeSelf { get { return m_activeSelf; } }

		/// <summary>True when this and every parent are active and the object is in the scene (prefabs report false, as in Unity).</summary>
		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed)
				{
					return false;
				}
				Transform t = m_transform;
				while (t != null)
				{
					GameObject g = t.m_gameObject;
					if (!g.m_activeSelf)
					{
						return false;
					}
					if (t.m_parent == null)
					{
						return !g.m_prefab;
					}
					t = t.m_parent;
				}
				return true;
			}
		}

		/// <summary>True when this and every parent are active (prefab or not): what the GetComponent*(includeInactive: false) calls look at.</summary>
		internal bool activeInTree
		{
			get
			{
				for (Transform t = m_transform; t != null; t = t.m_parent)
				{
					if (!t.m_gameObject.m_activeSelf)
					{
						return false;
					}
				}
				return !m_destroyed;
			}
		}

		public void SetActive(bool value)
		{
			if (m_activeSelf == value || m_destroyed)
			{
				return;
			}
			if (value)
			{
				m_activeSelf = true;
				if (activeInHierarchy)
				{
					EngineHost.Activate(this);
				}
			}
			else
			{
				bool was = activeInHierarchy;
				if (was)
				{
					EngineHost.Deactivate(this);
				}
				m_activeSelf = false;
			}
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		/// <summary>Adds a component (with its [RequireComponent] types); on a live active object Awake and OnEnable run at once.</summary>
		public Component AddComponent(Type componentType)
		{
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(rc.m_Type0) == null)
				{
					AddComponent(rc.m_Type0);
				}
			}
			if (componentType == typeof(RectTransform) || componentType == typeof(Transform))
			{
				if (componentType == typeof(Transform) || m_transform is RectTransform)
				{
					return m_transform;
				}
				RectTransform rt = new RectTransform();
				m_transform.MoveTo(rt);
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c.m_gameObject = this;
			Cloner.FillSerializedDefaults(c);
			m_components.Add(c);
			if (activeInHierarchy)
			{
				EngineHost.AwakeAndEnable(c);
			}
			return c;
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			Collect(this, typeof(T), list, false, true);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> list = new List<T>();
			Collect(this, typeof(T), list, true, includeInactive);
			return list.ToArray();
		}

		public T GetComponentInParent<T>()
		{
			Transform t = m_transform;
			while (t != null)
			{
				if (t.m_gameObject.activeInTree)
				{
					Component c = t.m_gameObject.GetComponent(typeof(T));
					if (c != null)
					{
						return (T)(object)c;
					}
				}
				t = t.m_parent;
			}
			return default(T);
		}

		/// <summary>Collects components of a type on go (and its children when deep), skipping inactive objects unless includeInactive.</summary>
		internal static void Collect<T>(GameObject go, Type type, List<T> list, bool deep, bool includeInactive)
		{
			if (!includeInactive && !go.activeInTree)
			{
				return;
			}
			foreach (Component c in go.m_components)
			{
				if (type.IsInstanceOfType(c) && !c.m_destroyed)
				{
					list.Add((T)(object)c);
				}
			}
			if (deep)
			{
				foreach (Transform child in go.m_transform.m_children.ToArray())
				{
					Collect(child.m_gameObject, type, list, true, includeInactive);
				}
			}
		}

		/// <summary>Calls the method (private and base included) with the value on every MonoBehaviour of this object.</summary>
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			// This stub ignores the options argument, so a missing method never raises an error.
			// In Unity that holds only under DontRequireReceiver.
			foreach (Component c in m_components.ToArray())
			{
				if (c is MonoBehaviour && !c.m_destroyed)
				{
					EngineHost.CallMessage(c, methodName, value, true);
				}
			}
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// Here an undefined tag matches nothing and gives an empty array, whereas Unity throws
			// for a tag that is not defined.
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject g in EngineHost.s_gameObjects.ToArray())
			{
				if (g.m_tag == tag && g.activeInHierarchy)
				{
					list.Add(g);
				}
			}
			return list.ToArray();
		}
	}

	/// <summary>Base of everything attached to a GameObject.</summary>
	public class Component : Object
	{
		internal GameObject m_gameObject;
		internal bool m_awoken;
		internal bool m_enabledCalled;
		internal bool m_started;

		internal override string GetName() { return m_gameObject != null ? m_gameObject.m_name : m_name; }

		internal override void SetName(string value)
		{
			if (m_gameObject != null)
			{
				m_gameObject.m_name = value;
			}
			else
			{
				m_name = value;
			}
		}

		/// <summary>Enabled state for the frame loop (non-behaviour components are always enabled).</summary>
		internal virtual bool isEnabledFlag { get { return true; } }

		public GameObject gameObject { get { return m_gameObject; } }

		public Transform transform { get { return m_gameObject.m_transform; } }

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }

		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }

		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
	}

	/// <summary>A component that can be enabled and disabled.</summary>
	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		internal override bool isEnabledFlag { get { return m_enabled; } }

		/// <summary>Enabling or disabling runs OnEnable/OnDisable on a live active object.</summary>
		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value)
				{
					return;
				}
				m_enabled = value;
				if (m_gameObject != null && m_awoken && m_gameObject.activeInHierarchy && !m_destroyed)
				{
					if (value)
					{
						EngineHost.Enable(this);
					}
					else
					{
						EngineHost.Disable(this);
					}
				}
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}

	/// <summary>Base of the game's scripts: messages and coroutines.</summary>
	public class MonoBehaviour : Behaviour
	{
		/// <summary>Starts a coroutine; its first step runs inside this call.</summary>
		public Coroutine StartCoroutine(IEnumerator routine) { return EngineHost.StartCoroutine(this, routine); }

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
			{
				routine.Stop();
			}
		}
	}

	/// <summary>Position, rotation and scale of a GameObject, and its place in the hierarchy.</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform m_parent;
		internal List<Transform> m_children = new List<Transform>();
		internal Vector3 m_localPosition = Vector3.zero;
		internal Quaternion m_localRotation = Quaternion.identity;
		internal Vector3 m_localScale = Vector3.one;

		/// <summary>Hands the hierarchy and local values over to another transform (used to turn a Transform into a RectTransform).</summary>
		internal void MoveTo(Transform other)
		{
			GameObject go = m_gameObject;
			other.m_gameObject = go;
			other.m_parent = m_parent;
			other.m_localPosition = m_localPosition;
			other.m_localRotation = m_localRotation;
			other.m_localScale = m_localScale;
			other.m_children = m_children;
			foreach (Transform c in other.m_children)
			{
				c.m_parent = other;
			}
			if (m_parent != null)
			{
				m_parent.m_children[m_parent.m_children.IndexOf(this)] = other;
			}
			go.m_components[go.m_components.IndexOf(this)] = other;
			go.m_transform = other;
			m_children = new List<Transform>();
			m_parent = null;
			m_destroyed = true;
		}

		public Transform parent
		{
			get { return m_parent; }
			set { SetParent(value, true); }
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_parent != null)
				{
					t = t.m_parent;
				}
				return t;
			}
		}

		public int childCount { get { return m_children.Count; } }

		/// <summary>
		/// Here an index out of range throws the list's ArgumentOutOfRangeException. Unity throws
		/// its own UnityException instead.
		/// </summary>
		public Transform GetChild(int index) { return m_children[index]; }

		public IEnumerator GetEnumerator() { return m_children.ToArray().GetEnumerator(); }

		/// <summary>Finds a direct child by name, or a descendant by path "a/b".</summary>
		public Transform Find(string name)
		{
			Transform t = this;
			foreach (string part in name.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in t.m_children)
				{
					if (c.m_gameObject.m_name == part)
					{
						found = c;
						break;
					}
				}
				if (found == null)
				{
					return null;
				}
				t = found;
			}
			return t;
		}

		public void SetParent(Transform parent) { SetParent(parent, true); }

		/// <summary>Moves under a new parent, keeping the world position/rotation/scale when worldPositionStays.</summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_parent)
			{
				return;
			}
			Vector3 pos = position;
			Quaternion rot = rotation;
			Vector3 scale = lossyScale;
			bool wasActive = m_gameObject.activeInHierarchy;
			if (m_parent != null)
			{
				m_parent.m_children.Remove(this);
			}
			m_parent = parent;
			if (parent != null)
			{
				parent.m_children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				Vector3 ps = parent != null ? parent.lossyScale : Vector3.one;
				m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
			}
			bool isActive = m_gameObject.activeInHierarchy;
			if (isActive && !wasActive)
			{
				EngineHost.Activate(m_gameObject);
			}
			else if (wasActive && !isActive)
			{
				EngineHost.Deactivate(m_gameObject);
			}
		}

		private static float Div(float a, float b) { return b == 0f ? a : a / b; }

		public Vector3 localPosition
		{
			get { return m_localPosition; }
			set { m_localPosition = value; }
		}

		public Quaternion localRotation
		{
			get { return m_localRotation; }
			set { m_localRotation = value; }
		}

		public Vector3 localScale
		{
			get { return m_localScale; }
			set { m_localScale = value; }
		}

		public Vector3 position
		{
			get { return m_parent != null ? m_parent.TransformPoint(m_localPosition) : m_localPosition; }
			set { m_localPosition = m_parent != null ? m_parent.InverseTransformPoint(value) : value; }
		}

		public Quaternion rotation
		{
			get { return m_parent != null ? m_parent.rotation * m_localRotation : m_localRotation; }
			set { m_localRotation = m_parent != null ? Quaternion.Inverse(m_parent.rotation) * value : value; }
		}

		public Vector3 eulerAngles
		{
			get { return rotation.eulerAngles; }
			set { rotation = Quaternion.Euler(value); }
		}

		public Vector3 localEulerAngles
		{
			get { return m_localRotation.eulerAngles; }
			set { m_localRotation = Quaternion.Euler(value); }
		}

		public Vector3 lossyScale
		{
			get { return m_parent != null ? Vector3.Scale(m_parent.lossyScale, m_localScale) : m_localScale; }
		}

		public Vector3 TransformPoint(Vector3 position)
		{
			Vector3 v = m_localRotation * Vector3.Scale(m_localScale, position) + m_localPosition;
			return m_parent != null ? m_parent.TransformPoint(v) : v;
		}

		public Vector3 InverseTransformPoint(Vector3 position)
		{
			Vector3 v = m_parent != null ? m_parent.InverseTransformPoint(position) : position;
			v = Quaternion.Inverse(m_localRotation) * (v - m_localPosition);
			return new Vector3(Div0(v.x, m_localScale.x), Div0(v.y, m_localScale.y), Div0(v.z, m_localScale.z));
		}

		private static float Div0(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(float xAngle, float yAngle, float zAngle) { m_localRotation = m_localRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
	}

	/// <summary>Transform of a UI element: anchors and size (no layout engine).</summary>
	public sealed class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 sizeDelta = new Vector2(100f, 100f);

		/// <summary>Position of the pivot relative to the anchors (taken as the local x/y).</summary>
		public Vector2 anchoredPosition
		{
			get { return new Vector2(m_localPosition.x, m_localPosition.y); }
			set { m_localPosition = new Vector3(value.x, value.y, m_localPosition.z); }
		}
	}

	/// <summary>Makes a private field serialized.</summary>
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : System.Attribute { }

	/// <summary>Inspector spacing (no effect).</summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute
	{
		public readonly float height;

		public SpaceAttribute() { height = 8f; }
	}

	/// <summary>Base of inspector attributes.</summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : System.Attribute { }

	/// <summary>AddComponent adds these component types first when missing.</summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : System.Attribute
	{
		public Type m_Type0;

		/// <summary>
		/// This stub takes one required type per attribute. Unity's attribute also has constructors
		/// that take two or three types.
		/// </summary>
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
	}

	/// <summary>One component of this type per object (not enforced).</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DisallowMultipleComponent : System.Attribute { }
}
