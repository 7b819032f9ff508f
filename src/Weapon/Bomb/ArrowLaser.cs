/*
 * A bomb that boosts the ball, plays the laser sound once, then spawns rapidShotCount lasers 0.1
 * seconds apart before restoring the ball.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
	public class ArrowLaser : BombBase
	{
		#region public field.

		#endregion
		
		#region private field.

		#endregion

		#region serialize field.

		[SerializeField]
		GameObject m_laserPrefab = null;

		#endregion

		#region public method.

		public override IEnumerator Fire(Ball ball, float angle)
		{
			BombStart(ball);
			SingletonMonoBehaviour<GameAudioManager>.Instance.laserSE.Play();
			for (int i = 0; i < rapidShotCount; i++)
			{
				// The angle is truncated, so 45.7 degrees fires at 45.
				CreateLaser(m_laserPrefab, (int)angle);
				yield return new WaitForSeconds(0.1f);
			}
			BombEnd(ball);
			yield break;
		}

		#endregion
	}
}
