/*
 * General message dialog with a caption, a message and up to two buttons. Their texts and
 * visibility are set through properties after the prefab is instantiated. A click plays the
 * button's sound and records the side in isLeftButton or isRightButton. It then invokes the single
 * onButtonClickCallback and closes the dialog, so the callback reads the flags to tell which
 * choice was made.
 */
using UnityEngine;
using UnityEngine.UI;

namespace	MelmeRa.BridavoUI
{
	public class DialogBox:	DialogBase
	{
		/// <summary>
		/// タイトル
		/// </summary>
		[SerializeField]
		private	Text	m_captionText;
		/// <summary>
		/// メッセージ
		/// </summary>
		[SerializeField]
		private	Text	m_messageText;

		/// <summary>
		/// 左のボタンオブジェクト
		/// </summary>
		[SerializeField]
		private	Text		m_leftButtonText;

		/// <summary>
		/// 右のボタンオブジェクト
		/// </summary>
		[SerializeField]
		private	Text		m_rightButtonText;

		/// <summary>
		/// 左のボタン
		/// </summary>
		[SerializeField]
		private	GameObject	m_leftButtonObj;
		/// <summary>
		/// 右のボタン
		/// </summary>
		[SerializeField]
		private	GameObject	m_rightButtonObj;
		/// <summary>
		/// コールバック
		/// </summary>
		/// <value>The on button click callback.</value>
		public	UnityEngine.Events.UnityAction	onButtonClickCallback { get; set; }
		/// <summary>
		/// Both flags stay false until a button is clicked.
		/// </summary>
		public	bool	isLeftButton	{ get; set; }
		public	bool	isRightButton	{ get; set; }

		protected	override	void Start()
		{
			base.Start();
		}

		/// <summary>
		/// メッセージのフォントサイズ
		/// </summary>
		public	int	messageFontSize
		{
			set	{ m_messageText.fontSize = value; }
			get { return m_messageText.fontSize; }
		}

		public	bool	leftButtonEnable
		{
			// Shows or hides the whole button object. The getter reads activeSelf, which ignores
			// the state of the parents.
			set { m_leftButtonObj.SetActive(value); }
			get { return	m_leftButtonObj.activeSelf; }
		}
		public	bool	rightButtonEnable
		{
			set { m_rightButtonObj.SetActive(value); }
			get { return	m_rightButtonObj.activeSelf; }
		}

		public	string	caption
		{
			set { m_captionText.text = value; }
			get { return	m_captionText.text; }
		}

		public	string	message
		{
			set { m_messageText.text = value; }
			get { return	m_messageText.text; }
		}


		public	string	leftButtonText
		{
			set { m_leftButtonText.text = value; }
			get { return	m_leftButtonText.text; }
		}
		public	string	rightButtonText
		{
			set { m_rightButtonText.text = value; }
			get { return	m_rightButtonText.text; }
		}

		public	void	OnLeftButtonClick()
		{
			//決定SE
			SingletonMonoBehaviour<GameAudioManager>.Instance.okSE.Play();

			// The flags are set before the callback so it can branch on them.
			this.isLeftButton	= true;
			this.isRightButton	= false;
			if (onButtonClickCallback != null)
			{
				this.onButtonClickCallback.Invoke();
			}

			// Close runs after the callback, even when the callback opens another dialog.
			this.Close();
		}
		public	void	OnRightButtonClick()
		{
			//キャンセルSE
			SingletonMonoBehaviour<GameAudioManager>.Instance.cancelSE.Play();

			this.isRightButton	= true;
			this.isLeftButton	= false;
			if (onButtonClickCallback != null)
			{
				this.onButtonClickCallback.Invoke();
			}

			this.Close();
		}
	}
}
