/*
 * While Fire runs, every collision or trigger contact makes the bomb fire a ring of bullets around
 * itself. Fire sets the m_shot gate, launches the ball, waits for it to stop and then clears the
 * gate, so contacts outside a launch do nothing.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class HitShot : BombBase
    {
        /// <summary>
        /// Gate set for the duration of Fire. Shot returns at once while it is false.
        /// </summary>
        private bool m_shot;

        /// <summary>
        /// 射出される弾のプレハブ
        /// </summary>
        [SerializeField]
        private GameObject  m_bulletPrefab;

        /// <summary>
        /// Trigger and collision contacts both go to Shot, so one object can set off two rings if
        /// it produces both events.
        /// </summary>
        public override void OnTriggerEnter2D(Collider2D col)
        {
            Shot();
        }

        public override void OnCollisionEnter2D(Collision2D col)
        {
            Shot();
        }

        private void Shot()
        {
            if (!m_shot)
                return;

            // Bullets are spaced evenly around the circle. With shotCount 4 they go out at 0, 90,
            // 180 and 270 degrees, each starting 0.1 units from the centre in its own direction.
            float shotAngleShift = 360.0f / shotCount;
            SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();
            for (int i = 0; i < shotCount; i++)
            {
                Vector2 shotPos = transform.position;

                shotPos.x += Mathf.Cos(shotAngleShift * Mathf.Deg2Rad * i) * 0.1f;
                shotPos.y += Mathf.Sin(shotAngleShift * Mathf.Deg2Rad * i) * 0.1f;

                Bullet bullet = CreateBullet(m_bulletPrefab, shotPos);
                // A bullet's direction matches its offset from the centre, so each one flies
                // outward.
                bullet.shotAngle = shotAngleShift * i;
                bullet.reflectionCount = reflectionCount;
                bullet.penetration = penetration;
            }
        }

        public override IEnumerator Fire(Ball ball, float angle)
        {
            m_shot = true;
			BombStart(ball);

            ball.AddForce(angle);

            yield return StartCoroutine(WaitForBallStop(ball));

			BombEnd(ball);
            // The gate is cleared after BombEnd, so a contact that happens during BombEnd still
            // fires.
            m_shot = false;
        }
    }
}
