/*
 * Browses the local file system as a list of clickable FileViewItem rows built from a prefab.
 * DriveScan lists the logical drives. Reload checks a directory, clears the rows and adds
 * subdirectories and then files matching filter, as the scan flags select. OnItemClick enters a
 * directory, or marks a file as selected and raises onSelected. MoveToParent and Undo go to the
 * parent folder or back to the previous one, with m_nowDirPath and m_history holding the current
 * and previous folder.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// <para>パスの取得にIO.Directoryを使います</para>
	/// <para>iOSでは動かない可能性あります</para>
	/// <para>エクスポートした状態で動かない可能性あります</para>
	/// </summary>
	public class FileView : MonoBehaviour
	{
		[System.FlagsAttribute]
		public	enum ScaneOptions
		{
			/// <summary>
			/// The values are bit flags; FullScan is 3, both bits set.
			/// </summary>
			FileOnly 	= 1 << 0,
			DirOnly 	= 1 << 1,
			FullScan	= FileOnly | DirOnly,
		}

		/// <summary>
		/// 選択したアイテムを保持するクラス
		/// </summary>
		public class OnSelectedCallback : UnityEvent<FileViewItem> {}

		private		string					m_history;			//	過去のディレクトリ
		private		string					m_nowDirPath;		//	現在のディレクトリ
		private		FileViewItem			m_selectItem;		//	選択したアイテム
		private		bool					m_isOk;

		public	string	filter	{ get; set; }

		[SerializeField]
		private			Text					m_caption;			//	キャプション
		/// <summary>
		/// ファイルアイコン
		/// </summary>
		[SerializeField]
		private			Sprite					m_fileIcon;
		/// <summary>
		/// ディレクトリアイコン
		/// </summary>
		[SerializeField]
		private			Sprite					m_dirIcon;
		/// <summary>
		/// アイテムを配置する親のTransform
		/// </summary>
		[SerializeField]
		private			Transform				m_itemParent;
		/// <summary>
		/// FileViewItemのプレハブ
		/// </summary>
		[SerializeField]
		private			GameObject				m_itemPrefab;
		/// <summary>
		/// FileViewItemのリスト
		/// </summary>
		private			List<FileViewItem>		m_items = new List<FileViewItem>();		//	アイテムのリスト

		/// <summary>
		/// Itemの通常時の色
		/// </summary>
		[SerializeField]
		private			Color					m_normalColor	= new Color(0.3f, 0.3f, 0.3f, 1.0f);
		/// <summary>
		/// Itemの選択時の色
		/// </summary>
		[SerializeField]
		private			Color					m_selectColor	= new Color(1.0f, 0.5f, 0.15f, 1.0f);

		/// <summary>
		/// アイテムを選択したときに呼ばれるコールバック
		/// </summary>
		public	OnSelectedCallback				onSelected		= new OnSelectedCallback();

		void Awake ()
		{
			// "*" is passed to GetFiles as the search pattern and matches every file.
			this.filter = "*";
		}
		
		/// <summary>
		/// ドライブスキャン
		/// </summary>
		public	void		DriveScan()
		{
			//リセットする
			foreach (var data in m_items)
			{
				Destroy(data.gameObject);
			}
			//リストをクリア
			m_items.Clear();

			// Drive rows are marked as directories but get no icon or colour, and m_nowDirPath is
			// left unchanged.
			var driveList = System.IO.Directory.GetLogicalDrives();
			for (int i = 0; i < driveList.Length; i++)
			{
				var itemObj							= GameObject.Instantiate(m_itemPrefab);
				var item							= itemObj.GetComponent<FileViewItem>();
				item.pathName						= driveList[i];
				item.isDirectory					= true;
				m_items.Add(item);
				// Passing false keeps the prefab's local layout instead of its world position.
				itemObj.transform.SetParent(m_itemParent, false);
				item.onClick.AddListener(OnItemClick);
			}
		}

		/// <summary>
		/// 指定したpathを読み取る
		/// </summary>
		/// <param name="path">読み取るパス.</param>
		public	void		Reload(string path, ScaneOptions option = ScaneOptions.FullScan)
		{
			// A missing or unreadable path logs a warning and leaves the current list as it is.
			if (!System.IO.Directory.Exists(path))
			{
				Debug.LogWarning("ディレクトリが見つかりません");
				return;
			}
			try
			{
				// The result is discarded. The call only tests that the folder can be read before
				// any rows are removed.
				System.IO.Directory.GetFileSystemEntries(path);
			}
			catch (System.UnauthorizedAccessException)
			{
				Debug.LogWarning("ディレクトリを読み込めません");
				return;
			}
			// The path is stored only after both checks pass, so a rejected path keeps the
			// previous folder.
			m_nowDirPath	= path;
			
			//リセットする
			foreach (var data in m_items)
			{
				Destroy(data.gameObject);
			}
			//リストをクリア
			m_items.Clear();
			
			string[]	entries;
			// Directories are added first, so folders head the list.
			if ((option & ScaneOptions.DirOnly) != 0)
			{
				entries	= System.IO.Directory.GetDirectories(path);
				for (int i = 0; i < entries.Length; i++)
				{
					var itemObj						= GameObject.Instantiate(m_itemPrefab);
					var item						= itemObj.GetComponent<FileViewItem>();
					item.pathName					= entries[i];
					item.imageColor					= m_normalColor;
					item.isDirectory				= true;
					item.icon.sprite				= m_dirIcon;
					m_items.Add(item);
					itemObj.transform.SetParent(m_itemParent, false);
					item.onClick.AddListener(OnItemClick);
				}
			}

			//ファイルスキャン
			if ((option & ScaneOptions.FileOnly) != 0)
			{
				// filter narrows files only, for example "*.txt". Directories are always listed.
				entries						= System.IO.Directory.GetFiles(path, this.filter);
				for (int i = 0; i < entries.Length; i++)
				{
					var itemObj					= GameObject.Instantiate(m_itemPrefab);
					var item					= itemObj.GetComponent<FileViewItem>();
					item.pathName				= entries[i];
					item.icon.sprite			= m_fileIcon;
					item.imageColor				= m_normalColor;
					m_items.Add(item);
					itemObj.transform.SetParent(m_itemParent, false);
					item.onClick.AddListener(OnItemClick);
				}
			}
		}

		/// <summary>
		/// アイテムがクリックされたときに呼ばれる
		/// </summary>
		/// <param name="item">クリックされたアイテム</param>
		public	void		OnItemClick(FileViewItem item)
		{
			//フォルダの場合は中に入る
			if (item.isDirectory)
			{
				// Only one level of history is kept: the folder being left.
				m_history		= m_nowDirPath;
				m_nowDirPath	= item.pathName;
				Reload(item.pathName);
			}
			else
			{
				//カラー前の選択したアイテムの色をノーマルに戻す
				if (m_selectItem != null)
				{
					// The previously selected row returns to the normal colour, so only one row is
					// highlighted.
					m_selectItem.imageColor	= m_normalColor;
				}
				//選択したアイテムを保存しておく
				m_selectItem			= item;
				item.imageColor			= m_selectColor;

				//選択したアイテムをコールバックに通知
				if (onSelected != null)
				{
					// onSelected is created by its field initializer, so the check only matters if
					// it is replaced with null.
					onSelected.Invoke(item);
				}
			}
		}
		/// <summary>
		/// 親のディレクトリに移動する
		/// </summary>
		public	void		MoveToParent()
		{
			//親ディレクトリを取得
			// With no folder shown yet (the drive list) or at a drive root, the list stays as it is.
			if (m_nowDirPath == null)
			{
				return;
			}
			// MoveToParent leaves m_history untouched, so a following Undo goes to the folder
			// recorded before the move.
			var info		= System.IO.Directory.GetParent(m_nowDirPath);
			
			if (info != null)
			{
				Reload(info.FullName);
			}
		}
		
		/// <summary>
		/// 一つ前の階層に戻る
		/// </summary>
		public	void		Undo()
		{
			// Undo swaps the current and previous folder. After A then B, history is A; Undo
			// reloads A and sets history to B, so a second Undo returns to B. A null history fails
			// Directory.Exists and only logs a warning.
			var temp		= m_history;
			m_history		= m_nowDirPath;
			Reload(temp);
		}

		public void OnClose()
		{
			m_isOk	= false;
			// The view is destroyed directly, with no animation.
			Destroy(this.gameObject);
		}

		public	bool			isOk			{ get { return m_isOk; } }
		public	FileViewItem	selectItem		{ get { return m_selectItem; } }
		/// <summary>
		/// キャプション
		/// </summary>
		public	string			caption			{ set { m_caption.text = value; } get { return m_caption.text; } }
	}
}
