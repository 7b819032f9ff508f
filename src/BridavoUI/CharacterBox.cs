/*
 * Runs a singleton character-box screen that shows the player's box characters as a grid of
 * reusable icon cells. The grid is filtered and sorted by options kept in two static bit arrays
 * that outlive the component. Start sizes the cell pool from MasterDB and hides the box.
 * VisibleCharacterBox shows it and, each time it goes from hidden to shown, refreshes the pool and
 * calls UpdateBox, which starts the _SortFilter coroutine through SortFilter. That coroutine
 * narrows GetBoxCharacters with the enabled filters, applies one sort, writes the results into the
 * cells in order while yielding every few cells, then hides the surplus cells; the option dialogs
 * write their choices back into the bit arrays and run the same pass again.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.Manager;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Attribute = MelmeRa.THStrike.Attribute;
//--------------------------------//
// CharacterBox
//
// オリジナルUIテンプレート。
//
//--------------------------------//
namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Only one instance is kept: Start destroys any later copy, and the Instance property returns
	/// the one that won.
	/// </summary>
	public class CharacterBox : MonoBehaviour
	{
		/// <summary>
		/// Number of cells _SortFilter fills before yielding a frame; with 45 matching characters
		/// it fills 20, waits, fills 20, waits, then fills the last 5.
		/// </summary>
		private const int UPDATE_ICON_COUNT = 20;
	//-- enum --//
		public enum SortOption
		{
			/// <summary>
			/// Values double as bit indices into s_sortOption; SortOptionCount comes last and sizes
			/// that array, so new options must go before it.
			/// </summary>
			Attribute = 0,
			Level_Asc,
			Level_Desc,
			Rank_Asc,
			Rank_Desc,
			Luck_Asc,
			Luck_Desc,
			SortOptionCount,
		}

		/// <summary>
		/// Each value is both a bit index into s_filterOption and the item ID used by the filter
		/// dialog; FilterOptionCount sizes the array, so entries must stay before it.
		/// </summary>
		public enum FilterOption
		{
			Like = 0,
			Lock,
			Exp,
			Money,
			StatusUp,
			Evolution,
			Rank6,
			Rank5,
			Rank4,
			Rank3,
			Rank2,
			Rank1,
			Fire,
			Water,
			Wood,
			Light,
			Dark,
			FilterOptionCount,
		}

		/// <summary>
		/// Signature of the local cell-creating lambda in CreateIcons, taking how many cells to
		/// add.
		/// </summary>
		private delegate void Method( int count );

//-- const --//

		private const float STAY_TIME = 2.0f;			//[sec] 長押し判定時間

//-- static field --//

		private static CharacterBox s_instance = null;

		/// <summary>
		/// Source of box contents, box capacity and per-ID master character data; it is fetched in
		/// Start, so the methods below need Start to have run first.
		/// </summary>
		private MasterDB m_masterDB;

		/// <summary>
		/// Static, so the chosen sort and filters survive this component being destroyed and
		/// recreated; only the first set bit of s_sortOption, in _SortFilter's check order, decides
		/// the sort.
		/// </summary>
		private static BitArray s_sortOption = new BitArray( (int)SortOption.SortOptionCount, false );
		private static BitArray s_filterOption = new BitArray( (int)FilterOption.FilterOptionCount, false );

		/// <summary>
		/// Pool of cells, created by CreateIcons and only ever grown; cells are reused by index,
		/// and those beyond the filtered result are left inactive.
		/// </summary>
		private List<CharacterCell> m_cellList = null;

		private Boolean	m_appQuit = false;				// アプリ終了時trueになる

//-- public properties --//
		
		public static CharacterBox Instance {
			get { return s_instance; }
		}

		public UnityAction<CharacterCell>	onClickIconCallback { get; set; }			// タッチコールバック
		public UnityAction<CharacterCell>	onClickIconStayCallback { get; set; }		// 長押しコールバック
		public UnityAction					onReturnCallback { get; set; }				// 戻るボタンコールバック

//-- private field--//

		private Boolean		m_buttonDownFlag = false;	// タッチ状態
		private Boolean		m_clickCancelFlag = false;	// タッチキャンセル状態
		private float		m_timeCount = 0.0f;			// 経過時間

		/// <summary>
		/// True from the start of a _SortFilter pass until that pass reaches its end; SortFilter
		/// reads it to know whether a pass and its wait dialog are still live.
		/// </summary>
		private Boolean		m_runSortFilter = false;

//-- serialize field --//

		[SerializeField] private Text		m_boxCountText;			// 所持数
		[SerializeField] private Text		m_boxMaxCountText;		// 所持最大数

		[SerializeField] private GameObject	m_iconPrefab;
		[SerializeField] private GameObject	m_cellParent;			// アイコンの親

		[SerializeField] private GameObject	m_optionPrefab;			// ソート＆フィルターダイアログ

		[SerializeField] private GameObject	m_waitDlgPrefab;

		/// <summary>
		/// Handle of the latest _SortFilter coroutine, kept so SortFilter can stop it.
		/// </summary>
		private Coroutine m_sort = null;
		/// <summary>
		/// The wait dialog of the pass now running, closed by SortFilter when it stops that pass.
		/// </summary>
		private WaitDialogBox m_sortWaitDlg = null;

//-- MonoBehavior override methods --//
		
		void Start()
		{
			// A second box destroys itself and returns before touching anything, so the first
			// instance keeps its cells and callbacks.
			if ( s_instance != null )
			{
				Destroy( this.gameObject );
				return;
			}
			s_instance = this;

			m_masterDB = SingletonMonoBehaviour<MasterDB>.Instance;

			// デフォルトのフィルターON
			s_filterOption[ (int)FilterOption.Fire ] = true;
			// These attribute flags are forced on at every Start, overriding what the static array
			// kept; without them the attribute filter in _SortFilter passes only characters whose
			// Attribute1 equals None's value.
			s_filterOption[ (int)FilterOption.Water ] = true;
			s_filterOption[ (int)FilterOption.Wood ] = true;
			s_filterOption[ (int)FilterOption.Light ] = true;
			s_filterOption[ (int)FilterOption.Dark ] = true;

			// Build the cell pool before any pass runs, so _SortFilter has cells to index into.
			ReloadIcon();

			// If no sort bit survives from an earlier instance, Attribute becomes the default, so
			// the first pass has a sort to apply.
			bool sortOptionFlag = false;
			for ( int n=0; n<s_sortOption.Count; ++n )
			{
				if ( s_sortOption[ n ] == true )
				{
					sortOptionFlag = true;
					break;
				}
			}
			// オプション未選択時は属性ソートにする
			if ( sortOptionFlag == false )
			{
				s_sortOption[ (int)SortOption.Attribute ] = true;
			}

			// The box starts hidden; VisibleCharacterBox( true ) shows it and then does the reload
			// and sort, since a coroutine cannot be started on an inactive object.
			this.gameObject.SetActive( false );
		}

		void OnApplicationQuit()
		{
			m_appQuit = true;
		}

		void OnDestroy()
		{
			if ( m_appQuit == false )
			{
			}
		}

//-- MonoBehavior implement methods --//

//-- private methods --//

		private WaitDialogBox CreateWaitDialog( string message )
		{
			TextManager textManager = TextManager.Instance;

			// A fresh dialog is made per call and the caller must Close it, as _SortFilter does at
			// its end or SortFilter does when it stops that pass.
			GameObject obj = GameObject.Instantiate( m_waitDlgPrefab );
			WaitDialogBox waitDlg = obj.GetComponent< WaitDialogBox >();
			waitDlg.message = message;
			waitDlg.caption = textManager.GetText( "PleaseWait" );
			return waitDlg;
		}

		//---------------------------------------------------------------------
		// ReloadIcon
		// 説明　：　ボックス数に合わせてアイコン生成
		//---------------------------------------------------------------------
		private void ReloadIcon()
		{
			// Size the pool to the larger of owned count and capacity, so 105 characters in a
			// 100-slot box gives 105 cells and 80 in 100 gives 100, and every owned character has
			// a cell.
			if ( m_masterDB.GetBoxCharacterCount() >= m_masterDB.GetBoxSize() )
			{
				CreateIcons( m_masterDB.GetBoxCharacterCount() );
			}
			else
			{
				CreateIcons( m_masterDB.GetBoxSize() );
			}
		}

		//---------------------------------------------------------------------
		// CreateIcons
		// 説明　：　アイコン生成（不足分のみ追加）
		// count : ボックス数
		//---------------------------------------------------------------------
		private void CreateIcons( int count )
		{
			// Each new cell forwards taps to the callback properties as they are at click time, so
			// callbacks set after creation still reach the caller; cells start inactive until a
			// pass fills them.
			Method create = ( int createCount ) =>
			{
				for ( int n=0; n<createCount; ++n )
				{
					GameObject obj = GameObject.Instantiate( m_iconPrefab, m_cellParent.transform, false );
					obj.name = "Cell";
					CharacterCell cell = obj.GetComponent< CharacterCell >();
					cell.onClick = ( CharacterCell c ) =>
					{
						if ( onClickIconCallback != null )
						{
							onClickIconCallback( c );
						}
					};
					cell.onClickStay = ( CharacterCell c ) =>
					{
						if ( onClickIconStayCallback != null )
						{
							onClickIconStayCallback( c );
						}
					};
					m_cellList.Add( cell );
					obj.SetActive( false );
				}
			};

			if ( m_cellList != null )
			{
				// The pool never shrinks: when count is below the current size, addCount is
				// negative and nothing is created, leaving the extra cells for _SortFilter to
				// hide.
				if ( m_cellList.Count == count )
				{
					return;
				}
				int addCount = count - m_cellList.Count;
				if ( addCount > 0 )
				{
					create( addCount );
				}
			}
			else
			{
				// First call only: the list is made here and filled with count new cells.
				m_cellList = new List<CharacterCell>();
				create( count );
			}
		}

		/// <summary>
		/// Hides the box only while it is still owner's (owner set its return callback): a page being
		/// destroyed after the next page took the box leaves it shown.
		/// </summary>
		public void HideIfOwnedBy( object owner )
		{
			// Delegate.Target is the object the callback's method is bound to, so only the page
			// that last set onReturnCallback hides the box this way.
			if ( onReturnCallback != null && onReturnCallback.Target == owner )
			{
				VisibleCharacterBox( false );
			}
		}

		public void VisibleCharacterBox( bool flag )
		{
			// Reading the old state before SetActive lets the reload run only on a hidden-to-shown
			// change, not when a shown box is shown again.
			bool isActive = this.gameObject.activeSelf;
			
			this.gameObject.SetActive( flag );

			// 表示状態にした場合、ボックス数が変更されている場合を考慮してリロードする
			if ( flag == true && isActive == false )
			{
				// The object is active by now, which UpdateBox needs because it starts a
				// coroutine; reloading first grows the pool if the owned count or capacity rose
				// while hidden.
				ReloadIcon();

				UpdateBox();
			}
		}

		public CharacterCell Find( String guid )
		{
			// An empty guid returns null before the search, so it never matches a cell.
			if ( guid.Length == 0 )
			{
				return null;
			}

			// Cells with no data are skipped and the first cell whose data GUID matches is
			// returned; a hidden cell still holding data from an earlier pass can match too.
			CharacterCell cell = m_cellList.Find( ( CharacterCell c ) => { if ( c.data == null ){ return false; } return ( c.data.GUID == guid ); }  );
			if ( cell != null )
			{
				return cell;
			}
			return null;
		}

		public void Interactable( String guid, Boolean flag )
		{
			CharacterCell cell = Find( guid );
			if ( cell != null )
			{
				// Expects each cell object to carry a Button; when no cell holds the guid nothing
				// changes.
				cell.gameObject.GetComponent<Button>().interactable = flag;
			}
		}

		public void InteractableAll( bool flag )
		{
			foreach ( var cell in m_cellList )
			{
				if ( cell != null )
				{
					cell.gameObject.GetComponent<Button>().interactable = flag;
				}
			}
		}

		public void DeselectAll()
		{
			// Clears selection on every pooled cell, hidden ones included.
			foreach ( var cell in m_cellList )
			{
				cell.selected = false;
			}
		}

		public void UpdateBox()
		{
			//---------------------------------
			// ボックス数表示
			//---------------------------------
			SortFilter();

			// These texts are set at once while the pass just started may still run on in later
			// frames; the counts come straight from MasterDB, not from the filtered list.
			m_boxCountText.text = m_masterDB.GetBoxCharacterCount().ToString();
			m_boxMaxCountText.text = m_masterDB.GetBoxSize().ToString();

			// ボックス数が最大数を超えていたら赤くする
			if ( m_masterDB.GetBoxCharacterCount() > m_masterDB.GetBoxSize() )
			{
				// Red only when over capacity: 101 in a 100 box turns red, exactly 100 stays
				// white.
				m_boxCountText.color = new Color( 1.0f, 0.0f, 0.0f, 1.0f );
			}
			else
			{
				m_boxCountText.color = new Color( 1.0f, 1.0f, 1.0f, 1.0f );
			}
		}

		//-------------------------------------------------------------
		// SortOptionButton
		// 説明　：　ソートオプションボタンタッチコールバック
		//-------------------------------------------------------------
		public void OnSortOptionButton()
		{
			TextManager textManager = TextManager.Instance;

			// A new dialog object each time; this method keeps no reference to it beyond the OK
			// callback below.
			GameObject obj = GameObject.Instantiate( m_optionPrefab );

			SortOptionDialog dlg = obj.GetComponent< SortOptionDialog >();
			// Single choice, so one sort bit is normally set; items are added in display order but
			// keyed by enum value, which is what SetOption and GetOption index by.
			dlg.MultiSelect( false );
			dlg.title = textManager.GetText( "Sort" );
			dlg.AddItem( (int)SortOption.Attribute, textManager.GetText( "Attribute" ), false );
			dlg.AddItem( (int)SortOption.Level_Asc, textManager.GetText( "LevelAsc" ), false );
			dlg.AddItem( (int)SortOption.Level_Desc, textManager.GetText( "LevelDesc" ), false );
			dlg.AddItem( (int)SortOption.Luck_Asc, textManager.GetText( "LuckAsc" ), false );
			dlg.AddItem( (int)SortOption.Luck_Desc, textManager.GetText( "LuckDesc" ), false );
			dlg.AddItem( (int)SortOption.Rank_Asc, textManager.GetText( "RankAsc" ), false );
			dlg.AddItem( (int)SortOption.Rank_Desc, textManager.GetText( "RankDesc" ), false );
			for ( int n=0; n<(int)SortOption.SortOptionCount; ++n )
			{
				// Preload the dialog with the stored choices so it opens on the current state.
				dlg.SetOption( n, s_sortOption[ n ] );
			}
			// The stored options change only in this OK callback, where every bit is overwritten
			// from the dialog and the box is sorted again.
			dlg.onOkButtonClick = ( SortOptionDialog dialog ) =>
			{
				for ( int n=0; n<(int)SortOption.SortOptionCount; ++n )
				{
					s_sortOption[ n ] = dialog.GetOption( n );
				}
				SortFilter();
			};
		}

		//-------------------------------------------------------------
		// FilterOptionButton
		// 説明　：　フィルターオプションボタンタッチコールバック
		//-------------------------------------------------------------
		public void OnFilterOptionButton()
		{
			TextManager textManager = TextManager.Instance;

			GameObject obj = GameObject.Instantiate( m_optionPrefab );

			SortOptionDialog dlg = obj.GetComponent< SortOptionDialog >();
			// Multiple choice: every checked filter applies at once, each narrowing the list
			// further.
			dlg.MultiSelect( true );
			dlg.title = textManager.GetText( "Filter" );
			dlg.AddItem( (int)FilterOption.Evolution, textManager.GetText( "PossibleEvolution" ), false );
			dlg.AddItem( (int)FilterOption.Exp, textManager.GetText( "ExpMaterial" ), false );
			dlg.AddItem( (int)FilterOption.Like, textManager.GetText( "Like" ), false );
			dlg.AddItem( (int)FilterOption.Lock, textManager.GetText( "Lock" ), false );
			dlg.AddItem( (int)FilterOption.Money, textManager.GetText( "MoneyMaterial" ), false );
			dlg.AddItem( (int)FilterOption.Rank1, textManager.GetText( "Rank1" ), false );
			dlg.AddItem( (int)FilterOption.Rank2, textManager.GetText( "Rank2" ), false );
			dlg.AddItem( (int)FilterOption.Rank3, textManager.GetText( "Rank3" ), false );
			dlg.AddItem( (int)FilterOption.Rank4, textManager.GetText( "Rank4" ), false );
			dlg.AddItem( (int)FilterOption.Rank5, textManager.GetText( "Rank5" ), false );
			dlg.AddItem( (int)FilterOption.Rank6, textManager.GetText( "Rank6" ), false );
			dlg.AddItem( (int)FilterOption.Fire, textManager.GetText( "Fire" ), false );
			dlg.AddItem( (int)FilterOption.Water, textManager.GetText( "Water" ), false );
			dlg.AddItem( (int)FilterOption.Wood, textManager.GetText( "Wood" ), false );
			dlg.AddItem( (int)FilterOption.Light, textManager.GetText( "Light" ), false );
			dlg.AddItem( (int)FilterOption.Dark, textManager.GetText( "Dark" ), false );
			dlg.AddItem( (int)FilterOption.StatusUp, textManager.GetText( "StatusUpMaterial" ), false );
			for ( int n=0; n<(int)FilterOption.FilterOptionCount; ++n )
			{
				dlg.SetOption( n, s_filterOption[ n ] );
			}
			dlg.onOkButtonClick = ( SortOptionDialog dialog ) =>
			{
				for ( int n=0; n<(int)FilterOption.FilterOptionCount; ++n )
				{
					// Copies all 17 filter bits back, unchecked ones included, before the new pass
					// reads them.
					s_filterOption[ n ] = dialog.GetOption( n );
				}
				SortFilter();
			};
		}

		//---------------------------------------------------------------------
		// SortFilter
		// 説明　：　ソート＆フィルタリング
		//---------------------------------------------------------------------
		private void SortFilter()
		{
			// Stops any pass still running before starting a new one, and closes its wait dialog,
			// which the stopped pass no longer reaches.
			if ( m_runSortFilter == true && m_sort != null )
			{
				StopCoroutine( m_sort );
				m_sortWaitDlg.Close();
			}
			// A coroutine runs synchronously up to its first yield, so the new pass has already
			// stored its dialog in m_sortWaitDlg when this returns; with fewer than 20 matches the
			// whole pass, closing included, finishes here.
			m_sort = StartCoroutine( _SortFilter() );
		}

		//---------------------------------------------------------------------
		// SortFilter
		// 説明　：　ソート＆フィルタリング
		//---------------------------------------------------------------------
		private IEnumerator _SortFilter()
		{
			// Created first and recorded in m_sortWaitDlg so SortFilter can close it if this pass
			// is stopped at a yield.
			WaitDialogBox waitDlg = CreateWaitDialog( TextManager.Instance.GetText( "DlgMessage35" ) );
			m_sortWaitDlg = waitDlg;

			// Each filter below returns a new list, so this list is narrowed step by step without
			// being modified.
			List<CharacterData> characters = m_masterDB.GetBoxCharacters();

			int iconCount = 0;
			m_runSortFilter = true;

			// 属性フィルタ
			Attribute fire = Attribute.None;
			// An unchecked attribute stays None, so its slot only admits characters whose
			// Attribute1 equals None's value, unlike the rank filter below, which is skipped when
			// no rank is checked.
			Attribute water = Attribute.None;
			Attribute wood = Attribute.None;
			Attribute light = Attribute.None;
			Attribute dark = Attribute.None;
			if ( s_filterOption[ (int)FilterOption.Fire ] == true )
			{
				fire = Attribute.Fire;	// 火
			}
			if  ( s_filterOption[ (int)FilterOption.Water ] == true )
			{
				water = Attribute.Water;
			}
			if ( s_filterOption[ (int)FilterOption.Wood ] == true )
			{
				wood = Attribute.Wood;
			}
			if ( s_filterOption[ (int)FilterOption.Light ] == true )
			{
				light = Attribute.Light;
			}
			if ( s_filterOption[ (int)FilterOption.Dark ] == true )
			{
				dark = Attribute.Dark;
			}
			characters = Filter_Attribute( characters, fire, water, wood, light, dark );

			// レアリティフィルタ
			var ranks = new List<int>();
			if ( s_filterOption[ (int)FilterOption.Rank1 ] == true )
			{
				ranks.Add( 1 );
			}
			if ( s_filterOption[ (int)FilterOption.Rank2 ] == true )
			{
				ranks.Add( 2 );
			}
			if ( s_filterOption[ (int)FilterOption.Rank3 ] == true )
			{
				ranks.Add( 3 );
			}
			if ( s_filterOption[ (int)FilterOption.Rank4 ] == true )
			{
				ranks.Add( 4 );
			}
			if ( s_filterOption[ (int)FilterOption.Rank5 ] == true )
			{
				ranks.Add( 5 );
			}
			if ( s_filterOption[ (int)FilterOption.Rank6 ] == true )
			{
				ranks.Add( 6 );
			}
			// No rank checked means no rank filtering, rather than hiding everything.
			if ( ranks.Count > 0 )
			{
				characters = Filter_Rank( characters, ranks );
			}

			// The remaining flag filters combine with AND: checking both Exp and Money keeps only
			// characters whose Tag equals both strings, so none.
			if ( s_filterOption[ (int)FilterOption.Evolution ] == true )
			{
				characters = Filter_Evolution( characters );
			}

			if ( s_filterOption[ (int)FilterOption.Exp ] == true )
			{
				characters = Filter_Exp( characters );
			}

			if ( s_filterOption[ (int)FilterOption.Like ] == true )
			{
				characters = Filter_Like( characters );
			}

			if ( s_filterOption[ (int)FilterOption.Lock ] == true )
			{
				characters = Filter_Lock( characters );
			}

			if ( s_filterOption[ (int)FilterOption.Money ] == true )
			{
				characters = Filter_Money( characters );
			}

			if ( s_filterOption[ (int)FilterOption.StatusUp ] == true )
			{
				characters = Filter_Add( characters );
			}

			//-- ソート --//
			if ( s_sortOption[ (int)SortOption.Attribute ] == true )
			{
				// Only the first set bit in this order counts: Attribute, Level, Luck, then Rank;
				// with no bit set the filtered order from MasterDB is kept.
				characters = Sort_Attribute( characters );
			}
			else if ( s_sortOption[ (int)SortOption.Level_Asc ] == true )
			{
				characters = Sort_LevelAsc( characters );
			}
			else if ( s_sortOption[ (int)SortOption.Level_Desc ] == true )
			{
				characters = Sort_LevelDesc( characters );
			}
			else if ( s_sortOption[ (int)SortOption.Luck_Asc ] == true )
			{
				characters = Sort_LuckAsc( characters );
			}
			else if ( s_sortOption[ (int)SortOption.Luck_Desc ] == true )
			{
				characters = Sort_LuckDesc( characters );
			}
			else if ( s_sortOption[ (int)SortOption.Rank_Asc ] == true )
			{
				characters = Sort_RankAsc( characters );
			}
			else if ( s_sortOption[ (int)SortOption.Rank_Desc ] == true )
			{
				characters = Sort_RankDesc( characters );
			}

			// iconCount is both the cell index and, after the loop, the number of filled cells.
			iconCount = 0;
			int count = 0;

			// ソートされたCharacter情報と、元のリスト情報からソートする
			foreach ( var charaData in characters )
			{
				// Indexes the pool directly, so the pass needs at least as many cells as filtered
				// characters; ReloadIcon sizes the pool to at least the box count at the time it
				// ran.
				m_cellList[ iconCount ].data = charaData;
				m_cellList[ iconCount ].UpdateIcon();
				m_cellList[ iconCount ].gameObject.SetActive( true );

				// Reassigns the same forwarding callbacks that CreateIcons set.
				m_cellList[ iconCount ].onClick = ( CharacterCell c ) =>
				{
					if ( onClickIconCallback != null )
					{
						onClickIconCallback( c );
					}
				};
				m_cellList[ iconCount ].onClickStay = ( CharacterCell c ) =>
				{
					if ( onClickIconStayCallback != null )
					{
						onClickIconStayCallback( c );
					}
				};

				++iconCount;

				++count;
				// After every 20 filled cells the pass gives up the frame while the wait dialog
				// shows; the grid may look partly filled meanwhile, and a new SortFilter can stop
				// the pass here.
				if ( count >= UPDATE_ICON_COUNT )
				{
					count = 0;
					yield return null;
				}
			}

			// ボックスを全て使い切っていない場合、対象外とする
			if ( iconCount < m_cellList.Count )
			{
				// Cells past the result are hidden and deselected, so GetSelectList cannot return
				// a character the current filters hide.
				while ( iconCount < m_cellList.Count )
				{
					m_cellList[ iconCount ].gameObject.SetActive( false );
					m_cellList[ iconCount ].selected = false;
					++iconCount;
				}
			}

			// Cleared before closing, so a later SortFilter neither stops this finished pass nor
			// closes its dialog again.
			m_runSortFilter = false;

			waitDlg.Close();
		}

		//------------------------------------
		// ReturnButtonEvent
		// 説明　：　戻るボタン
		//------------------------------------
		public void OnReturnButton()
		{
			if ( onReturnCallback != null )
			{
				onReturnCallback();
			}
		}

		//------------------------------------
		// GetSelectList
		// 説明　：　選択リスト取得
		//------------------------------------
		public List<CharacterCell> GetSelectList()
		{
			// Returns selected cells in pool order, which after a pass is the displayed order.
			return m_cellList.FindAll( ( CharacterCell cell ) => { return cell.selected; } );
		}

		//----------------------------------------------------
		// SortBank
		// 説明　：　レアリティ降順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_RankDesc( List<CharacterData> characters )
		{
			// Rank comes from the master record for each ID, not from CharacterData;
			// OrderByDescending is stable, so equal ranks keep the order left by the filters.
			var list = characters.OrderByDescending( ( CharacterData data ) =>
			{
				return m_masterDB.GetCharacter( data.ID ).Rank;
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// SortBank
		// 説明　：　レアリティ昇順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_RankAsc( List<CharacterData> characters )
		{
			// Same master Rank lookup, lowest first; ties keep their incoming order.
			var list = characters.OrderBy( ( CharacterData data ) =>
			{
				return m_masterDB.GetCharacter( data.ID ).Rank;
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// SortLevel
		// 説明　：　Level順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_LevelDesc( List<CharacterData> characters  )
		{
			// Uses the owned character's level, highest first; ties keep their incoming order.
			var list = characters.OrderByDescending( ( CharacterData data ) =>
			{
				return ( data.level );
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// SortLevel
		// 説明　：　Level順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_LevelAsc( List<CharacterData> characters  )
		{
			var list = characters.OrderBy( ( CharacterData data ) =>
			{
				return ( data.level );
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// SortID
		// 説明　：　ID順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_IDDesc( List<CharacterData> characters  )
		{
			// Orders by the character's ID field, highest first.
			var list = characters.OrderByDescending( ( CharacterData data ) =>
			{
				return ( data.ID );
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// SortID
		// 説明　：　ID順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_IDAsc( List<CharacterData> characters  )
		{
			var list = characters.OrderBy( ( CharacterData data ) =>
			{
				return ( data.ID );
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// SortAtrr
		// 説明　：　属性順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_Attribute( List<CharacterData> characters  )
		{
			// Groups by the master Attribute1 value in ascending order, then by ID inside each
			// group, so two characters of one attribute with IDs 12 and 5 come out 5 then 12.
			var list = characters.OrderBy( ( CharacterData data ) =>
			{
				return ( m_masterDB.GetCharacter( data.ID ).Attribute1 );
			} ).ThenBy( ( CharacterData data ) =>
			{
				return ( data.ID );
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// Sor_tLuck
		// 説明　：　運順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_LuckDesc( List<CharacterData> characters )
		{
			// Sorts on the owned character's luck, highest first; equal luck keeps the incoming
			// order.
			var list = characters.OrderByDescending( ( CharacterData data ) =>
			{
				return ( data.luck );
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// Sor_tLuck
		// 説明　：　運順でソート
		//----------------------------------------------------
		private List<CharacterData> Sort_LuckAsc( List<CharacterData> characters )
		{
			var list = characters.OrderBy( ( CharacterData data ) =>
			{
				return ( data.luck );
			} );

			return list.ToList();
		}

		//----------------------------------------------------
		// Filter_Attribute
		// 説明　：　属性フィルタ
		//----------------------------------------------------
		private List<CharacterData> Filter_Attribute( List<CharacterData> characters, Attribute attribute1, Attribute attribute2, Attribute attribute3, Attribute attribute4, Attribute attribute5 )
		{
			// Keeps a character when its master Attribute1 equals any of the five values cast to
			// int; a None argument just adds None's value as one more allowed match.
			var list = characters.Where( ( CharacterData data ) => ( m_masterDB.GetCharacter( data.ID ).Attribute1 == (int)attribute1
																	|| m_masterDB.GetCharacter( data.ID ).Attribute1 == (int)attribute2
																	|| m_masterDB.GetCharacter( data.ID ).Attribute1 == (int)attribute3
																	|| m_masterDB.GetCharacter( data.ID ).Attribute1 == (int)attribute4
																	|| m_masterDB.GetCharacter( data.ID ).Attribute1 == (int)attribute5
																	) );

			return list.ToList();
		}

		//----------------------------------------------------
		// Filter_Rank
		// 説明　：　レアリティフィルタ
		//----------------------------------------------------
		private List<CharacterData> Filter_Rank( List<CharacterData> characters, List<int> ranks )
		{
			// Keeps entries whose master Rank is in ranks, which holds only the values 1 to 6 from
			// the checked Rank options.
			var list = characters.Where( ( CharacterData data ) => ( ranks.Contains( m_masterDB.GetCharacter( data.ID ).Rank ) ) );

			return list.ToList();
		}

		//--------------------------------------------------
		// Filter_Evolution
		// 説明　：　進化フィルタ
		//--------------------------------------------------
		private List<CharacterData> Filter_Evolution( List<CharacterData> characters )
		{
			// Keeps entries whose master EvolutionID is zero or greater.
			var list = characters.Where( ( CharacterData data ) => ( m_masterDB.GetCharacter( data.ID ).EvolutionID >= 0 ) );

			return list.ToList();
		}

		private List<CharacterData> Filter_Exp( List<CharacterData> characters )
		{
			// Exact, case-sensitive match on the master Tag string; Filter_Money and Filter_Add
			// differ only in the tag, with Filter_Add serving the StatusUp option.
			var list = characters.Where( ( CharacterData data ) => ( m_masterDB.GetCharacter( data.ID ).Tag == "Exp" ) );

			return list.ToList();
		}

		private List<CharacterData> Filter_Money( List<CharacterData> characters )
		{
			var list = characters.Where( ( CharacterData data ) => ( m_masterDB.GetCharacter( data.ID ).Tag == "Money" ) );

			return list.ToList();
		}

		private List<CharacterData> Filter_Add( List<CharacterData> characters )
		{
			var list = characters.Where( ( CharacterData data ) => ( m_masterDB.GetCharacter( data.ID ).Tag == "Add" ) );

			return list.ToList();
		}

		private List<CharacterData> Filter_Like( List<CharacterData> characters )
		{
			// Like and Lock read flags on the owned character data, not the master record.
			var list = characters.Where( ( CharacterData data ) => ( data.likeFlag ) );

			return list.ToList();
		}

		private List<CharacterData> Filter_Lock( List<CharacterData> characters )
		{
			var list = characters.Where( ( CharacterData data ) => ( data.lockFlag ) );

			return list.ToList();
		}
	}
}
