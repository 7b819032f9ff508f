using System;
using UnityEngine;
using UnityEngine.UI;

namespace Bridavo.Host
{
	/// <summary>
	/// Registers every prefab the scripts load by Resources path or get through a serialized prefab field, as the
	/// game's Resources folder and prefab files would hold them.
	/// </summary>
	public static class Prefabs
	{
		/// <summary>Builds and registers all prefabs (the UI ones first: pages and game prefabs refer to them).</summary>
		public static void RegisterAll()
		{
			UiPrefabs.Register();
			PagePrefabs.Register();
			GamePrefabs.Register();
			EditorPrefabs.Register();
		}

		/// <summary>A prefab root with the component T, its references wired (see UiKit.Wire) and its On... buttons.</summary>
		public static T Make<T>(string name, params object[] overrides) where T : Component
		{
			return (T)Make(typeof(T), name, overrides);
		}

		/// <summary>A prefab root with the component type, its references wired and its On... buttons.</summary>
		public static Component Make(Type type, string name, params object[] overrides)
		{
			GameObject go = UiKit.Root(name, true);
			Component c = go.AddComponent(type);
			UiKit.Wire(c, overrides);
			UiKit.MethodButtons(c);
			return c;
		}

		/// <summary>A blank art-only prefab: an Image for Prefab/Image/..., else a SpriteRenderer.</summary>
		public static GameObject Blank(string path)
		{
			GameObject go = UiKit.Root(path.Substring(path.LastIndexOf('/') + 1), true);
			if (!path.StartsWith("Prefab/Image/"))
			{
				go.AddComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(path);
			}
			else
			{
				go.AddComponent<Image>().sprite = Resources.Load<Sprite>(path);
			}
			return go;
		}

		/// <summary>Registers the prefab under a Resources path and returns it.</summary>
		public static GameObject At(string path, GameObject prefab)
		{
			Resources.RegisterPrefab(path, prefab);
			return prefab;
		}
	}
}
