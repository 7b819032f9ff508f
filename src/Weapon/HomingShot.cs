/*
 * Fires homing bullets, shotCount per volley over rapidShotCount volleys, each with its own shot
 * sound and a following shotDelay wait. Launch angles and prefabs rotate through m_shotAngles and
 * m_bulletPrefabs; both indices persist across Fire calls, so a new attack continues where the
 * last one stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.Actor;

namespace MelmeRa.Weapon{
    //追尾攻撃クラス
	public class HomingShot : ShotBase{
		//半径
		const float CIRCLE_RAD = 0.1f;
		
		//バレットのプレハブ
		[SerializeField] List<GameObject> m_bulletPrefabs;

		//角度
		private float[] m_shotAngles = { 180.0f, 135.0f, 90.0f, 45.0f, 0.0f };
		//角度のインデックス
		private int m_angleIdx;
		//バレットのインデックス
		private int m_bulletIdx;

        void Start(){
		}
        
        //攻撃判定を出す
		public override void Fire(){
			shotEndFlag = false;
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
					// Each bullet takes the next angle and prefab: with three bullets per attack
					// the first attack uses 180, 135 and 90, the next starts at 45, then 0, then
					// wraps to 180; with two prefabs the bullets alternate between them.
					se.Play ();

					//プレハブを生成
					HomingBullet bullet = CreateBullet (m_bulletPrefabs [m_bulletIdx], transform.position) as HomingBullet;
                    //バレットの射撃角度を決める
					bullet.shotAngle = m_shotAngles [m_angleIdx];
                    //配置を変える
					m_angleIdx = (m_angleIdx + 1) % m_shotAngles.Length;
                    //バレットを変える
					m_bulletIdx = (m_bulletIdx + 1) % m_bulletPrefabs.Count;

                    //攻撃判定からバレットの誘導する方向を決める
					switch (aimType) {
                        //遠くのターゲット
                        case AimType.FarTarget: {
							bullet.homingType = HomingBullet.HomingType.FarTarget;
							break;
						}
                        //近くのターゲット
                        case AimType.NearTarget: {
							bullet.homingType = HomingBullet.HomingType.NearTarget;
							break;
						}
                        //ランダムターゲット
                        case AimType.RandomTarget: {
							bullet.homingType = HomingBullet.HomingType.RandomTarget;
							break;
						}
						// Any other aimType falls back to random homing, the same as RandomTarget.
						default: {
							bullet.homingType = HomingBullet.HomingType.RandomTarget;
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
