using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelmeRa
{
	/// <summary>
	/// Choice row of NovelEngine's select menu: shows the choice's text, keeps its label and raises
	/// onClick with itself when tapped.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class TalkItem : MonoBehaviour
	{
		/// <summary>
		/// Event raised with the tapped row.
		/// </summary>
		[System.Serializable]
		public class Callback : UnityEvent<TalkItem> { }

		/// <summary>
		/// Text that shows the choice.
		/// </summary>
		[SerializeField]
		private Text m_text = null;

		/// <summary>
		/// Text that shows the choice.
		/// </summary>
		public Text text
		{
			get { return m_text; }
		}

		/// <summary>
		/// Label set to true in the script's flags when this choice is taken.
		/// </summary>
		public string label { get; set; }

		/// <summary>
		/// Raised with this row when it is tapped.
		/// </summary>
		public Callback onClick = new Callback();

		void Awake()
		{
			GetComponent<Button>().onClick.AddListener(OnClick);
		}

		/// <summary>
		/// Raised by the row's Button.
		/// </summary>
		private void OnClick()
		{
			onClick.Invoke(this);
		}
	}
}
