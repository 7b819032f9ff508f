/*
 * Fires fans of lasers toward the angle AimAngle gives for targetTags, recomputed from the current
 * position each volley. With more than one shot the lasers spread evenly across shotRange centred
 * on that angle; with one or fewer, a single laser goes straight at it.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;

namespace MelmeRa.Weapon{
    //ターゲットの方向に細かく攻撃するクラス
	public class XWayLaser : ShotBase{
		//レーザーのプレハブ
		[SerializeField] GameObject m_laserPrefab;
        
        //攻撃判定を出す
		public override void Fire(){
			shotEndFlag = false;
            
            //GameAudioManagerからレーザーのSEを取得する
            var se = SingletonMonoBehaviour<GameAudioManager>.Instance.laserSE;
            se.Play ();
			// Spread example: angle 30, shotRange 60 and shotCount 3 give offsets -30, 0 and +30,
			// so lasers fire at 0, 30 and 60; angles are truncated to whole degrees.
			StartCoroutine (_Fire ());
		}
        
		//攻撃
        IEnumerator _Fire(){
            //射撃のレートの数だけ
			for (int i = 0; i < rapidShotCount; i++) {
                //ターゲットを狙う角度の取得
				var angle = AimAngle (targetTags, transform.position);

                //射撃する回数が1より多いなら
				if (1 < shotCount) {
                    //射撃する回数だけ
					for (int j = 0; j < shotCount; j++) {
                        //指定方向にプレハブを生成する
						CreateLaser (m_laserPrefab, (int)(angle + shotRange * ((float)j / ((float)shotCount - 1.0f) - 0.5f)));
					}
				} else {
                    //狙う角度にプレハブを生成する
                    CreateLaser (m_laserPrefab, (int)(angle));
				}
                
                //指定時間待ち
                yield return new WaitForSeconds (shotDelay);
			}

            //射撃終了
			shotEndFlag = true;
		}
    }
}
