/*
 * A bomb that fires shotCount homing bullets shotDelay apart, cycling through five fixed launch
 * angles and the prefab list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
	public class BombHoming : BombBase
	{
		#region public field.

		#endregion
		
		#region private field.

		#endregion

		#region serialize field.

		[SerializeField]
		HomingBullet.HomingType m_homingType;

		[SerializeField]
		List<GameObject> m_bulletPrefabs = null;

		/// <summary>
		/// These indices are fields, so cycling carries across Fire calls: after 7 shots (180, 135,
		/// 90, 45, 0, 180, 135) the next Fire starts at 90.
		/// </summary>
		int m_angleIdx = 0;
		int m_bulletIdx = 0;
		float[] m_shotAngles = new float[] { 180, 135, 90, 45, 0 };

		#endregion

		#region public method.

		public override IEnumerator Fire(Ball ball, float angle)
		{
			BombStart(ball);
			for (int i = 0; i < this.shotCount; i++)
			{
				SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();
				var bullet = CreateBullet(m_bulletPrefabs[m_bulletIdx], transform.position) as HomingBullet;
				bullet.homingType = m_homingType;
				bullet.shotAngle = m_shotAngles[m_angleIdx];
				bullet.penetration = this.penetration;
				// Each bullet gets its own copy of the target tags.
				bullet.targetTags = new List<string>(this.targetTags);

				m_angleIdx = (m_angleIdx + 1) % m_shotAngles.Length;
				m_bulletIdx = (m_bulletIdx + 1) % m_bulletPrefabs.Count;
				yield return new WaitForSeconds(shotDelay);
			}
			BombEnd(ball);
			yield break;
		}

		#endregion
	}
}
