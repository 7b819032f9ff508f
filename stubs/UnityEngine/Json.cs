// Stand-in for UnityEngine.JsonUtility, on System.Text.Json with Unity's rules (serialized fields only, lists replaced, enums as numbers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>JSON of the public and [SerializeField] fields of [Serializable] types; never properties.</summary>
	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					WriteObject(w, obj, 0);
				}
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

		/// <summary>Makes a new object (its constructor runs) and overwrites it from the JSON; invalid JSON throws.</summary>
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			return Overwrite(json, Cloner.NewInstance(type));
		}

		private static object Overwrite(string json, object obj)
		{
			JsonDocument doc;
			try
			{
				doc = JsonDocument.Parse(json);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
			using (doc)
			{
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
				{
					throw new ArgumentException("JSON must represent an object type.");
				}
				return ReadObject(doc.RootElement, obj);
			}
		}

		/// <summary>Types written as JSON objects: [Serializable] classes/structs of the game, and the engine's value types (Vector2, Color...).</summary>
		private static bool IsObjectType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsArray)
			{
				return false;
			}
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
			{
				return true;
			}
			return Cloner.IsSerializableClass(t);
		}

		private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

		private static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0]; }

		/// <summary>True for a field type Unity's serializer writes.</summary>
		private static bool Supported(Type t)
		{
			if (t.IsArray || IsList(t))
			{
				Type e = ElementType(t);
				return !e.IsArray && !IsList(e) && Supported(e);
			}
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsObjectType(t);
		}

		private static IEnumerable<FieldInfo> Fields(Type t)
		{
			if (t.IsValueType && t.Assembly == typeof(Object).Assembly)
			{
				return t.GetFields(BindingFlags.Instance | BindingFlags.Public);
			}
			return Cloner.SerializedFields(t);
		}

		private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				if (!Supported(f.FieldType))
				{
					continue;
				}
				w.WritePropertyName(f.Name);
				WriteValue(w, f.FieldType, f.GetValue(obj), depth + 1);
			}
			w.WriteEndObject();
		}

		private static void WriteValue(Utf8JsonWriter w, Type t, object v, int depth)
		{
			if (t == typeof(string))
			{
				w.WriteStringValue((string)v ?? "");
			}
			else if (t == typeof(bool))
			{
				w.WriteBooleanValue((bool)v);
			}
			else if (t == typeof(float))
			{
				w.WriteRawValue(((float)v).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (t == typeof(double))
			{
				w.WriteRawValue(((double)v).ToString("R", CultureInfo.InvariantCulture));
			}
			else if (t.IsEnum)
			{
				w.WriteRawValue(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture));
			}
			else if (t == typeof(char))
			{
				w.WriteNumberValue((int)(char)v);
			}
			else if (t.IsPrimitive)
			{
				w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture));
			}
			else if (typeof(Object).IsAssignableFrom(t))
			{
				w.WriteStartObject();
				w.WriteNumber("instanceID", v is Object && (Object)v != null ? ((Object)v).GetInstanceID() : 0);
				w.WriteEndObject();
			}
			else if (t.IsArray || IsList(t))
			{
				Type e = ElementType(t);
				w.WriteStartArray();
				if (v != null)
				{
					foreach (object item in (IEnumerable)v)
					{
						WriteValue(w, e, item, depth);
					}
				}
				w.WriteEndArray();
			}
			else
			{
				if (depth > 7)
				{
					// Unity's serialization depth limit
					w.WriteStartObject();
					w.WriteEndObject();
					return;
				}
				WriteObject(w, v ?? Cloner.NewInstance(t), depth);
			}
		}

		/// <summary>Sets the fields named in the JSON object; missing ones keep their values.</summary>
		private static object ReadObject(JsonElement e, object obj)
		{
			foreach (FieldInfo f in Fields(obj.GetType()))
			{
				JsonElement v;
				if (!Supported(f.FieldType) || !e.TryGetProperty(f.Name, out v))
				{
					continue;
				}
				object current = f.GetValue(obj);
				object value;
				if (TryRead(v, f.FieldType, current, out value))
				{
					f.SetValue(obj, value);
				}
			}
			return obj;
		}

		private static bool TryRead(JsonElement v, Type t, object current, out object value)
		{
			value = null;
			try
			{
				if (t == typeof(string))
				{
					if (v.ValueKind != JsonValueKind.String)
					{
						return false;
					}
					value = v.GetString();
					return true;
				}
				if (t == typeof(bool))
				{
					if (v.ValueKind != JsonValueKind.True && v.ValueKind != JsonValueKind.False)
					{
						return false;
					}
					value = v.GetBoolean();
					return true;
				}
				if (t.IsEnum)
				{
					if (v.ValueKind != JsonValueKind.Number)
					{
						return false;
					}
					value = Enum.ToObject(t, (long)v.GetDouble());
					return true;
				}
				if (t == typeof(float) || t == typeof(double) || t == typeof(decimal))
				{
					if (v.ValueKind != JsonValueKind.Number)
					{
						return false;
					}
					value = Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
					return true;
				}
				if (t.IsPrimitive)
				{
					if (v.ValueKind != JsonValueKind.Number)
					{
						return false;
					}
					decimal d;
					value = v.TryGetDecimal(out d) ? Convert.ChangeType(Math.Truncate(d), t, CultureInfo.InvariantCulture) : Convert.ChangeType(v.GetDouble(), t, CultureInfo.InvariantCulture);
					return true;
				}
				if (typeof(Object).IsAssignableFrom(t))
				{
					return false;
				}
				if (t.IsArray || IsList(t))
				{
					if (v.ValueKind != JsonValueKind.Array)
					{
						return false;
					}
					Type et = ElementType(t);
					IList list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
					foreach (JsonElement item in v.EnumerateArray())
					{
						object ev;
						if (!TryRead(item, et, null, out ev))
						{
							ev = et.IsValueType ? Activator.CreateInstance(et) : (et == typeof(string) ? "" : null);
						}
						list.Add(ev);
					}
					if (t.IsArray)
					{
						Array a = Array.CreateInstance(et, list.Count);
						list.CopyTo(a, 0);
						value = a;
					}
					else
					{
						value = list;
					}
					return true;
				}
				if (v.ValueKind != JsonValueKind.Object)
				{
					return false;
				}
				object target = current ?? Cloner.NewInstance(t);
				value = ReadObject(v, target);
				return true;
			}
			catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
			{
				return false;
			}
		}
	}
}
