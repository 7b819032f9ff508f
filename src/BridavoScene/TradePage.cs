using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

using MelmeRa.Manager;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
	/// <summary>
	/// Trade screen: lists every trade entry, then lets the player pick a box character to give up
	/// for that entry's reward.
	/// </summary>
	public class TradePage : PageBase
	{
		/*===============================================
		 * Editor
		 *=============================================*/
		[SerializeField]
		private GameObject m_mainPanel;//메인 패널
		[SerializeField]
		private GameObject m_dialogPrefab;
		[SerializeField]
		private GameObject m_waitDlgPrefab;
		[SerializeField]
		private GameObject m_tradeItemPrefab;//교환아이템 프리팹
		[SerializeField]
		private GameObject m_characterViewPrefab;//캐릭터 보기 프리팹
		[SerializeField]
		Transform m_contents;

		/*===============================================
		 * Private 변수
		 *=============================================*/
		private CharacterBox m_charaBox;//캐릭터 박스

		/*===============================================
		 * Unity 시스템
		 *=============================================*/
		protected override void Start()
		{
			base.Start();
			
			m_charaBox = CharacterBox.Instance;

			// The list is built over several frames, so the wait dialog stays up until every entry
			// is added.
			StartCoroutine( UpdateList() );
		}

		void OnDestroy()
		{
			// The character box is shared, so it is hidden here or it would stay visible after
			// this page goes away.
			m_charaBox.VisibleCharacterBox( false );
		}




		/// <summary>
		/// 아이템 리스트를 업데이트합니다.
		/// </summary>
		/// <returns>The list.</returns>
		IEnumerator UpdateList()
		{
			var textMgr = TextManager.Instance;

			var waitDlg = DialogBase.Create<WaitDialogBox>( m_waitDlgPrefab );
			waitDlg.caption = textMgr.GetText("PleaseWait");
			waitDlg.message = textMgr.GetText("DlgMessage35");
	
			//거래소 데이터
			List<TradeTable> tradeList = MasterDB.Instance.GetTradeList();

			foreach( TradeTable trade in tradeList )
			{
				var obj = GameObject.Instantiate( m_tradeItemPrefab );
				TradeItem tradeItem = obj.GetComponent<TradeItem>();
				tradeItem.SetTradeData( trade );
				
				//아이템선택시 콜백
				tradeItem.onItemClick.AddListener( OnItemClick );

				//부모 설정
				obj.transform.SetParent( m_contents, false );

				// One entry per frame keeps a long trade list from stalling a single frame.
				yield return null;
			}

			// Closed only after the loop ends, so an empty trade list still closes the dialog
			// right away.
			waitDlg.Close();

			yield break;
		}

		/// <summary>
		/// 아이템 선택시 발생하는 콜백
		/// </summary>
		/// <param name="item">Item.</param>
		void OnItemClick( TradeItem item )
		{
			var textMgr = TextManager.Instance;//문자열 

			m_mainPanel.SetActive( false );//메인 패널을 닫고
			m_charaBox.VisibleCharacterBox( true );//캐릭터 박스를 보인다
			
			//돌아가기 버튼 콜백
			m_charaBox.onReturnCallback = ()=>
			{
				//캐릭터 박스를 닫고.
				m_charaBox.VisibleCharacterBox( false );
				//메인페이지를 표시한다.
				m_mainPanel.SetActive( true );
			};

			//캐릭터 박스 아이콘을 클릭 하였을때 발생하는 콜백
			m_charaBox.onClickIconCallback = (CharacterCell icon)=>
			{
				//잠겨져 있는 캐릭터면 무시한다.
				if( icon.data.lockFlag == true )
					return;

				//거래 후 4마리 이하로 남게 되면 거래하지 않음.
				if( MasterDB.Instance.GetBoxCharacterCount() - 1 <= 4 )
				{
					var dialog = DialogBase.Create( m_dialogPrefab ) as DialogBox;
					dialog.rightButtonEnable = false;
					dialog.leftButtonText = textMgr.GetText("OK");
					dialog.message = textMgr.GetText("DlgMessage11");
					return;
				}

				//거래할 캐릭터 랭크
				int rank = 0;
				//클릭한 캐릭터 
				var characterData = MasterDB.Instance.GetCharacter( icon.data.ID );
				// A character qualifies only if its rank and its luck each reach the entry's
				// minimum; locked characters are refused before that.
				rank = characterData.Rank;
				
				if( rank < item.rank )
				{
					//랭크부족 메시지
					var dialog = DialogBase.Create( m_dialogPrefab ) as DialogBox;
					dialog.rightButtonEnable = false;
					dialog.leftButtonText = textMgr.GetText("OK");
					dialog.message = textMgr.GetText("DlgMessage32");
					return;
				}
				
				if( icon.data.luck < item.luck )
				{
					//행운값 부족 메시지.
					var dialog = DialogBase.Create( m_dialogPrefab ) as DialogBox;
					dialog.rightButtonEnable = false;
					dialog.leftButtonText = textMgr.GetText("OK");
					dialog.message = textMgr.GetText("DlgMessage31");
					return;
				}

				//거래할건지 묻는 다이얼로그
				var dlg = DialogBase.Create( m_dialogPrefab ) as DialogBox;
				dlg.leftButtonText = textMgr.GetText("OK");
				dlg.rightButtonText = textMgr.GetText("Cancel");
				dlg.message = string.Format( textMgr.GetText("DlgMessage33"), item.itemName );

				//버튼 클릭시 콜백
				dlg.onButtonClickCallback = ()=>
				{
					// Only the left OK button trades; Cancel just lets the dialog close and leaves
					// the box untouched.
					if( dlg.isLeftButton )
					{
						//박스에서 뺀다.
						MasterDB mgr = MasterDB.Instance;
						// The traded character leaves its team before it is deleted from the box,
						// so no team keeps a deleted entry.
						mgr.RemoveTeam( icon.data );
						
						//타입에 따라 
						switch( item.itemType )
						{
						case ItemType.Character:
						{
							//추가
							var chara = mgr.GetCharacter( item.id );
							// A new CharacterData for each count; a count of zero or less adds nothing.
							for( int i=0; i<item.count; ++i )
							{
								var chardata = new CharacterData();
								chardata.ID = chara.ID;
								mgr.AddBoxCharacter( chardata );
							}
						}
							break;
						case ItemType.Item:
							//아이템 추가
							mgr.AddItem( item.id, item.count );
							break;
						case ItemType.GoldCoin:
							//가챠 코인 추가
							mgr.AddGCoin( item.count );
							//메인씬에 Coin 개수 업데이트.
							MainScene.Instance.UpdateGatyaCoinCount();
							// Item types not listed here give no reward, yet the character is
							// still deleted below.
							break;
						}
						//박스에서 지운다.
						mgr.DeleteBoxCharacter( icon.data.GUID );
					
						//교환 성공 메시지
						var dialog = DialogBase.Create( m_dialogPrefab ) as DialogBox;
						dialog.message = string.Format( textMgr.GetText("DlgMessage34"), item.itemName );
						dialog.rightButtonEnable = false;
						dialog.leftButtonText = textMgr.GetText("OK");

						//메인 패널을 보여준다
						m_mainPanel.SetActive( true );
						//캐릭터 박스를 숨긴다.
						m_charaBox.VisibleCharacterBox( false );

		        		//save
		        		SingletonMonoBehaviour<MasterDB>.Instance.Save();
					}
				};

				return;
			};

			// A long press on an icon opens a character view instead of trading.
			m_charaBox.onClickIconStayCallback = (CharacterCell icon)=>
			{
				//prefab생성
				GameObject obj = GameObject.Instantiate( m_characterViewPrefab );
				//컴포넌트
				var view = obj.GetComponent<CharacterView>();
				//캐릭터 로드
				view.LoadCharacter( icon );
			};
		}
	}
}
