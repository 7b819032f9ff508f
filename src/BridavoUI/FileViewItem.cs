/*
 * One row of the file list. It holds a full path, shows the path's last part as text, and turns
 * its Button's click into onClick carrying this item. FileView sets pathName, isDirectory, the
 * icon and the colours after instantiating the row.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// FileViewのリストに追加するアイテム
	/// </summary>
	[RequireComponent(typeof(Button))]
	public class FileViewItem : MonoBehaviour
	{
		/// <summary>
		/// クリック時に呼ばれるコールバックを保持するクラス
		/// </summary>
		public	class OnClickCallback : UnityEvent<FileViewItem>	{}

		private	string			m_pathName;

		[SerializeField]
		private	Image		m_icon;
		[SerializeField]
		private	Image		m_image;
		[SerializeField]
		private	Text		m_text;

		/// <summary>
		/// クリック時に呼ばれるコールバック
		/// </summary>
		public	OnClickCallback	onClick			= new OnClickCallback();

		void Awake()
		{
			// Awake runs during Instantiate, so FileView's later isDirectory assignment replaces
			// this default.
			this.isDirectory = false;
			// RequireComponent guarantees the Button exists here.
			this.GetComponent<Button>().onClick.AddListener(OnClick);
		}

		/// <summary>
		/// アイテムクリック時に呼ばれる
		/// </summary>
		public	void	OnClick()
		{
			if (onClick != null)
			{
				this.onClick.Invoke(this);
			}
		}

		/// <summary>
		/// アイコン
		/// </summary>
		public	Image		icon		{ get { return m_icon; } }

		/// <summary>
		/// パス
		/// </summary>
		public	string		pathName
		{
			set
			{
				// "C:\data\a.txt" shows "a.txt". A drive root such as "C:\" has an empty file
				// name, so the check below shows the full path instead.
				m_text.text	= System.IO.Path.GetFileName(value);
				//ファイル名がない場合はフルパスを表示
				if (m_text.text.Length == 0)
				{
					m_text.text	= value;
				}
				m_pathName	= value;
			}
			get { return m_pathName;}
		}

		/// <summary>
		/// ディレクトリか
		/// </summary>
		public	bool		isDirectory	{ set; get; }
		/// <summary>
		/// テキストのカラー
		/// </summary>
		public	Color		textColor	{ set { m_text.color = value; } get { return m_text.color; } }
		/// <summary>
		/// 画像のカラー
		/// </summary>
		public	Color		imageColor	{ set { m_image.color = value; } get { return m_image.color; } }
	}
}
