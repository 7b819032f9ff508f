// Stand-in for UnityEngine's state-only components: AudioSource, AudioMixer (UnityEngine.Audio), Animator, Renderer, SpriteRenderer, ParticleSystem, Mesh, MeshFilter, SortingLayer, Canvas.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Keeps the clip and the playing state; plays nothing.</summary>
	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		private bool m_playing;

		public void Play()
		{
			m_playing = true;
		}

		public void Stop() { m_playing = false; }

	}

	/// <summary>Keeps the parameters the scripts set; plays nothing.</summary>
	public sealed class Animator : Behaviour
	{
		private Dictionary<string, object> m_params = new Dictionary<string, object>();

		public void SetBool(string name, bool value) { m_params[name] = value; }

		public bool GetBool(string name) { object v; return m_params.TryGetValue(name, out v) && v is bool && (bool)v; }

		public void SetInteger(string name, int value) { m_params[name] = value; }

	}

	/// <summary>Base of renderers: sorting.</summary>
	public class Renderer : Component
	{
		public int sortingLayerID;
		public int sortingOrder;
	}

	/// <summary>Draws nothing; keeps sprite, color and flipX.</summary>
	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
		public bool flipX;
	}

	/// <summary>Sorting layers by name (ids handed out on first use; "Default" is 0).</summary>
	public struct SortingLayer
	{
		private static List<string> s_names = new List<string> { "Default" };

		public static int NameToID(string name)
		{
			int i = s_names.IndexOf(name);
			if (i < 0)
			{
				s_names.Add(name);
				i = s_names.Count - 1;
			}
			return i;
		}
	}

	/// <summary>Emits nothing; keeps the main module values.</summary>
	public sealed class ParticleSystem : Component
	{
		private float m_startSizeMultiplier = 1f;

		/// <summary>Proxy to the system's main settings, as in Unity.</summary>
		public struct MainModule
		{
			private ParticleSystem m_system;

			internal MainModule(ParticleSystem system) { m_system = system; }

			public float startSizeMultiplier
			{
				get { return m_system.m_startSizeMultiplier; }
				set { m_system.m_startSizeMultiplier = value; }
			}
		}

		public MainModule main { get { return new MainModule(this); } }
	}

	/// <summary>Topology of mesh indices.</summary>
	public enum MeshTopology
	{
		Lines = 3,
		LineStrip = 4
	}

	/// <summary>Keeps vertices and indices; draws nothing.</summary>
	public sealed class Mesh : Object
	{
		private int[] m_indices = new int[0];
		private MeshTopology m_topology;

		public Vector3[] vertices = new Vector3[0];

		public void SetIndices(int[] indices, MeshTopology topology, int submesh)
		{
			m_indices = indices;
			m_topology = topology;
		}
	}

	/// <summary>Holds a mesh.</summary>
	public sealed class MeshFilter : Component
	{
		public Mesh sharedMesh;
	}

	/// <summary>Root of a UI; draws nothing.</summary>
	public sealed class Canvas : Behaviour
	{
		public Camera worldCamera;
		public int sortingOrder;
	}
}

namespace UnityEngine.Audio
{
	/// <summary>Keeps the exposed float parameters the scripts set.</summary>
	public class AudioMixer : Object
	{
		private Dictionary<string, float> m_values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			m_values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value) { return m_values.TryGetValue(name, out value); }
	}
}
