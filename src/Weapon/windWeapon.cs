/*
 * Replaces trap placement with wind: no gimmick is spawned. _Fire sets the owner's Wind animator
 * bool. It then handles each setting in turn: it spawns an effect and, for about two seconds,
 * pulls Player-layer balls found there toward that point. Settings run one after another, so the
 * total time grows with their count. shotEndFlag is set and the animation bool cleared only after
 * the last setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelmeRa.Actor;
using MelmeRa.Manager;
using MelmeRa.THStrike;


namespace MelmeRa.Weapon
{

    public class WindWeapon : TrapWeapon
    {

        [SerializeField]
        GameObject m_windEffectPrefab = null;

        [SerializeField]
        float m_windPower = 5;


        protected override IEnumerator _Fire()
        {

            Animator anim = shotOwnerObject.GetComponent<Animator>();

            if (anim)
            {
                anim.SetBool("Wind", true);
            }

            foreach (SettingData setting in settings)
            {
                Vector2 setPos = setting.position;

                // isChild makes the position an offset from the owner; otherwise it is absolute.
                if (setting.isChild)
                {
                    setPos.x = shotOwnerObject.transform.position.x + setting.position.x;
                    setPos.y = shotOwnerObject.transform.position.y + setting.position.y;
                }

                Instantiate(m_windEffectPrefab, setPos, Quaternion.identity);

                // The overlap is taken once per setting: balls arriving later are not pulled, and
                // balls that drift out keep being pulled.
                Collider2D[] colList = Physics2D.OverlapCircleAll(setPos, setting.size, LayerMask.GetMask("Player"));

                float t = 0;

                while (t < 1)
                {
                    // Growing by 0.5 × deltaTime gives about 2 seconds per setting.
                    t += Time.deltaTime * 0.5f;

                    foreach (Collider2D col in colList)
                    {
                        Ball ball = col.gameObject.GetComponent<Ball>();

                        if (ball)
                        {
                            // AntiWind in either ability slot exempts the ball.
                            if(ball.ability1.ability == Ability.AntiWind || ball.ability2.ability == Ability.AntiWind)
                            {
                                continue;
                            }

                            // Angle from the ball toward the centre, so the force pulls inward
                            // with magnitude m_windPower each frame.
                            float angle = Mathf.Atan2(setPos.y - ball.transform.position.y, setPos.x - ball.transform.position.x);
                            Vector2 vector;
                            vector.x = Mathf.Cos(angle) * m_windPower;
                            vector.y = Mathf.Sin(angle) * m_windPower;

                            ball.body.AddForce(vector);
                        }
                    }

                    yield return new WaitForEndOfFrame();
                }
            }


            shotEndFlag = true;

            if (anim)
            {
                anim.SetBool("Wind", false);
            }

            yield break;
        }
    }

}
