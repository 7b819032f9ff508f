/*
 * Spawns stationary, penetrating explosion bullets at this object's position, one per volley over
 * rapidShotCount volleys spaced by shotDelay, each given shotRad as its explosion range. The
 * explosion sound plays once when the coroutine begins; unlike Explosion, no timed Destroy is
 * scheduled here.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;

namespace MelmeRa.Weapon{
	//範囲内爆発の攻撃クラス
	public class RangeExplosion : ShotBase{
		//バレットのプレハブ
		[SerializeField] GameObject m_bulletPrefab;

		//攻撃開始の関数
		public override void Fire(){
			shotEndFlag = false;
			StartCoroutine(_Fire());
		}
		
		//攻撃
        IEnumerator _Fire(){
            //GameAudioManagerから爆発のSEを取得する
			var se = SingletonMonoBehaviour<GameAudioManager>.Instance.explosionSE;
			// Speed 0 keeps each bullet at the point where it was spawned.
			se.Play();

            //射撃のレートの数だけ
			for (int i = 0; i < rapidShotCount; i++) {
				//プレハブを生成する
				RangeExplosionBullet bullet = CreateBullet(m_bulletPrefab, transform.position) as RangeExplosionBullet;

				//弾速を0にしてその場にとどまるようにする
				bullet.speed = 0.0f;
				//飛距離を999
				bullet.limitDistance = 999.0f;
                //貫通を有効にする
				bullet.penetration = true;
                //爆発の範囲をshotRadにする
				bullet.explosionRange = shotRad;

                //指定時間待ち
				yield return new WaitForSeconds(shotDelay);
			}

            //射撃終了
			shotEndFlag = true;
		}
	}
}
