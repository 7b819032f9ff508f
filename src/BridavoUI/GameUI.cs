/*
 * Singleton in-game HUD for a party of four balls. SetBalls puts a character icon under each ball
 * slot and tags it with the slot index. UpdateBombCount shows each ball's remaining bomb turns,
 * UpdateIcon raises the active ball's icon, and UpdateDropText counts the drops by type. Tapping
 * an icon toggles the bomb marker of an active ball whose bomb is ready. Holding an icon opens a
 * character info view. The per-ball lists and the ball lists passed in are indexed 0 to 3 and need
 * at least four entries.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

using MelmeRa.BridavoUI;
using MelmeRa.THStrike;
using MelmeRa.BridavoScene;
using MelmeRa.Actor;

namespace	MelmeRa.BridavoUI
{
	/// <summary>
	/// ゲームっぽいUI
	/// </summary>
	public	class	GameUI	: SingletonMonoBehaviour<GameUI>
	{
		[SerializeField]
		private	GameObject					m_uiObj;

		[Space]
		[SerializeField]
		private	Text						m_scoreCount;
		[SerializeField]
		private	Text						m_itemCount;
		[SerializeField]
		private	Text						m_characterCount;
        [SerializeField]
        private Text                        m_speedClearCount;

		[Space]
		[SerializeField]
		private	List<GameObject>			m_ballIconObjects;
		[SerializeField]
		private	List<GameObject>			m_goImages;
		[SerializeField]
		private	List<Text>					m_bombCounts;
		[SerializeField]
		private	LifeGage					m_playerLifeGage;

		[Space]
		[SerializeField]
		private	GameObject					m_iconPrefab;
		[SerializeField]
		private	GameObject					m_menuPrefab;
		[SerializeField]
		private	GameObject					m_charaInfoPrefab;

		/// <summary>
		/// 選択しているボール
		/// </summary>
		private	Ball						m_selectedBall;

        /// <summary>
        /// 爆弾ボタンの有効フラグ
        /// </summary>
        public bool bombButtonInteractable { set; get; }

        /// <summary>
        /// スピードクリア時間表示テキスト
        /// </summary>
        public string speedClearCount
        {
            get { return m_speedClearCount.text; }
            set { m_speedClearCount.text = value; }
        }

        private void Start()
        {
            // The speed-clear time shows "--" until a value is assigned.
            m_speedClearCount.text = "--";    
        }

		/// <summary>
		/// ゲームスタート時に呼ばれるボールセット処理
		/// </summary>
		/// <param name="balls">ボールリスト</param>
		public	void	SetBalls(List<Ball> balls)
		{
			var masterDB	= SingletonMonoBehaviour<MasterDB>.Instance;

			for (int i = 0; i < 4; i++)
			{
				//オブジェクトの生成
				var char_data		= masterDB.GetCharacter(balls[i].characterID);
				var iconObj			= GameObject.Instantiate(m_iconPrefab);
				var iconCell		= iconObj.GetComponent<CharacterCell>();
				iconCell.data		= new CharacterData();
				iconCell.data.ID	= char_data.ID;
				iconCell.runAnimationLockAndLikeIcon = false;
				iconCell.visibleText = false;
				iconCell.markVisible = false;
				iconCell.UpdateIcon();
				// A tap and a long press on the icon route to the two handlers below.
				iconCell.onClick	= OnIconClick;
				iconCell.onClickStay	= OnIconClickStay;

				iconObj.transform.SetParent(m_ballIconObjects[i].transform, false);
				// OnIconClick reads this index back as a position in Ball.ballList, not in the
				// balls argument.
				iconCell.UserData	= i;
			}

			// Sets the initial bomb counters and hides the markers.
			UpdateBombCount(balls);
		}

        /// <summary>
        /// ドロップ取得数の表示を更新する
        /// </summary>
        /// <param name="dropItemList">ドロップアイテムリスト</param>
		public	void	UpdateDropText(List<DropItem> dropItemList)
		{
			int item		= 0;
			int score		= 0;
			int chara		= 0;
			foreach (var drop in dropItemList)
			{
				switch (drop.itemType)
				{
				case	ItemType.Character:
					chara++;
					break;
				case	ItemType.Item:
					item++;
					break;
				case	ItemType.Score:
					score++;
					break;
				// Unknown drop types are counted as items.
				default:
					item++;
					break;
				}
			}
			// For example, two score drops show "点x2".
			m_scoreCount.text		= "点x" + score;
			m_itemCount.text		= "アイテムx" + item;
			m_characterCount.text	= "キャラx" + chara;
		}

        /// <summary>
        /// 爆弾カウントを更新する
        /// </summary>
        /// <param name="ballList">ボールリスト</param>
		public	void			UpdateBombCount(List<Ball> ballList)
		{
			//遅延のためにここで呼んでるので毎回呼んでいる
			for (int i = 0; i < 4; i++)
			{
				//爆弾ターン数
				int n	= 0;
				//爆弾を持っている
				if (ballList[i].bomb)
				{
					// Remaining turns: bombTurn 5 with bombTurnCount 3 shows "2", zero shows "OK",
					// and no bomb gives -1 and shows "--". A count past bombTurn also shows "--".
					n = ballList[i].bomb.bombTurn - ballList[i].bomb.bombTurnCount;
				}
				//爆弾を持っていない
				else
				{
					n = -1;
				}

				// Every refresh also hides each ball's bomb marker.
				if (n == 0)	m_bombCounts[i].text	= "OK";
				else if (n > 0)	m_bombCounts[i].text	= "" + n;
				else			m_bombCounts[i].text	= "--";

				//爆弾ボタンの非表示
				m_goImages[i].SetActive(false);
			}
		}

        /// <summary>
        /// ゲーム中でのボールアイコンの表示更新
        /// </summary>
        /// <param name="activeBallIdx">アクティブになっているボール番号</param>
        /// <param name="ballList">ボールリスト</param>
		public	void	UpdateIcon(int activeBallIdx, List<Ball> ballList)
		{
			for (int i = 0; i < 4; i++)
			{
				// The icon is taken as the slot's first child, the one SetBalls placed there.
				var icon = m_ballIconObjects[i].transform.GetChild(0);
				if (activeBallIdx == i)
				{
					// The active ball's icon is lifted 10 units; the others sit at 0.
					icon.transform.localPosition = new Vector3(0, 10);
				}
				else
				{
					icon.transform.localPosition = new Vector3(0, 0);
				}
			}
		}

        /// <summary>
        /// ボールアイコンクリックコールバック
        /// </summary>
        /// <param name="icon">クリックしたアイコン情報</param>
		private void OnIconClick(CharacterCell icon)
		{
            //操作拒否中は何もしない
            if (!bombButtonInteractable)return;

			// UserData holds the slot index set in SetBalls.
			int	n			= (int)icon.UserData;
			var ball		= Ball.ballList[n];

			//爆弾を所持していなかったら何もしない
			if (!ball.bomb)
			{
				return;
			}

			// The remaining-turn formula is the same as in UpdateBombCount; only zero or fewer
			// turns lets the tap through.
			int turn	= ball.bomb.bombTurn - ball.bomb.bombTurnCount;
			//アクティブじゃない場合は何もしない
			//爆弾の残りターンが0ではない場合、OKマークが出ていない場合何もしない
			if (!ball.isActive || turn > 0)
                return;

            // Tapping the same ball toggles its flag. Tapping another ball clears the old ball's
            // flag and marker and flags the new one. With nothing selected, the ball is flagged.
            if (m_selectedBall == ball)
            {
                ball.bombFlag = !ball.bombFlag;
            }
            else if(m_selectedBall != null)
            {
                m_selectedBall.bombFlag = false;
                m_goImages[Ball.ballList.IndexOf(m_selectedBall)].SetActive(false);
                ball.bombFlag = true;
            }else{
	            ball.bombFlag = true;
            }

            // The selection is kept even when its flag has just been turned off, so the next tap
            // on it turns the flag back on.
            m_selectedBall = ball;
			// The marker follows the ball's flag.
			m_goImages[n].SetActive(ball.bombFlag);
		}

        /// <summary>
        /// ボール情報ビューにキャラ情報を表示
        /// </summary>
        /// <param name="icon">クリックしたアイコン情報</param>
		private void OnIconClickStay(CharacterCell icon)
		{
			var charInfoObj		= GameObject.Instantiate(m_charaInfoPrefab);
			var charInfo		= charInfoObj.GetComponent<CharacterInfo>();
			// The info view is built from the held icon's character data.
			charInfo.Init(icon.data);
		}

		/// <summary>
		/// インゲーム画面のメニューボタンのクリック
		/// </summary>
		public	void	OnMenuButtonClick()
		{
			// Each click instantiates a new menu.
			GameObject.Instantiate(m_menuPrefab);
		}

		/// <summary>
		/// プレイヤーのライフゲージ(lifegage)の取得
		/// </summary>
		public	LifeGage	playerLifeGage	{ get { return m_playerLifeGage; } }

        /// <summary>
        /// GameUIプロパティ
        /// </summary>
		public	GameObject	ui				{ get { return m_uiObj; } }
	}
}
