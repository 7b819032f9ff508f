/*
 * Fires fans of evenly spaced bullets. Each volley aims once, spawns shotCount bullets at this
 * object spread across shotRange around that angle, and waits shotDelay; shotEndFlag is set after
 * the last volley.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.Actor;

namespace MelmeRa.Weapon {
	public class XWayShot : ShotBase {
		[SerializeField] private GameObject m_bulletPrefab; // 発射する弾のプレファブ
		
		// 更新前半部にて使われる
		public override void Fire() {
			shotEndFlag = false;
			StartCoroutine(_Fire());
		}
		
		// 弾を順次生成する
		private IEnumerator _Fire() {
			for (int i = 0; i < rapidShotCount; i++) { // 弾を指定連射回数分発射する
				GameAudioManager.Instance.shotSE.Play();
				float angle = AimAngle(targetTags, transform.position);
				// With a single bullet the spread formula would divide by zero, so a shotCount of
				// 1 or less fires one bullet straight along the aimed angle.
				if(shotCount > 1) {
					for (int j = 0; j < shotCount; j++) { // shotCount設定数分玉を出す
						Bullet bullet = CreateBullet(m_bulletPrefab, transform.position);
						// The fraction minus 0.5 runs from -0.5 to 0.5, so shotCount 3 with
						// shotRange 45 gives offsets of -22.5, 0 and 22.5.
						bullet.shotAngle = angle + shotRange * ((float)j / ((float)shotCount - 1) - 0.5f);
					}
				} else {
					Bullet bullet = CreateBullet(m_bulletPrefab, transform.position);
					bullet.shotAngle = angle;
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
