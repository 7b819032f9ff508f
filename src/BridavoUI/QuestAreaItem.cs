using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Row of the quest area list (and of the quest name list): shows a name and calls back with
	/// itself when tapped.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class QuestAreaItem : MonoBehaviour
	{
		/// <summary>
		/// Text that shows the name.
		/// </summary>
		[SerializeField]
		private Text m_text = null;

		private string m_areaName = string.Empty;

		/// <summary>
		/// Called with this row when it is tapped.
		/// </summary>
		public UnityAction<QuestAreaItem> onClickCallback { get; set; }

		/// <summary>
		/// Area (or quest) name shown on the row.
		/// </summary>
		public string areaName
		{
			get { return m_areaName; }
			set
			{
				m_areaName = value;
				if (m_text != null)
				{
					m_text.text = value;
				}
			}
		}

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Raised by the row's Button.
		/// </summary>
		private void OnClick()
		{
			if (onClickCallback != null)
			{
				onClickCallback(this);
			}
		}
	}
}
