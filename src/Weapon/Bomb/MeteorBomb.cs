/*
 * Works like LightMeteor, but with a single meteor prefab, rapidShotCount waves and 0.1 seconds
 * between meteors. Contacts are recorded only while m_run is set. After the ball stops, each wave
 * drops one meteor on every distinct object hit. After the drop it calls BombEnd, clears the marks
 * and waits 2 more seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    public class MeteorBomb : BombBase
    {
        /// <summary>
        /// While true, contacts are recorded in m_hits. It is set and cleared by Fire.
        /// </summary>
        private bool m_run;

		[SerializeField]
		private GameObject m_meteorPrefab;

        /// <summary>
        /// Distinct objects touched during this launch, with no duplicates.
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
				// Only an exact zero velocity counts as stopped. Until then the loop yields one
				// frame at a time.
				if (ball.body.velocity.x == 0 && ball.body.velocity.y == 0)
                {
					// For example, rapidShotCount 3 with 2 targets gives 6 meteors about 0.1
					// seconds apart.
					for (int waveCount = 0; waveCount < rapidShotCount; waveCount++) {
						// 当たった相手に隕石を落とす
						foreach(GameObject target in m_hits) {
							SingletonMonoBehaviour<GameAudioManager>.Instance.rockMeteorSE.Play();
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

            BombEnd(ball);
            // m_run stays true through BombEnd, and the marks are cleared only after it.
            m_run = false;
            m_hits.Clear();

            yield return new WaitForSeconds(2.0f);
        }
    }
}
