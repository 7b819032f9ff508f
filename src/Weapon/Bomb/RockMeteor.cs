/*
 * Meteor bomb with a single prefab. It marks each distinct object touched while m_run is set.
 * After the ball stops, it drops rapidShotCount waves of meteors, one on each marked object per
 * wave, 0.1 seconds apart. It then ends the bomb, clears the marks and waits 2 more seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class RockMeteor : BombBase
    {
        /// <summary>
        /// While true, contacts are recorded. It is set and cleared by Fire.
        /// </summary>
        private bool m_run;

		[SerializeField]
		private GameObject m_meteorPrefab;

        /// <summary>
        /// Objects hit during this launch. AddHitObject keeps out duplicates.
        /// </summary>
        private List<GameObject> m_hits = new List<GameObject>();

        private void AddHitObject(GameObject obj)
        {
            if (!m_run)
                return;

            if (!m_hits.Contains(obj))
                m_hits.Add(obj);
        }

        public override void OnCollisionEnter2D(Collision2D col)
        {
            AddHitObject(col.gameObject);
        }

        public override void OnTriggerEnter2D(Collider2D col)
        {
            AddHitObject(col.gameObject);
        }

        public override IEnumerator Fire(Ball ball, float angle)
        {
            m_run = true;
			BombStart(ball);

            ball.AddForce(angle);

            while (true)
            {
                // Polled every frame until the velocity is exactly zero.
                if (ball.body.velocity.x == 0 && ball.body.velocity.y == 0)
                {
					for (int waveCount = 0; waveCount < rapidShotCount; waveCount++)
                    {
						// 当たった相手に隕石を落とす
						// A copy: a contact during a wave's wait still adds to m_hits.
						foreach(GameObject target in new List<GameObject>(m_hits)) {
							SingletonMonoBehaviour<GameAudioManager>.Instance.rockMeteorSE.Play();
							// Each meteor spawns at (10, 10) and homes onto its own target.
							MeteorBullet bullet = CreateBullet (m_meteorPrefab, new Vector2 (10.0f, 10.0f)) as MeteorBullet;
							bullet.targetObject = target;
							bullet.meteorTarget = MeteorBullet.MeteorTarget.Target;

							yield return new WaitForSeconds (0.1f);
						}
					}

                    break;
                }

                yield return null;
            }

            // m_hits is cleared only after BombEnd, so the next launch starts empty.
            BombEnd(ball);
            m_run = false;
            m_hits.Clear();

            yield return new WaitForSeconds(2.0f);
        }
    }
}
