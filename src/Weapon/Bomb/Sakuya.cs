/*
 * While Fire runs, each contact surrounds the touched object with a ring of bullets aimed back
 * through it. Every volley uses one randomly chosen prefab and a random rotation of the ring. Fire
 * launches the ball, waits for it to stop and holds the m_shot gate open for that time.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class Sakuya : BombBase
    {
        /// <summary>
        /// Gate set by Fire. Shot does nothing while it is false.
        /// </summary>
        private bool            m_shot;

        [SerializeField]
        private GameObject[]    m_bulletPrefabs;

        public override void OnTriggerEnter2D(Collider2D col)
        {
            Shot(col.gameObject.transform);
        }

        public override void OnCollisionEnter2D(Collision2D col)
        {
            Shot(col.gameObject.transform);
        }

        private void Shot(Transform target)
        {
            if (!m_shot)
                return;

            // One prefab is chosen per volley, so all bullets in a ring look the same.
            int   shotIdx = Random.Range(0, m_bulletPrefabs.Length);
            float shotAngleShift = 360.0f / shotCount;

            // The random turn, an integer from 0 to 359 degrees, is shared by the whole ring.
            int rotationShift = Random.Range(0, 360);

            SingletonMonoBehaviour<GameAudioManager>.Instance.shotSE.Play();
            for (int i = 0; i < shotCount; i++)
            {
                // The ring is centred on the touched object, not on the bomb.
                Vector2 shotPos = target.position;

				float rotationRadian = rotationShift * Mathf.Deg2Rad;

                // The bullets sit 1 unit from the centre at evenly spaced angles.
                shotPos.x += Mathf.Cos(shotAngleShift * Mathf.Deg2Rad * i + rotationRadian) * 1.0f;
                shotPos.y += Mathf.Sin(shotAngleShift * Mathf.Deg2Rad * i + rotationRadian) * 1.0f;

                Bullet bullet = CreateBullet(m_bulletPrefabs[shotIdx], shotPos);
                // Adding 180 aims each bullet back across the ring, then it is turned 10 degrees
                // further. For example, with shotCount 4 and a turn of 30, bullet 1 sits at 120
                // degrees and flies at 310.
                bullet.shotAngle = (shotAngleShift * i) + 180 + rotationShift + 10.0f;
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
            m_shot = false;
        }
    }
}
