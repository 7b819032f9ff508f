/*
 * Throws the ball as a bomb and lashes whatever it touches first. Fire sets m_run, and while that
 * flag is set the two collision callbacks record the touched object in m_targetObj. Each frame
 * Fire checks that field and the ball's velocity. If the object has a CharacterBase, it takes
 * shotCount hits. Fire then calls BombEnd and clears the shared state.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.Actor;


namespace MelmeRa.Weapon.Bomb
{
    public class Whip : BombBase
    {

        /// <summary>
        /// Gates both collision callbacks, so contacts count only while Fire runs; Fire clears it
        /// again at the end.
        /// </summary>
        bool m_run = false;
        /// <summary>
        /// Last object touched during a run; any collider is recorded, whether or not it carries a
        /// CharacterBase.
        /// </summary>
        GameObject m_targetObj = null;

        [SerializeField]
        GameObject m_hitEffectPrefab = null;


        public Whip()
        {

        }

        public override void OnTriggerEnter2D(Collider2D col)
        {
            if (m_run == false)
            {
                return;
            }

            m_targetObj = col.gameObject;
        }


        public override void OnCollisionEnter2D(Collision2D col)
        {
            if (m_run == false)
            {
                return;
            }

            m_targetObj = col.gameObject;
        }

        public override IEnumerator Fire(Ball ball, float angle)
        {
            m_run = true;

            CharacterBase target = null;
            int whipCount = 0;

            BombStart(ball);

            ball.AddForce(angle);

            // Polled once per frame; exits when the ball has fully stopped (both components
            // exactly zero) or a contact was recorded.
            while (true)
            {
                if(ball.body.velocity.x == 0)
                {
                    if (ball.body.velocity.y == 0)
                    {
                        break;
                    }
                }

                if (m_targetObj)
                {
                    // The ball is stopped with attacks off while the whip hits land; the end of
                    // Fire turns attacks back on.
                    ball.attackEnable = false;

                    ball.Stop();

                    target = m_targetObj.GetComponent<CharacterBase>();
                    break;
                }

                yield return null;
            }

            // If the touched object has no CharacterBase, target stays null, nothing is damaged
            // and Fire goes straight to cleanup.
            if (target)
            {
                // For example, shotCount 3 gives three hits spread over about 0.3 seconds.
                while (whipCount < shotCount)
                {
                    target.Damage(ball.attack, ball.attribute);

                    whipCount++;


                    SingletonMonoBehaviour<GameAudioManager>.Instance.slashSE.Play();
                    Instantiate(m_hitEffectPrefab, target.transform.position, Quaternion.identity);


                    yield return new WaitForSeconds(0.1f);
                }
            }

            BombEnd(ball);

            ball.attackEnable = true;

            // Cleared so the next Fire does not reuse a stale target.
            m_targetObj = null;

            m_run = false;

            yield break;
        }
    }

}
