/*
 * Turns contact with a moving ball tagged m_targetTag into an attack by every weapon in m_shot,
 * aimed at that ball and owned by player. shotFlag is armed from outside; the contact paths fire
 * only while it is set and clear it as they fire. OnTriggerStay2D picks a single-player path,
 * where sleep or swoon can spend the shot, or a multiplayer path that only the server runs; Fire
 * lets other code trigger the weapons directly with its own damage scale.
 */
using UnityEngine;
using UnityEngine.Networking;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon{
    [RequireComponent(typeof(CircleCollider2D))]
    [RequireComponent(typeof(Rigidbody2D))]
    //プレイヤーが攻撃受けたら射撃するクラス
    public class PlayerShotTrigger : NetworkBehaviour {
		//射撃フラグ
		private bool m_shotFlag = false;
		//射撃フラグのプロパティ
		public bool shotFlag{
			get{ return m_shotFlag; }
			set{ m_shotFlag = value; }
		}
		//攻撃側のプレイヤー
		public Ball player{ get; set; }

		//武器攻撃を入れる配列
		[SerializeField] ShotBase[] m_shot;
		//射撃するプレイヤーのタグ
		[SerializeField] string m_targetTag = "Player";

        void Start(){
		}
        
		//プレイヤーが当たったら
		void OnTriggerStay2D(Collider2D col){
			//ゲームがシングルプレイなら
			if (!SingletonMonoBehaviour<GameMaster> .Instance.isMultiPlay) {
				OnSingleTriggerStay2D (col);
			} else {
				OnMultiTriggerStay2D (col);
			}
		}
        
		//プレイヤーが当たったら
		void OnSingleTriggerStay2D(Collider2D col){
            //プレイヤーがアクティブ状態だったら
			if (player.isActive) {
				// Nothing happens while the owning player is active; player is read first, so it
				// must be assigned before any contact.
				return;
			}
            
            //攻撃受けた相手のタグが対象のタグだったら
			if (col.gameObject.tag == m_targetTag) {
                //相手のボールを取得する
				Ball ball = col.gameObject.GetComponent<Ball> ();
                //ボールがあったら
				if (ball) {
                    //攻撃側のプレイヤーの状態異常の数だけ
					foreach (var ailment in player.statusAilments) {
						// A sleep or swoon on the owner spends the armed shot without firing and
						// clears both ailments, whichever was found; the scan stops at the first
						// of them.
						switch (ailment.statusAilmentType) {
							case StatusAilment.Sleep:
								m_shotFlag = false;
								player.AilmentHealing (StatusAilment.Sleep, false);
								player.AilmentHealing (StatusAilment.Swoon, false);
								return;
							case StatusAilment.Swoon:
								m_shotFlag = false;
								player.AilmentHealing (StatusAilment.Sleep, false);
								player.AilmentHealing (StatusAilment.Swoon, false);
								return;
						}
					}

					//射撃可能で相手が動いていたら
					if (m_shotFlag && ball.isMoved) {
						// Clearing the flag before firing keeps later stay callbacks from firing
						// again while the balls remain in contact.
						m_shotFlag = false;
						//武器攻撃を入れる配列の数だけ
						foreach (var shot in m_shot) {
                            //ターゲットのボールを配列に入れた武器のボールと同じにする
                            shot.targetBall = ball;
                            //ダメージのスケールを1にする
                            shot.damageScale = 1.0f;
							shot.shotOwner = player;
                            //射撃
                            shot.Fire ();
						}
					}
				}
			}
		}
        
		//プレイヤーが当たったら
		void OnMultiTriggerStay2D(Collider2D col){
            //サーバーでないかプレイヤーがアクティブ状態なら何もしない
            if (!isServer || player.isActive) {
				// Only the server fires in multiplayer, and this path skips the ailment check that
				// the single-player path makes.
				return;
			}

			if (m_shotFlag) {
				if (col.gameObject.tag == m_targetTag) {
					Ball ball = col.gameObject.GetComponent<Ball> ();

					if (ball && ball.isMoved) {
						m_shotFlag = false;
						//武器攻撃を入れる配列の数だけ
						foreach (var shot in m_shot) {
                            //ターゲットのボールを配列に入れた武器のボールと同じにする
                            shot.targetBall = ball;
                            //ダメージのスケールを1にする
                            shot.damageScale = 1.0f;
							shot.shotOwner = player;
							//射撃
							shot.Fire ();

						}
					}

				}
			}
		}
        
		//射撃を外に出す
		public void Fire(Ball ball,float damageScale){

			// Unlike the contact paths, this fires without checking shotFlag, ailments or isMoved,
			// and clears the flag either way.
			m_shotFlag = false;
			//武器攻撃を入れる配列の数だけ
			foreach (var shot in m_shot) {
                //ターゲットのボールを配列に入れた武器のボールと同じにする
                shot.targetBall = ball;
                //引数のスケールを使う
                shot.damageScale = damageScale;
                shot.shotOwner = player;
                //射撃
                shot.Fire ();
			}



		}
	}
}
