/*
 * Launches meteor bullets, shotCount per volley over rapidShotCount volleys, with a shot sound and
 * a shotDelay wait for each one. Each meteor is created at the fixed point (10, 10) rather than at
 * this object, and its meteorTarget comes from aimType.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.THStrike;
using MelmeRa.Actor;

namespace MelmeRa.Weapon{
    //流星群攻撃クラス
	public class MeteorShot : ShotBase{
		//バレットのプレハブ
		[SerializeField] GameObject m_meteorPrefab;

        void Start(){
		}

        //攻撃判定を出す
		public override void Fire(){
			shotEndFlag = false;
			// Example: rapidShotCount 2 and shotCount 3 make six meteors and six shotDelay waits
			// before shotEndFlag is set.
			StartCoroutine (_Fire ());
		}

		//攻撃
        IEnumerator _Fire(){
            //射撃のレートの数だけ
			for (int i = 0; i < rapidShotCount; i++) {
                //射撃する回数だけ
				for (int j = 0; j < shotCount; j++) {
                    //GameAudioManagerから射撃のSEを取得する
					var se = SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE;
					se.Play ();

					//プレハブを生成
					MeteorBullet bullet = CreateBullet (m_meteorPrefab, new Vector2(10.0f, 10.0f)) as MeteorBullet;

					//攻撃判定からバレットの誘導する方向を決める
					switch (aimType) {
						//ランダムのターゲット
						case AimType.RandomTarget:{
							bullet.meteorTarget = MeteorBullet.MeteorTarget.Random;
							break;
						}
						//近くのターゲット
						case AimType.NearTarget:{
							bullet.meteorTarget = MeteorBullet.MeteorTarget.Near;
							break;
						}
						//遠くのターゲット
						case AimType.FarTarget:{
							bullet.meteorTarget = MeteorBullet.MeteorTarget.Far;
							break;
						}
						// Any aimType not listed above gets a random target, matching
						// RandomTarget.
						default:{
							bullet.meteorTarget = MeteorBullet.MeteorTarget.Random;
							break;
						}

					}

					//指定時間待ち
					yield return new WaitForSeconds (shotDelay);
				}
			}

            //射撃終了
			shotEndFlag = true;
		}
    }
}
