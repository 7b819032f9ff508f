/*
 * Fires a shotgun burst. Each volley spawns shotCount bullets just off this object, each turned
 * from the aimed direction by a random offset within half of shotRange. Volleys repeat
 * rapidShotCount times, shotDelay apart, before shotEndFlag is set again.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.Actor;

namespace MelmeRa.Weapon {
	public class Shotgun : ShotBase {
		[SerializeField] private GameObject m_bulletPrefab; // 発射する弾のプレファブ

		// 更新前半部にて使われる
		public override void Fire() {
			shotEndFlag = false;
			StartCoroutine(_Fire());
		}
		
		// 弾を順次生成する
		private IEnumerator _Fire() {
			GameAudioManager.Instance.shotSE.Play();
			// Half the spread goes on each side: shotRange 45 gives offsets between -22.5 and 22.5
			// degrees.
			float range = shotRange / 2.0f;
			for (int i = 0; i < rapidShotCount; i++) { // 弾を指定連射回数分発射する
				for (int j = 0; j < shotCount; j++) { // 指定弾数にて扇射撃を行う
					float angle = Random.Range(-range, range);
					Vector2 pos = transform.position;
					pos.x += Mathf.Cos(angle * Mathf.Deg2Rad * j) * shotRad;
					pos.y += Mathf.Sin(angle * Mathf.Deg2Rad * j) * shotRad;
					Bullet bullet = CreateBullet(m_bulletPrefab, pos);
					// Aim is resolved per pellet, so under RandomTarget the pellets may head
					// toward different targets.
					bullet.shotAngle = angle + AimAngle(targetTags, transform.position);
				}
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
