/*
 * Dialog listing toggle options keyed by integer id. AddItem creates one toggle per id and, unless
 * multi-select is on, puts it in a single ToggleGroup so the choices exclude each other. SetOption
 * and GetOption write and read a toggle by id. The OK button passes the dialog itself to
 * onOkButtonClick, so the caller can read the options before the dialog closes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace	MelmeRa.BridavoUI
{
	public class SortOptionDialog : DialogBase
	{
		/// <summary>
		/// マルチセレクトが有効か
		/// </summary>
		private	bool						m_multiSelect	= false;

		[SerializeField]
		private	Text						m_title;							//	タイトル
		[SerializeField]
		private	ToggleGroup					m_toggleGroup;					//	オプションチェックボタンのグループ
		[SerializeField]
		private	GameObject					m_togglePrefab;					//	オプションのマイナーチェックボタンのプレハブ
		[SerializeField]
		private	GameObject					m_buttonsParent;				//	オプションのマイナーチェックボタンを配置する親オブジェクト

		/// <summary>
		/// ボタンのリスト
		/// </summary>
		private	Dictionary<int, GameObject>	m_items			= new Dictionary<int, GameObject>();
		
		/// <summary>
		/// OKボタンが押されたときのコールバック
		/// </summary>
		public	UnityEngine.Events.UnityAction<SortOptionDialog>	onOkButtonClick { set; get; }

		public	string	title	{ get { return m_title.text; } set { m_title.text = value; } }

		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// マルチセレクトを有効にする
		/// </summary>
		public	void		MultiSelect(bool flag)
		{
			// Call this before AddItem. Toggles already added keep whatever group they were given.
			m_multiSelect = flag;
		}

		/// <summary>
		/// リストにボタンを追加する
		/// </summary>
		/// <param name="id">オプションID</param>
		/// <param name="name">ボタンの名前</param>
		/// <param name="isOn">初期値</param>
		public	void		AddItem(int id, string name, bool isOn = false)
		{
			if (m_items.ContainsKey(id))
			{
				// A duplicate id is ignored, keeping the first toggle's name and state.
				return;
			}

			var toggleObj = GameObject.Instantiate(m_togglePrefab);

			var toggle =toggleObj.GetComponent<Toggle>();

			toggleObj.transform.SetParent(m_buttonsParent.transform, false);
			var text = toggleObj.GetComponentInChildren<Text>();
			text.text = name;
			toggle.isOn = isOn;
			if (!m_multiSelect)
			{
				toggle.group = m_toggleGroup;
			}

			m_items.Add(id, toggleObj);
		}
		
		/// <summary>
		/// ボタンの値を設定する
		/// </summary>
		/// <param name="id">オプションID</param>
		/// <param name="value">値</param>
		public	void		SetOption(int id, bool value)
		{
			if (m_items.ContainsKey(id))
			{
				m_items[id].GetComponent<Toggle>().isOn = value;
			}
		}

		/// <summary>
		/// ボタンの値を取得する
		/// </summary>
		/// <returns>値</returns>
		/// <param name="id">オプションID</param>
		public	bool		GetOption(int id)
		{
			if (m_items.ContainsKey(id))
			{
				return	m_items[id].GetComponent<Toggle>().isOn;
			}

			// An unknown id returns false, which looks the same as an unchecked option.
			return	false;
		}

		public	void	OnOKButtonClick()
		{
			//決定SE
			SingletonMonoBehaviour<GameAudioManager>.Instance.okSE.Play();

			if (onOkButtonClick != null)
			{
				// The callback runs before Close, so the toggles are still readable.
				onOkButtonClick(this);
			}
			this.Close();
		}
	}
}
