// Stand-in for Unity's object cloning (Object.Instantiate) and the serializer's defaults for empty serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>Clones GameObject trees with their components' fields, remapping references inside the tree.</summary>
	internal static class Cloner
	{
		private const BindingFlags FIELDS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Clones an object (a GameObject or a Component clones the whole GameObject tree) and wakes the clone.</summary>
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject src = EngineHost.GameObjectOf(original);
			if (src == null)
			{
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				CopyFields(original, copy, map);
				copy.m_name = original.m_name + "(Clone)";
				return copy;
			}
			GameObject root = CloneTree(src, map);
			foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
			{
				if (pair.Key is Component)
				{
					CopyFields(pair.Key, pair.Value, map);
				}
			}
			root.m_name = src.m_name + "(Clone)";
			Transform t = root.m_transform;
			Transform st = src.m_transform;
			if (parent != null)
			{
				t.m_parent = parent;
				parent.m_children.Add(t);
			}
			if (position.HasValue)
			{
				t.position = position.Value;
				t.rotation = rotation.Value;
			}
			else if (parent == null || worldPositionStays)
			{
				t.position = st.position;
				t.rotation = st.rotation;
			}
			if (root.activeInHierarchy)
			{
				EngineHost.Activate(root);
			}
			return (Object)map[original];
		}

		/// <summary>Creates the clone GameObjects and components (constructors run, fields not yet copied).</summary>
		private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			GameObject go = new GameObject(src.m_name, false);
			go.m_activeSelf = src.m_activeSelf;
			go.m_tag = src.m_tag;
			go.m_layer = src.m_layer;
			map[src] = go;
			foreach (Component c in src.m_components)
			{
				if (c.m_destroyed)
				{
					continue;
				}
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.m_gameObject = go;
				go.m_components.Add(n);
				map[c] = n;
				if (c is Transform)
				{
					Transform st = (Transform)c;
					Transform nt = (Transform)n;
					go.m_transform = nt;
					nt.m_localPosition = st.m_localPosition;
					nt.m_localRotation = st.m_localRotation;
					nt.m_localScale = st.m_localScale;
				}
				if (c is Behaviour)
				{
					((Behaviour)n).m_enabled = ((Behaviour)c).m_enabled;
				}
			}
			foreach (Transform child in src.m_transform.m_children)
			{
				GameObject cc = CloneTree(child.m_gameObject, map);
				cc.m_transform.m_parent = go.m_transform;
				go.m_transform.m_children.Add(cc.m_transform);
			}
			return go;
		}

		/// <summary>A new instance of a [Serializable] type: its parameterless constructor runs when it has one.</summary>
		internal static object NewInstance(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				return Activator.CreateInstance(t, true);
			}
			return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		/// <summary>True for the core classes whose fields are identity or are set up by the cloner itself.</summary>
		private static bool IsCoreType(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(GameObject);
		}

		/// <summary>True for [Serializable] classes of the game or the stand-in (not the .NET library).</summary>
		internal static bool IsSerializableClass(Type t)
		{
			return (t.Attributes & TypeAttributes.Serializable) != 0 && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t)
				&& t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}

		/// <summary>True for [Serializable] structs of the game (not the engine's own value types).</summary>
		private static bool IsSerializableStruct(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && t.Assembly != typeof(Object).Assembly && IsSerializableClass(t);
		}

		private static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(FIELDS))
				{
					// Unity never serializes a dictionary: the clone keeps the one its constructor made.
					if (!f.IsLiteral && !f.IsInitOnly && !(f.GetValue(src) is IDictionary))
					{
						f.SetValue(dst, CopyValue(f.GetValue(src), map));
					}
				}
			}
		}

		private static object CopyValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || (v.GetType().IsValueType && !IsSerializableStruct(v.GetType())))
			{
				return v;
			}
			if (v.GetType().IsValueType)
			{
				// A [Serializable] struct of the game: a copy whose references are remapped like a class's.
				object s = NewInstance(v.GetType());
				CopyFields(v, s, map);
				return s;
			}
			object mapped;
			if (map.TryGetValue(v, out mapped))
			{
				return mapped;
			}
			if (v is Object)
			{
				return v;
			}
			if (v is Delegate)
			{
				return CopyDelegate((Delegate)v, map);
			}
			Type type = v.GetType();
			if (type.IsArray)
			{
				Array a = (Array)v;
				Array n = Array.CreateInstance(type.GetElementType(), a.Length);
				map[v] = n;
				for (int i = 0; i < a.Length; i++)
				{
					n.SetValue(CopyValue(a.GetValue(i), map), i);
				}
				return n;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList l = (IList)v;
				IList n = (IList)Activator.CreateInstance(type, l.Count);
				map[v] = n;
				foreach (object e in l)
				{
					n.Add(CopyValue(e, map));
				}
				return n;
			}
			// An event of the game's own (UnityEvent subclass) is the clone's own too, never shared with the original.
			if (IsSerializableClass(type) || v is Events.UnityEventBase)
			{
				object n = NewInstance(type);
				map[v] = n;
				CopyFields(v, n, map);
				return n;
			}
			return v;
		}

		/// <summary>Re-binds each delegate entry whose target is in the cloned tree to the clone's counterpart.</summary>
		private static Delegate CopyDelegate(Delegate d, Dictionary<object, object> map)
		{
			Delegate result = null;
			foreach (Delegate e in d.GetInvocationList())
			{
				object target;
				Delegate n = e;
				if (e.Target != null && map.TryGetValue(e.Target, out target) && target is Object)
				{
					n = Delegate.CreateDelegate(e.GetType(), target, e.Method);
				}
				result = Delegate.Combine(result, n);
			}
			return result;
		}

		/// <summary>Gives null serialized fields what Unity's loader gives: "", empty arrays and lists, new [Serializable] instances.</summary>
		internal static void FillSerializedDefaults(object obj)
		{
			FillSerializedDefaults(obj, new HashSet<Type>());
		}

		private static void FillSerializedDefaults(object obj, HashSet<Type> inProgress)
		{
			Type type = obj.GetType();
			if (!inProgress.Add(type))
			{
				return;
			}
			foreach (FieldInfo f in SerializedFields(type))
			{
				if (f.GetValue(obj) != null)
				{
					continue;
				}
				Type ft = f.FieldType;
				object v = null;
				if (ft == typeof(string))
				{
					v = "";
				}
				else if (ft.IsArray)
				{
					v = Array.CreateInstance(ft.GetElementType(), 0);
				}
				else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
				{
					v = Activator.CreateInstance(ft);
				}
				else if (IsSerializableClass(ft) && !ft.IsAbstract && !ft.IsValueType && !ft.ContainsGenericParameters && !inProgress.Contains(ft))
				{
					v = NewInstance(ft);
					FillSerializedDefaults(v, inProgress);
				}
				if (v != null)
				{
					f.SetValue(obj, v);
				}
			}
			inProgress.Remove(type);
		}

		/// <summary>Serialized fields of a type and its bases: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
		internal static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list = new List<FieldInfo>();
			List<Type> chain = new List<Type>();
			for (Type t = type; t != null && t != typeof(object) && !IsCoreType(t); t = t.BaseType)
			{
				chain.Insert(0, t);
			}
			foreach (Type t in chain)
			{
				foreach (FieldInfo f in t.GetFields(FIELDS))
				{
					if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized)
					{
						continue;
					}
					if (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
					{
						list.Add(f);
					}
				}
			}
			return list;
		}
	}
}
