/*
 * Trigger gimmick that hits an entering ball with damage scaled from an enemy's attack, gives it
 * this gimmick's attack ailment with that attack as its value, and slows it down.
 */
using UnityEngine;
using MelmeRa.THStrike;

namespace MelmeRa.Actor
{
    /// <summary>
    /// ダメージパネル
    /// </summary>
    public class DamagePanel : GimmickBase
    {
        [SerializeField]
        private Enemy               m_enemy;

        [SerializeField]
        private string              m_targetTag = "Player";

        [SerializeField]
        private float               m_damageScale = 1.0f;       //!< モンスターの攻撃力から掛ける係数

        [SerializeField]
        private float               m_deceleration = 1.0f;      //!< 減速割合


        private void OnTriggerEnter2D(Collider2D col)
        {
            if (m_targetTag == col.gameObject.tag)
            {
                var ball = col.gameObject.GetComponent<Ball>();
                // An inactive ball passes through without any effect.
                if (!ball.isActive)
                {
                    return;
                }
                attackAilment.value = m_enemy.attack;
                var point = ball.GetComponent<DamagePoint>();
                // With m_damageScale at 0 or below no damage is dealt, but the ailment and the
                // slowdown still apply.
                if (m_damageScale > 0.0f)
                {
                    point.Damage((int)(m_enemy.attack * m_damageScale), Attribute.None);
                }
                ball.GrantStatusAilment(attackAilment);
                // A deceleration of 0.5 halves the ball's velocity, and 1 leaves it unchanged.
                ball.body.velocity *= m_deceleration;
            }
        }
    }
}
