/*
 * Draws a five-pointed star of stationary bullets around this object, then releases them together.
 * For each volley, CreateStar traces five edges with CreateLineBullet, placing shotCount bullets
 * per edge 0.02 seconds apart. It then sets every bullet of that star to bulletSpeed and waits
 * shotDelay. shotEndFlag is set after the last volley.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace MelmeRa.Weapon {
	public class StarShot : ShotBase{
		[SerializeField] private GameObject m_bulletPrefab; // 発射する弾のプレファブ
		private List<Actor.Bullet> m_bulletList = new List<Actor.Bullet>();

		// 更新前半部にて使われる
		public override void Fire() {
			shotEndFlag = false;
			StartCoroutine(_Fire());
		}

		private IEnumerator CreateLineBullet(Vector2 start, Vector2 end, int bCount) {
			// Positions run from start up to, but not including, end, since the next edge begins
			// there: bCount 4 uses 0, 0.25, 0.5 and 0.75.
			float space = 1.0f / bCount;
			Vector2 pos = Vector2.zero;
			// Perpendicular to the edge: the end-to-start direction turned by 90 degrees.
			float angle = Mathf.Atan2(start.y - end.y,start.x -end.x) * Mathf.Rad2Deg + 90.0f;
			for (int i = 0; i < bCount; i++) {
				GameAudioManager.Instance.shotSE.Play();
				pos = Vector2.Lerp(start, end, space * i);
				Actor.Bullet bullet = CreateBullet(m_bulletPrefab, pos);
				bullet.speed = 0.0f;
				bullet.shotAngle = angle;
				m_bulletList.Add(bullet);
				yield return new WaitForSeconds(0.02f);
			}
		}

		private IEnumerator CreateStar() {
			m_bulletList.Clear();
			float starSize = shotRad;
			Vector2 start = transform.position;
			start.y += starSize;
			// This is 144 degrees. Rotating the current point by it about this object visits every
			// second vertex of a pentagon, so five edges close the star back at the top point.
			float rad = (Mathf.PI * 2) / 5 * 2;
			for(int i = 0; i < 5; i++) {
				float px = start.x - transform.position.x;
				float py = start.y - transform.position.y;
				Vector2 end;
				end.x = px * Mathf.Cos(rad) - py * Mathf.Sin(rad) + transform.position.x;
				end.y = px * Mathf.Sin(rad) + py * Mathf.Cos(rad) + transform.position.y;
				yield return StartCoroutine(CreateLineBullet(start, end, shotCount));
				start = end;
			}
			foreach (Actor.Bullet bullet in m_bulletList) {
				bullet.speed = bulletSpeed;
			}
			yield break;
		}

		// 弾を順次生成する
		private IEnumerator _Fire() {
			for (int i = 0; i < rapidShotCount; i++) { // 弾を指定連射回数分発射する
				yield return StartCoroutine(CreateStar());
				yield return new WaitForSeconds(shotDelay);
			}
			m_bulletList.Clear();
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
