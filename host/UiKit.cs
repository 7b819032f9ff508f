#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Bridavo.Host
{
	/// <summary>
	/// Small helpers that build what a scene or prefab file would hold: child objects with a Text, Button or
	/// Image, fields set by name, and blank placeholders for the serialized references that only show something.
	/// </summary>
	public static class UiKit
	{
		/// <summary>Prefabs handed to serialized prefab fields by field name (e.g. m_dialogPrefab).</summary>
		private static Dictionary<string, GameObject> s_prefabsByField = new Dictionary<string, GameObject>();

		/// <summary>Length given to unwired Sprite/AudioClip arrays (indexed by attribute, digit, BGM...).</summary>
		private const int ASSET_ARRAY_LENGTH = 10;

		/// <summary>Registers the prefab given to every unwired serialized GameObject field of that name.</summary>
		public static void PrefabForField(string fieldName, GameObject prefab)
		{
			s_prefabsByField[fieldName] = prefab;
		}

		/// <summary>A new root that is not live: a prefab (prefab true) or an inactive scene object.</summary>
		public static GameObject Root(string name, bool prefab)
		{
			GameObject go;
			if (prefab)
			{
				go = EngineHost.CreatePrefab(name);
			}
			else
			{
				go = new GameObject(name);
				go.SetActive(false);
			}
			go.AddComponent<RectTransform>();
			return go;
		}

		/// <summary>A child object with a RectTransform.</summary>
		public static GameObject Child(Transform parent, string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<RectTransform>();
			go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>A child with a component of type T.</summary>
		public static T Child<T>(Transform parent, string name) where T : Component
		{
			return Child(parent, name).AddComponent<T>();
		}

		/// <summary>A child Text.</summary>
		public static Text Text(Transform parent, string name, string text)
		{
			Text t = Child<Text>(parent, name);
			t.text = text;
			return t;
		}

		/// <summary>A child Image.</summary>
		public static Image Image(Transform parent, string name)
		{
			return Child<Image>(parent, name);
		}

		/// <summary>A child Button (with an Image) whose onClick calls the action.</summary>
		public static Button Button(Transform parent, string name, UnityAction onClick)
		{
			GameObject go = Child(parent, name);
			go.AddComponent<Image>();
			Button b = go.AddComponent<Button>();
			if (onClick != null)
			{
				b.onClick.AddListener(onClick);
			}
			return b;
		}

		/// <summary>
		/// One Button per public parameterless method "On..." declared on the component's class, each calling that
		/// method through a method-group delegate (re-bound to the clone when the prefab is instantiated); OnClick
		/// becomes a Button on the object itself. Then the value listeners (see Listen).
		/// </summary>
		public static void MethodButtons(Component c)
		{
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				if (m.Name.StartsWith("On") && m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.IsSpecialName)
				{
					UnityAction call = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, m);
					if (m.Name == "OnClick" && c.GetComponent<Button>() == null)
					{
						// A click on the whole object (an overlay or a view).
						c.gameObject.AddComponent<Button>().onClick.AddListener(call);
						continue;
					}
					Button(c.transform, m.Name, call);
				}
			}
			Listen(c);
		}

		/// <summary>
		/// Adds the listeners an inspector would: a public method On{ValueChange,EndEdit,EditEnd}_&lt;Name&gt; listens to
		/// the serialized control (InputField, Toggle, Slider, Dropdown) whose field name holds &lt;Name&gt;
		/// (onEndEdit for EndEdit/EditEnd, else onValueChanged), through a method-group delegate.
		/// </summary>
		public static void Listen(Component c)
		{
			foreach (MethodInfo m in c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
			{
				int bar = m.Name.IndexOf('_');
				string kind = bar > 0 ? m.Name.Substring(0, bar) : "";
				if ((kind != "OnValueChange" && kind != "OnEndEdit" && kind != "OnEditEnd") || m.GetParameters().Length > 1)
				{
					continue;
				}
				Component control = Control(c, m.Name.Substring(bar + 1).Replace("_", "").ToLowerInvariant());
				if (control == null)
				{
					continue;
				}
				PropertyInfo prop = control.GetType().GetProperty(kind == "OnValueChange" ? "onValueChanged" : "onEndEdit");
				if (prop == null)
				{
					continue;
				}
				object ev = prop.GetValue(control);
				MethodInfo add = ev.GetType().GetMethod("AddListener");
				Type action = add.GetParameters()[0].ParameterType;
				Type arg = action.GetGenericArguments()[0];
				if (m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType == arg)
				{
					add.Invoke(ev, new object[] { Delegate.CreateDelegate(action, c, m) });
				}
				else if (m.GetParameters().Length == 0)
				{
					EventRelay relay = control.gameObject.AddComponent<EventRelay>();
					relay.target = c;
					relay.method = m.Name;
					string name = arg == typeof(string) ? "RelayString" : arg == typeof(bool) ? "RelayBool" : arg == typeof(float) ? "RelayFloat" : "RelayInt";
					add.Invoke(ev, new object[] { Delegate.CreateDelegate(action, relay, name) });
				}
			}
		}

		/// <summary>The control held by the serialized field of c whose name is (else contains) the key.</summary>
		private static Component Control(Component c, string key)
		{
			Component best = null;
			for (Type t = c.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					Component control = f.GetValue(c) as Component;
					if (!(control is InputField || control is Toggle || control is Slider || control is Dropdown))
					{
						continue;
					}
					string n = f.Name.Replace("m_", "").Replace("_", "").ToLowerInvariant();
					if (n == key)
					{
						return control;
					}
					if (best == null && n.Contains(key))
					{
						best = control;
					}
				}
			}
			return best;
		}

		/// <summary>Sets a field (private and base-class fields included) by name.</summary>
		public static void Set(object target, string field, object value)
		{
			FieldInfo f = FindField(target.GetType(), field);
			if (f == null)
			{
				throw new MissingFieldException(target.GetType().Name, field);
			}
			f.SetValue(target, value);
		}

		/// <summary>Reads a field (private and base-class fields included) by name.</summary>
		public static object Get(object target, string field)
		{
			FieldInfo f = FindField(target.GetType(), field);
			return f == null ? null : f.GetValue(target);
		}

		private static FieldInfo FindField(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (f != null)
				{
					return f;
				}
			}
			return null;
		}

		/// <summary>
		/// Gives every serialized reference of c that is still empty a blank placeholder: Text, Image, Slider, Toggle,
		/// InputField, Dropdown, Button and Transform children named after the field, blank GameObject children
		/// (inactive for "...Temp" templates), prefabs registered by field name, placeholder Sprites and AudioClips,
		/// AudioSources, and UI helper components of the project (wired the same way). overrides: pairs of field
		/// name and value; an int value for an array field is the length to fill.
		/// </summary>
		public static void Wire(Component c, params object[] overrides)
		{
			Dictionary<string, object> given = new Dictionary<string, object>();
			for (int i = 0; i + 1 < overrides.Length; i += 2)
			{
				given[(string)overrides[i]] = overrides[i + 1];
			}
			WireObject(c, c.transform, "", given, 0);
		}

		private static void WireObject(object target, Transform parent, string prefix, Dictionary<string, object> given, int depth)
		{
			for (Type t = target.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null))
					{
						continue;
					}
					string name = prefix + (f.Name.StartsWith("m_") ? f.Name.Substring(2) : f.Name);
					object value = f.GetValue(target);
					object over;
					if (given.TryGetValue(f.Name, out over) && !(over is int && f.FieldType != typeof(int)))
					{
						f.SetValue(target, over);
						continue;
					}
					if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
					{
						IList list = value as IList;
						if (over is int && (list == null || list.Count == 0))
						{
							list = (IList)Activator.CreateInstance(f.FieldType);
							for (int i = 0; i < (int)over; i++)
							{
								list.Add(Make(f.FieldType.GetGenericArguments()[0], f.Name, name + i, parent, depth));
							}
							f.SetValue(target, list);
						}
						continue;
					}
					if (f.FieldType.IsArray)
					{
						Array a = value as Array;
						if (a != null && a.Length > 0)
						{
							continue;
						}
						Type e = f.FieldType.GetElementType();
						int n = over is int ? (int)over : (typeof(Sprite) == e || typeof(AudioClip) == e ? ASSET_ARRAY_LENGTH : 0);
						if (n == 0)
						{
							continue;
						}
						Array arr = Array.CreateInstance(e, n);
						for (int i = 0; i < n; i++)
						{
							arr.SetValue(Make(e, f.Name, name + i, parent, depth), i);
						}
						f.SetValue(target, arr);
						continue;
					}
					if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType))
					{
						if ((UnityEngine.Object)value == null)
						{
							object made = Make(f.FieldType, f.Name, name, parent, depth);
							if (made != null)
							{
								f.SetValue(target, made);
							}
						}
						continue;
					}
					if (value != null && depth < 2 && f.FieldType.IsValueType && !f.FieldType.IsPrimitive && !f.FieldType.IsEnum
						&& f.FieldType.Assembly != typeof(GameObject).Assembly && (f.FieldType.Attributes & TypeAttributes.Serializable) != 0)
					{
						// A [Serializable] struct: wire a boxed copy and store it back.
						WireObject(value, parent, name + ".", given, depth + 1);
						f.SetValue(target, value);
						continue;
					}
					if (value != null && depth < 2 && f.FieldType.IsClass && f.FieldType != typeof(string) && (f.FieldType.Attributes & TypeAttributes.Serializable) != 0
						&& !typeof(IList).IsAssignableFrom(f.FieldType) && !typeof(UnityEventBase).IsAssignableFrom(f.FieldType)
						&& !typeof(Delegate).IsAssignableFrom(f.FieldType))
					{
						WireObject(value, parent, name + ".", given, depth + 1);
					}
				}
			}
		}

		/// <summary>The placeholder for one reference of type t (null when none fits).</summary>
		private static object Make(Type t, string fieldName, string name, Transform parent, int depth)
		{
			if (t == typeof(GameObject))
			{
				GameObject prefab;
				if (fieldName.ToLowerInvariant().Contains("prefab"))
				{
					return s_prefabsByField.TryGetValue(fieldName, out prefab) ? prefab : null;
				}
				GameObject go = Child(parent, name);
				if (fieldName.EndsWith("Temp"))
				{
					go.AddComponent<Text>();
					go.SetActive(false);
				}
				return go;
			}
			if (t == typeof(Transform) || t == typeof(RectTransform))
			{
				return Child(parent, name).transform;
			}
			if (t == typeof(Sprite) || t == typeof(AudioClip) || t == typeof(Texture2D))
			{
				return Resources.Load(name, t);
			}
			if (!typeof(Component).IsAssignableFrom(t))
			{
				if (t.IsAbstract || t.IsPrimitive || t == typeof(string))
				{
					return null;
				}
				object made;
				try
				{
					made = Activator.CreateInstance(t, true);
				}
				catch (Exception)
				{
					return null;
				}
				if ((t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(UnityEngine.Object).IsAssignableFrom(t) && depth < 2)
				{
					WireObject(made, parent, name + ".", new Dictionary<string, object>(), depth + 1);
				}
				return made;
			}
			if (t.IsAbstract || t.IsInterface || typeof(Camera) == t || typeof(Rigidbody2D) == t || typeof(Collider2D).IsAssignableFrom(t))
			{
				return null;
			}
			bool uiHelper = t.Namespace == "UnityEngine.UI" || t == typeof(AudioSource) || t == typeof(Animator) || t == typeof(SpriteRenderer) || t == typeof(Canvas)
				|| t.Namespace == "MelmeRa.BridavoUI" || t.Namespace == "MelmeRa.UserLevelEditor";
			bool project = t.Assembly != typeof(GameObject).Assembly;
			if (!uiHelper || (project && depth >= 2) || depth >= 3 || IsSingleton(t))
			{
				return null;
			}
			Component c = Child(parent, name).AddComponent(t);
			if (project)
			{
				WireObject(c, c.transform, "", new Dictionary<string, object>(), depth + 1);
				Listen(c);
			}
			return c;
		}

		/// <summary>Gives the dropdown these options when it has none.</summary>
		public static void Options(Dropdown d, params string[] texts)
		{
			if (d.options.Count > 0)
			{
				return;
			}
			foreach (string text in texts)
			{
				d.options.Add(new Dropdown.OptionData { text = text });
			}
		}

		private static bool IsSingleton(Type t)
		{
			for (; t != null; t = t.BaseType)
			{
				if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(SingletonMonoBehaviour<>))
				{
					return true;
				}
			}
			return false;
		}
	}
}
