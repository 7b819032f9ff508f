/*
 * A bomb that fires rapidShotCount rings of shotCount bullets, shotDelay apart. Each ring starts
 * 0.1 units out from the bomb and uses the next prefab in turn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
	public class BombCircleShot : BombBase
	{
		#region public field.

		#endregion
		
		#region private field.

		#endregion

		#region serialize field.

		[SerializeField]
		GameObject[] m_bulletPrefabs = null;

		#endregion

		#region public method.

		public override IEnumerator Fire(Ball ball, float angle)
		{
			BombStart(ball);
			int prefabIdx	= 0;

			// With shotCount 8 the spacing is 45 degrees, and each ring turns half a step, 22.5
			// degrees, from the last so its bullets fill the gaps.
			float r = 360f / this.shotCount;
			float shiftAngle = 0;

			for (int i = 0; i < rapidShotCount; i++)
			{
				SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();
				for (int j = 0; j < this.shotCount; j++)
				{
					Vector2 bulletPos = transform.position;
					float shift = shiftAngle * Mathf.Deg2Rad;
					bulletPos.x += Mathf.Cos((r * Mathf.Deg2Rad) * j + shift) * 0.1f;
					bulletPos.y += Mathf.Sin((r * Mathf.Deg2Rad) * j + shift) * 0.1f;

					var bullet = CreateBullet(m_bulletPrefabs[prefabIdx], bulletPos);
					bullet.shotAngle = r * j + shiftAngle;
					bullet.reflectionCount = this.reflectionCount;
					bullet.penetration = this.penetration;
				}
				// Prefabs cycle, wrapping to the first after the last.
				prefabIdx = (prefabIdx + 1) % m_bulletPrefabs.Length;
				 shiftAngle += r * 0.5f;
				yield return new WaitForSeconds(shotDelay);
			}
			BombEnd(ball);
			yield break;
		}

		#endregion
	}
}
