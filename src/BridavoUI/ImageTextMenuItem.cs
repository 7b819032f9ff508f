using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Menu row of an image and a text that carries a value of the caller's and calls back when
	/// tapped.
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class ImageTextMenuItem : MonoBehaviour
	{
		/// <summary>
		/// Text of the row.
		/// </summary>
		[SerializeField]
		private Text m_text = null;

		/// <summary>
		/// Text of the row.
		/// </summary>
		public Text text
		{
			get { return m_text; }
		}

		/// <summary>
		/// Value the caller keeps on the row.
		/// </summary>
		public object userData { get; set; }

		/// <summary>
		/// Adds a listener called when the row is tapped.
		/// </summary>
		public void AddItemClickListener(UnityAction action)
		{
			GetComponent<Button>().onClick.AddListener(action);
		}
	}
}
