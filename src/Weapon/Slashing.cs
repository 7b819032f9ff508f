/*
 * Fires slashing projectiles in a burst like Shotgun's, with three differences. The aimed angle is
 * added before the spawn offset is computed, the offset radius is fixed at CIRCLE_RAD instead of
 * shotRad, and each projectile gets m_slashRotateSpeed as its rotateSpeed. Volleys repeat
 * rapidShotCount times, shotDelay apart, and then shotEndFlag is set.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.Actor;

namespace MelmeRa.Weapon {
	public class Slashing : ShotBase {
		private const float CIRCLE_RAD = 0.4f;
		[SerializeField] private GameObject m_bulletPrefab; // 発射する弾のプレファブ
		[SerializeField] private float m_slashRotateSpeed = 20.0f;

		// 更新前半部にて使われる
		public override void Fire() {
			shotEndFlag = false;
			StartCoroutine(_Fire());
		}

		// 弾を順次生成する
		private IEnumerator _Fire() {
			GameAudioManager.Instance.slashSE.Play();
			float range = shotRange / 2.0f;
			for (int i = 0; i < rapidShotCount; i++) { // 弾を指定連射回数分発射する
				for (int j = 0; j < shotCount; j++) { // 指定弾数にて扇射撃を行う
					// Aim is resolved per projectile, so under RandomTarget each projectile may
					// aim at a different target.
					float angle = Random.Range(-range, range) + AimAngle(targetTags, transform.position);
					Vector2 pos = transform.position;
					pos.x += Mathf.Cos(angle * Mathf.Deg2Rad * j) * CIRCLE_RAD;
					pos.y += Mathf.Sin(angle * Mathf.Deg2Rad * j) * CIRCLE_RAD;
					Bullet bullet = CreateBullet(m_bulletPrefab, pos);
					bullet.rotateSpeed = m_slashRotateSpeed;
					bullet.shotAngle = angle;
				}
				// The delay also follows the last volley: 3 volleys at a delay of 0.2 keep
				// shotEndFlag false for about 0.6 seconds.
				yield return new WaitForSeconds(shotDelay);
			}
			shotEndFlag = true;
			yield break;
		}
		#region UNet { void UNetVersion() } OnSerialize OnDeserialize

		void UNetVersion()
		{
		}

		public override bool OnSerialize (NetworkWriter writer, bool forceAll)
		{
			bool __dirty = false;
			
			__dirty |= base.OnSerialize(writer, forceAll);
			
			return __dirty;
		}
		
		public override void OnDeserialize (NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}

		#endregion
	}
}
