/*
 * Spawns stationary, penetrating bullets at this object's position, one per volley over
 * rapidShotCount volleys spaced by shotDelay, each removed 1.5 seconds after it is created. The
 * explosion sound plays once when the coroutine starts, not once per volley.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;

namespace MelmeRa.Weapon{
    //爆発攻撃クラス
	public class Explosion : ShotBase{
		//バレットのプレハブ
		[SerializeField] GameObject m_bulletPrefab;
        
        //攻撃判定を出す
		public override void Fire(){
			shotEndFlag = false;
			StartCoroutine (_Fire ());
		}
		//攻撃
        IEnumerator _Fire(){
			//GameAudioManagerから爆発のSEを取得する
			var se = SingletonMonoBehaviour<GameAudioManager>.Instance.explosionSE;
			// Speed 0 keeps each bullet at its spawn point, and the timed Destroy removes it after
			// 1.5 seconds even while later volleys are still being spawned.
			se.Play ();

            //射撃のレートの数だけ
			for (int i = 0; i < rapidShotCount; i++) {
				//プレハブを生成
				var bullet = CreateBullet(m_bulletPrefab, transform.position);

                //弾速を0にする
				bullet.speed = 0.0f;
				//飛距離制限を999に
				bullet.limitDistance = 999.0f;
                //貫通をon
				bullet.penetration = true;

                //指定した時間経ったら削除
				Object.Destroy (bullet.gameObject, 1.5f);

				//指定時間待ち
				yield return new WaitForSeconds (shotDelay);
			}

            //射撃終了
			shotEndFlag = true;
		}
    }
}
