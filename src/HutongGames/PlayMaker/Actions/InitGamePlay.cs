/*
 * Sets up a new play session when the state is entered. It resets the game master's per-stage
 * counters and spawns one ball per team slot from the selected team's character data. It sums the
 * balls' life into one shared player life object, wires up the UI and damage listener, and builds
 * the scrolling ground from stage prefabs. It then records play count and quest state before
 * starting the BGM, all synchronously in OnEnter.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa;
using MelmeRa.Actor;
using MelmeRa.GameStage;
using MelmeRa.BridavoUI;

namespace HutongGames.PlayMaker.Actions
{
	// ゲームの初期設定
	public class InitGamePlay : FsmStateAction {

		/// <summary>
		/// Spawn points indexed by team slot; they need at least TeamID.COUNT entries.
		/// </summary>
		public FsmGameObject[] m_player_positions;
		public AudioSource m_audioSource;
		public CharacterBase m_playerLife;	// プレイヤー全体のライフ

		// ボールプレハブ
		public FsmGameObject m_ballPrefab;
		// GroundScrollコンポーネント
		public GroundScroll m_groundScroll;

        public override void OnEnter()
		{
			GameMaster gameMaster = SingletonMonoBehaviour<GameMaster>.Instance;
			MasterDB db = SingletonMonoBehaviour<MasterDB>.Instance;

			// BGM
            m_audioSource.clip = gameMaster.bgmList[gameMaster.levelData.stageBGM];
			// ステージ内の敵を倒した数
			gameMaster.enemyKillCount = 0;
			gameMaster.stageIndex = 0;

            gameMaster.maxDamageCount = 0;
            gameMaster.maxHitCount = 0;

			gameMaster.hitCount = 0;
			gameMaster.damageCount = 0;
			gameMaster.speedClearTurnCount = gameMaster.levelData.speedClearTurn;
			gameMaster.isGameClear = false;
			gameMaster.dropItems.Clear();

			// ステージ評価を設定
			gameMaster.stageScore = MelmeRa.THStrike.GameMath.StageEvaluation(gameMaster.levelData);

			// ヒットカウンタリセット
            HitCounter.ResetCount();

			// ボールリストクリア
			Ball.ballList.Clear();

			// The team's guidArray supplies one character per slot i in the spawn loop below.
			MelmeRa.THStrike.TeamID team = SingletonMonoBehaviour<MasterDB>.Instance. GetTeam(db.GetTeamID());
			for(int i = 0; i < MelmeRa.THStrike.TeamID.COUNT; i++)
			{
				GameObject obj = GameObject.Instantiate(m_ballPrefab.Value, m_player_positions[i].Value.transform.position, Quaternion.identity);
				Ball ball = obj.GetComponent<Ball>();

				// ステータス等に必要な値を入れる
				MelmeRa.THStrike.CharacterData data = db.GetBoxCharacter(team.guidArray[i]);

				ball.characterID = data.ID;
				ball.level = data.level;
                ball.addLife = data.addLife;
                ball.addAttack = data.addAttack;
                ball.addSpeed = data.addSpeed;
                ball.luck = data.luck;

				ball.GUID = data.GUID;

                // ボールの情報を設定
                ball.Setup();

                // Every ball gets the same shared life object as its damage target.
                ball.playerDamageTarget = m_playerLife;
            }

            Ball.playerLife = m_playerLife;

            GameUI.Instance.SetBalls(Ball.ballList);

			// プレイヤーライフ計算
            m_playerLife.maxLifes.Add(0);

			for(int i = 0; i < MelmeRa.THStrike.TeamID.COUNT; i++)
			{
				// Indexing ballList by slot assumes the balls spawned above were added to the
				// list, cleared earlier, in spawn order; for example, if the balls had lives 100,
				// 80 and 120, max life would be 300.
				m_playerLife.maxLifes[0] += Ball.ballList[i].life;
			}
			m_playerLife.life = m_playerLife.maxLifes[0];

			// ボールのどれか1つに動かす権限渡す
			Ball.ballList[0].ballForce.isRun = true;

			// ライフゲージ設定
			GameUI.Instance.playerLifeGage.target = m_playerLife;
			GameUI.Instance.playerLifeGage.GageUpdate();

			GameUI.Instance.UpdateBombCount(Ball.ballList); // ボム集計表示更新

			// GroundScroll生成
			CreateStage(gameMaster.levelData);

			// リスナーの登録
			m_playerLife.onDamage.AddListener(OnPlayerDamage);

            gameMaster.gameStartTime = Time.realtimeSinceStartup;

			// プレイ回数加算
			int playCount = db.GetPlayCount((MelmeRa.THStrike.Difficulty)gameMaster.levelData.difficulty) + 1;
			db.SetPlayCount((MelmeRa.THStrike.Difficulty)gameMaster.levelData.difficulty, playCount);

			// アイテム回復設定
			MelmeRa.Manager.ItemManager.Instance.healingItem = gameMaster.levelData.stageItem.healingItem;
			MelmeRa.Manager.ItemManager.Instance.powerUpItem = gameMaster.levelData.stageItem.powerUpItem;
			MelmeRa.Manager.ItemManager.Instance.speedUpItem = gameMaster.levelData.stageItem.speedUpItem;
			MelmeRa.Manager.ItemManager.Instance.bombItem = gameMaster.levelData.stageItem.bombCountDownItem;
			MelmeRa.Manager.ItemManager.Instance.guideItem = gameMaster.levelData.stageItem.guideItem;
			// The life object is enabled only after its values, listener and gauge are set.
			m_playerLife.gameObject.SetActive(true);

			db.AddQuestClearState(gameMaster.levelData.GUID);

            // 運の獲得
            gameMaster.playerLuck = Ball.ballList[0].luck;

            m_audioSource.Play();
            Finish();
		}

		/// <summary>
		/// Refreshes the life gauge on each damage event; the damage amount is not used.
		/// </summary>
		void OnPlayerDamage(CharacterBase character, int damage)
		{
			GameUI.Instance.playerLifeGage.GageUpdate();
		}

        private void CreateStage(LevelFileData levelData)
        {
            m_groundScroll.groundImages = new List<GameObject>();

			// Loads four ground image prefabs named stageID_0 through stageID_3 under
			// Prefab/Stage/Image and parents each to the GroundScroll object.
			for (int i = 0; i < 4; i++) {
				
				GameObject imageSource = Resources.Load<GameObject> ("Prefab/Stage/Image/" + levelData.stageID + "_" + i);
				GameObject groundImage = UnityEngine.GameObject.Instantiate (imageSource, m_groundScroll.gameObject.transform, false);
				groundImage.transform.localPosition = Vector3.zero;
				// Setting the world position after the local position leaves each image at the
				// world origin, whatever the parent's offset.
				groundImage.transform.position = Vector3.zero;
				m_groundScroll.groundImages.Add (groundImage);
			}

			// Init runs only after groundImages holds all four images.
			m_groundScroll.Init();
        }
    }
}
