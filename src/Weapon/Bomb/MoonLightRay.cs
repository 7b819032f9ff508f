/*
 * Fires rapidShotCount pairs of lasers placed symmetrically around the aim angle, one pair every
 * 0.1 seconds. The pairs start m_startAngle to either side and close in by 45/rapidShotCount
 * degrees each step. The ball itself is never launched.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class MoonLightRay : BombBase
    {
        [SerializeField]
        private GameObject  m_laserPrefab;

        [SerializeField]
        private float       m_startAngle = 45.0f;

        public override IEnumerator Fire(Ball ball, float angle)
        {
			BombStart (ball);

			SingletonMonoBehaviour<GameAudioManager>.Instance.laserSE.Play();
			// For example, with rapidShotCount 3 and m_startAngle 45 the step is 15, so the pairs
			// go out at angle∓45, ∓30 and ∓15.
			float angleShift = (45.0f / rapidShotCount);
            float startAngle = m_startAngle;
			for (int i = 0; i < rapidShotCount; i++) {
				// The int cast truncates toward zero, so fractional angles lose their fraction.
				CreateLaser (m_laserPrefab, (int)(angle - startAngle));
				CreateLaser (m_laserPrefab, (int)(angle + startAngle));
				startAngle -= angleShift;

				yield return new WaitForSeconds (0.1f);
			}

			BombEnd (ball);
        }
    }
}
