// Stand-in for UnityEngine.Resources, TextAsset, Sprite, AudioClip, Texture/Texture2D and WWW (local files only).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>A text file of the Resources folder.</summary>
	public class TextAsset : Object
	{
		internal byte[] m_bytes = new byte[0];

		public TextAsset() { }

		/// <summary>The file as UTF-8 text without a BOM.</summary>
		public string text { get { return Resources.DecodeText(m_bytes); } }

		public byte[] bytes { get { return m_bytes; } }

		public override string ToString() { return text; }
	}

	/// <summary>A blank texture (no art in the stand-in).</summary>
	public class Texture2D : Object
	{
	}

	/// <summary>A blank sprite named after its path (no art in the stand-in).</summary>
	public class Sprite : Object
	{
	}

	/// <summary>A silent clip named after its path.</summary>
	public class AudioClip : Object
	{
	}

	/// <summary>Loads from the output's Resources/ folder (TextAsset), the host's prefabs (GameObject) or blank placeholders (Sprite, AudioClip, Texture2D).</summary>
	public static class Resources
	{
		private static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
		private static List<KeyValuePair<string, Func<string, GameObject>>> s_prefixes = new List<KeyValuePair<string, Func<string, GameObject>>>();
		private static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		/// <summary>Host hook: registers the prefab returned for an exact Resources path.</summary>
		public static void RegisterPrefab(string path, GameObject prefab) { s_prefabs[path] = prefab; }

		/// <summary>Host hook: registers a factory asked for any path starting with the prefix (the result is cached per path; null = none).</summary>
		public static void RegisterPrefabPrefix(string prefix, Func<string, GameObject> factory) { s_prefixes.Add(new KeyValuePair<string, Func<string, GameObject>>(prefix, factory)); }

		private static string Root { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>Loads the asset of the type at the path (no extension), or null.</summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (path == null)
			{
				return null;
			}
			Type type = systemTypeInstance;
			if (type.IsAssignableFrom(typeof(GameObject)))
			{
				GameObject go = FindPrefab(path);
				if (go != null || type == typeof(GameObject))
				{
					return go;
				}
			}
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				TextAsset ta = LoadText(path);
				if (ta != null || type == typeof(TextAsset))
				{
					return ta;
				}
			}
			if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(Texture2D))
			{
				string key = type.Name + ":" + path;
				Object o;
				if (!s_cache.TryGetValue(key, out o) || o == null)
				{
					o = (Object)Activator.CreateInstance(type, true);
					o.m_name = Path.GetFileName(path);
					s_cache[key] = o;
				}
				return o;
			}
			return null;
		}

		/// <summary>All assets of the type in a folder (TextAssets: files of the folder; GameObjects: exactly registered prefabs under it).</summary>
		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> list = new List<T>();
			string folder = path.TrimEnd('/');
			if (typeof(T).IsAssignableFrom(typeof(TextAsset)))
			{
				string dir = Path.Combine(Root, folder);
				if (Directory.Exists(dir))
				{
					List<string> files = new List<string>(Directory.GetFiles(dir, "*", SearchOption.AllDirectories));
					files.Sort(StringComparer.Ordinal);
					foreach (string f in files)
					{
						if (!f.EndsWith(".meta"))
						{
							list.Add((T)(Object)MakeText(f));
						}
					}
				}
			}
			if (typeof(T).IsAssignableFrom(typeof(GameObject)))
			{
				foreach (KeyValuePair<string, GameObject> p in s_prefabs)
				{
					if (p.Key.StartsWith(folder + "/") && p.Value != null)
					{
						list.Add((T)(Object)p.Value);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>Forgets a cached placeholder.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (KeyValuePair<string, Object> p in new List<KeyValuePair<string, Object>>(s_cache))
			{
				if (ReferenceEquals(p.Value, assetToUnload))
				{
					s_cache.Remove(p.Key);
				}
			}
		}

		private static GameObject FindPrefab(string path)
		{
			GameObject go;
			if (s_prefabs.TryGetValue(path, out go))
			{
				return go;
			}
			foreach (KeyValuePair<string, Func<string, GameObject>> p in s_prefixes)
			{
				if (path.StartsWith(p.Key))
				{
					go = p.Value(path);
					if (go != null)
					{
						s_prefabs[path] = go;
						return go;
					}
				}
			}
			return null;
		}

		private static TextAsset LoadText(string path)
		{
			string file = Path.Combine(Root, path);
			string dir = Path.GetDirectoryName(file);
			string name = Path.GetFileName(file);
			if (!Directory.Exists(dir))
			{
				return null;
			}
			List<string> files = new List<string>(Directory.GetFiles(dir));
			files.Sort(StringComparer.Ordinal);
			foreach (string f in files)
			{
				string fn = Path.GetFileName(f);
				if (!fn.EndsWith(".meta") && (fn == name || Path.GetFileNameWithoutExtension(fn) == name))
				{
					return MakeText(f);
				}
			}
			return null;
		}

		private static TextAsset MakeText(string file)
		{
			TextAsset ta = new TextAsset();
			ta.m_bytes = File.ReadAllBytes(file);
			ta.m_name = Path.GetFileNameWithoutExtension(file);
			return ta;
		}

		/// <summary>UTF-8 text without a BOM.</summary>
		internal static string DecodeText(byte[] bytes)
		{
			string s = Encoding.UTF8.GetString(bytes);
			return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
		}

		internal static void ResetState()
		{
			s_prefabs.Clear();
			s_prefixes.Clear();
			s_cache.Clear();
		}
	}

	/// <summary>Reads a local file (file:// URL or a path) at once; there is no network.</summary>
	public class WWW : IDisposable
	{
		private byte[] m_bytes = new byte[0];

		public WWW(string url)
		{
			try
			{
				string path = url;
				if (url.StartsWith("file://"))
				{
					path = Uri.UnescapeDataString(url.Substring(7));
				}
				else if (url.Contains("://"))
				{
					throw new IOException("Cannot connect to destination host");
				}
				m_bytes = File.ReadAllBytes(path);
			}
			catch (Exception e)
			{
				Debug.LogWarning("WWW " + url + ": " + e.Message);
			}
		}

		public string text { get { return Resources.DecodeText(m_bytes); } }

		public void Dispose() { }
	}
}
