using UnityEngine;
using UnityEngine.Events;

namespace Bridavo.Host
{
	/// <summary>
	/// Stands in for an animation clip's event: calls the action once, the clip's time after the object is enabled, or
	/// (with an animator and a bool parameter) the clip's time after that parameter turns true.
	/// </summary>
	public class ClipEvent : MonoBehaviour
	{
		/// <summary>Length of the clip in seconds.</summary>
		public float time = 1f;
		/// <summary>The event the clip raises (a method-group delegate, so a prefab clone re-binds it).</summary>
		public UnityAction action;
		/// <summary>Optional: the animator whose bool parameter starts the clip.</summary>
		public Animator animator;
		/// <summary>Optional: the bool parameter that starts the clip.</summary>
		public string parameter;

		private float m_elapsed;
		private bool m_done;

		void OnEnable()
		{
			m_elapsed = 0f;
			m_done = false;
		}

		void Update()
		{
			if (animator != null && !animator.GetBool(parameter))
			{
				m_elapsed = 0f;
				m_done = false;
				return;
			}
			m_elapsed += Time.deltaTime;
			if (!m_done && m_elapsed >= time)
			{
				m_done = true;
				if (action != null)
				{
					action();
				}
			}
		}

		/// <summary>Adds a ClipEvent to go that raises action time seconds after go is enabled.</summary>
		public static ClipEvent Add(GameObject go, float time, UnityAction action)
		{
			ClipEvent e = go.AddComponent<ClipEvent>();
			e.time = time;
			e.action = action;
			return e;
		}

		/// <summary>Adds a ClipEvent to go that raises action time seconds after the animator's bool turns true.</summary>
		public static ClipEvent Add(GameObject go, float time, UnityAction action, Animator animator, string parameter)
		{
			ClipEvent e = Add(go, time, action);
			e.animator = animator;
			e.parameter = parameter;
			return e;
		}
	}
}
