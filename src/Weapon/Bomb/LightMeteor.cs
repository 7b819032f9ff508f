/*
 * Meteor bomb that marks everything the ball touches while it is running. After the ball stops, it
 * drops shotCount waves of meteors, one on each marked object per wave. Each meteor uses a
 * randomly chosen prefab, and the meteors come 0.2 seconds apart. The marks are cleared
 * afterwards, and the coroutine keeps running 2 seconds past BombEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
	/// <summary>
	/// ライトメテオ
	/// </summary>
    public class LightMeteor : BombBase
    {
        
        /// <summary>
        /// While true, contacts are recorded in m_hits. It is false outside Fire.
        /// </summary>
        private bool m_run;

		[SerializeField]
		private GameObject[] m_meteorPrefabs;

        /// <summary>
        /// Distinct objects touched during this launch. The Contains check keeps out duplicates.
        /// </summary>
        private List<GameObject> m_hits = new List<GameObject>();

        protected override void Start()
        {
            base.Start();
        }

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
				// Polled once per frame. Only an exact zero velocity starts the meteor drop.
				if (ball.body.velocity.x == 0 && ball.body.velocity.y == 0)
                {
					// The meteor count is waves times targets. For example, shotCount 2 and 3
					// targets give 6 meteors over about 1.2 seconds. With no targets, nothing
					// drops.
					for (int waveCount = 0; waveCount < shotCount; waveCount++) {
						// 当たった相手に隕石を落とす
						foreach(GameObject target in m_hits) {
							SingletonMonoBehaviour<GameAudioManager>.Instance.lightMeteorSE.Play();
							// The integer Random.Range excludes Length, so the index is always a
							// valid prefab slot.
							int meteorIdx = Random.Range (0, m_meteorPrefabs.Length);
							// Meteors spawn at (10, 10) and are steered onto their targets through
							// targetObject and MeteorTarget.Target.
							MeteorBullet bullet = CreateBullet (m_meteorPrefabs [meteorIdx], new Vector2 (10.0f, 10.0f)) as MeteorBullet;
							bullet.targetObject = target;
							bullet.meteorTarget = MeteorBullet.MeteorTarget.Target;
	
							yield return new WaitForSeconds (0.2f);
						}
					}


                    break;
                }

                yield return null;
            }

            // Clearing the marks here starts the next launch with an empty list.
            m_hits.Clear();

            m_run = false;
			BombEnd(ball);

            // Keeps the coroutine running 2 seconds after BombEnd, so anyone waiting on Fire waits
            // that long too.
            yield return new WaitForSeconds(2.0f);
        }
    }
}
