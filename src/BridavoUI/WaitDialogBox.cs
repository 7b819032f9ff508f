/*
 * Wait dialog with a caption, a message and a log line. Start begins a spinner that rotates the
 * wait image by 5 degrees each frame until the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	public class WaitDialogBox : DialogBase
	{
		[SerializeField]
		private Text m_captionText;
		[SerializeField]
		private Text m_messageText;
		[SerializeField]
		private Text m_logText;
		[SerializeField]
		private			GameObject		m_waitImageObj;

		protected override void Start()
		{
			base.Start();

			this.StartCoroutine(WaitImageAnimation());
		}

		private IEnumerator WaitImageAnimation()
		{
			while (true)
			{
				// The rotation is a fixed 5 degrees per frame, so the speed depends on frame rate,
				// for example 300 degrees per second at 60 fps.
				m_waitImageObj.transform.Rotate(0f, 0f, 5f);

				yield return new WaitForEndOfFrame();
			}
		}
		public void Log(string log)
		{
			// Log writes to the Unity console and replaces the text, while the log property only
			// replaces the text.
			Debug.Log(log);
			m_logText.text	= log;
		}

		/// <summary>
		/// メッセージのフォントサイズ
		/// </summary>
		public	int	messageFontSize
		{
			set	{ m_messageText.fontSize = value; }
			get { return m_messageText.fontSize; }
		}
		
		public string caption
		{
			set { m_captionText.text = value; }
			get { return m_captionText.text; }
		}
		
		public string message
		{
			set { m_messageText.text = value; }
			get { return m_messageText.text; }
		}

		public string log
		{
			set { m_logText.text = value; }
			get { return m_logText.text; }
		}
	}
}
