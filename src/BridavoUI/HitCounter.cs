using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Combo counter of a turn: each enemy hit adds one, and the count is reset at the start and
	/// end of every turn. The counter in the battle HUD shows the count while it is above 0.
	/// </summary>
	public class HitCounter : MonoBehaviour
	{
		private static int s_count = 0;
		private static HitCounter s_instance = null;

		/// <summary>
		/// Text that shows the count; empty while the count is 0.
		/// </summary>
		[SerializeField]
		private Text m_text = null;

		/// <summary>
		/// Format of the shown count ({0} is the count).
		/// </summary>
		[SerializeField]
		private string m_format = "{0} Hit";

		/// <summary>
		/// Hits counted in this turn.
		/// </summary>
		public static int count
		{
			get { return s_count; }
		}

		/// <summary>
		/// Counts one hit.
		/// </summary>
		public static void AddCount()
		{
			s_count++;
			UpdateView();
		}

		/// <summary>
		/// Sets the count back to 0.
		/// </summary>
		public static void ResetCount()
		{
			s_count = 0;
			UpdateView();
		}

		private static void UpdateView()
		{
			if (s_instance != null)
			{
				s_instance.Show();
			}
		}

		void Awake()
		{
			s_instance = this;
			Show();
		}

		void OnDestroy()
		{
			if (object.ReferenceEquals(s_instance, this))
			{
				s_instance = null;
			}
		}

		private void Show()
		{
			if (m_text == null)
			{
				return;
			}
			m_text.text = (s_count > 0) ? string.Format(m_format, s_count) : string.Empty;
		}
	}
}
