/*
 * Fires one laser per volley toward the angle NearTargetAimAngle gives for targetTags, recomputed
 * from this object's current position each volley so the aim follows movement between volleys. The
 * angle is truncated toward zero to whole degrees, so 44.9 becomes 44.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using MelmeRa.Actor ;

namespace MelmeRa.Weapon{
    //ロックオンの攻撃クラス
	public class LockOnLaser : ShotBase{
		//レーザーのプレハブ
		[SerializeField] GameObject m_laserPrefab;
        
        void Start(){
		}
        
        //攻撃判定を出す
		IEnumerator _Fire(){
            //射撃のレートの数だけ
			for (int i = 0; i < rapidShotCount; i++) {
                //指定方向にプレハブを生成する
				CreateLaser (m_laserPrefab, (int)(NearTargetAimAngle (targetTags, transform.position)));

                //指定時間待ち
				yield return new WaitForSeconds (shotDelay);

			}
            //射撃終了
			shotEndFlag = true;
		}
        
		//攻撃判定を出す
		public override void Fire(){
			shotEndFlag = false;

            //GameAudioManagerからレーザーのSEを取得する
            var se = SingletonMonoBehaviour<GameAudioManager>.Instance.laserSE;
            se.Play ();
			StartCoroutine (_Fire ());
		}
	}
}
