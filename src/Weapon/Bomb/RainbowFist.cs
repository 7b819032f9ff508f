/*
 * Launches the ball and takes the first object it touches as the target. The ball then stops, its
 * contact attack is turned off, and it fires shotCount fists toward the target, spread at random
 * within shotRange. Each fist grows, fades and destroys itself. If the ball stops before touching
 * anything, no fists are fired.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.Action;
using MelmeRa.Actor;

namespace MelmeRa.Weapon.Bomb
{
    /// <summary>
    /// 虹色の鉄拳
    /// </summary>
    public class RainbowFist : BombBase
    {
        /// <summary>
        /// While true, contacts set m_target. It is cleared when Fire finishes.
        /// </summary>
        private bool m_run;

        /// <summary>
        /// プレハブ
        /// </summary>
        [SerializeField]
        private List<GameObject> m_fistPrefabs;

        [SerializeField]
        private SE_LIST m_shotSE = SE_LIST.Shot;

        public override void OnCollisionEnter2D(Collision2D col)
        {
            if (!m_run)
                return;

            // A later contact in the same frame replaces an earlier one. The loop in Fire checks
            // the target once per frame.
            m_target = col.gameObject;
        }

        public override void OnTriggerEnter2D(Collider2D col)
        {
            if (!m_run)
                return;

            m_target = col.gameObject;
        }

        /// <summary>
        /// Target picked up by the contact handlers and read by the Fire loop.
        /// </summary>
        private GameObject m_target;

        public override IEnumerator Fire(Ball ball, float angle)
        {
			BombStart(ball);

            m_run = true;
            // Half the range on each side. For example, shotRange 30 gives shots within 15 degrees
            // of either side of the target direction.
            float range = shotRange / 2.0f;

            ball.AddForce(angle);

            while (true)
            {
                // Stopping before any contact ends the bomb without firing.
                if (ball.body.velocity.x == 0 && ball.body.velocity.y == 0)
                    break;

                // Unity's null check also treats a destroyed GameObject as null.
                if (m_target != null)
                {
                    // The ball's own contact attack is turned off while it stands still and the
                    // fists do the damage.
                    ball.attackEnable = false;
                    ball.Stop();

                    int fistIdx = 0;

                    // The aim is taken once per volley, from where the ball stopped to where the
                    // target is now.
                    float targetAngle = CalcAimAngle(ball.transform.position, m_target.transform.position);

                    for (int i = 0; i < shotCount; i++)
                    {
                        // The float Random.Range includes both of its ends.
                        float shotAngle = Random.Range(-range, range) + targetAngle;
                        fistIdx = Random.Range(0, m_fistPrefabs.Count);
                        Bullet bullet = CreateBullet(m_fistPrefabs[fistIdx], ball.transform.position, shotAngle);
                        // Each fist starts at scale zero, so ScaleTo grows it from nothing.
                        bullet.transform.localScale = Vector2.zero;
                        bullet.shotAngle = shotAngle;
                        // The fists pass through what they hit and deal the ball's attack value.
                        bullet.penetration = true;
                        bullet.attack = ball.attack;
                        Sequence seq         = bullet.gameObject.AddComponent<Sequence>();
                        ScaleTo  scaleTo     = bullet.gameObject.AddComponent<ScaleTo>();
                        TintToForSprite tintTo = bullet.gameObject.AddComponent<TintToForSprite>();
                        DestroyObject destroy    = bullet.gameObject.AddComponent<DestroyObject>();

                        scaleTo.target = bullet.gameObject.transform;
                        scaleTo.scale = new Vector3(1.2f, 1.2f, 1);
                        scaleTo.time = 0.5f;

                        tintTo.target = bullet.gameObject.GetComponent<SpriteRenderer>();
                        tintTo.color = new Color(1, 1, 1, 0);
                        tintTo.time = 0.5f;

                        destroy.targetObject = bullet.gameObject;

                        // Actions in the sequence order: grow to 1.2 over 0.5 seconds, fade to
                        // transparent over 0.5 seconds, then destroy.
                        seq.actions.Add(scaleTo);
                        seq.actions.Add(tintTo);
                        seq.actions.Add(destroy);

                        // Run is not yielded, so each fist animates on its own while the next is
                        // fired shotDelay later.
                        seq.Run();

                        yield return new WaitForSeconds(shotDelay);
                    }

                    break;
                }

                yield return null;
            }

            m_run = false;
            m_target = null;

            // Contact attack is turned back on whether or not any fists were fired.
            ball.attackEnable = true;
			BombEnd(ball);
        }
    }
}
