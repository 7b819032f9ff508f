/*
 * When an object tagged m_targetTag enters this trigger, fires that object's Ball weapon and
 * sub-weapon, each only if it is non-null and its shotFlag is set.
 */
using UnityEngine;
using MelmeRa.Actor;

namespace MelmeRa.Weapon {
    public class ExplosionTrigger : MonoBehaviour {
        //ダメージの倍率
        [SerializeField]
        private float m_damageScale = 0.5f;
        //攻撃受ける相手のタグ
        [SerializeField]
        private string m_targetTag = "Player";

        void Start() {
        }

        /// <summary>
        /// Runs once per entry, not each frame of contact; the struck ball itself is passed as the
        /// Fire target, with m_damageScale (0.5 by default), so both weapons fire at half scale
        /// unless the inspector value differs.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D col) {
            //攻撃相手に当たったら
            if (col.gameObject.tag == m_targetTag) {
                //相手を取得する
                Ball ball = col.gameObject.GetComponent<Ball>();
                //武器を変数に格納する
                var weapon = ball.weapon;
                //武器がNullではなく射撃可能なら
                if (weapon != null && weapon.shotFlag) {
                    //武器を射撃する
                    weapon.Fire(ball, m_damageScale);
                }

                //サブ武器を変数に格納する
                var subWeapon = ball.subWeapon;
                //サブ武器がNullではなく射撃可能なら
                if (subWeapon != null && subWeapon.shotFlag) {
                    //サブ武器を射撃する
                    subWeapon.Fire(ball, m_damageScale);
                }
            }
        }
    }
}
