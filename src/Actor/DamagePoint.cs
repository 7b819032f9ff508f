/*
 * Passes hits on to a list of target characters, scaling each amount by damageScale and marking
 * the targets to vibrate, then spawns hit effects at this object's position. Its three entry
 * points match CharacterBase's damage kinds: attacker-based hits, attribute-based hits and
 * constant damage, which AilmentUpdate uses for poison. receiveCharacter defaults in Start to the
 * CharacterBase on the same object and is passed on as the receiver whose identity or attribute
 * decides the damage scaling.
 */
using UnityEngine;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.BridavoUI;

namespace MelmeRa.Actor
{
	/// <summary>
	/// ダメージを与えるアクター
	/// </summary>
	public class DamagePoint : MonoBehaviour
	{
        [SerializeField]
        private CharacterBase                   m_receiveCharacter;  //!< ダメージを受けるアクター

        [SerializeField]
		private List<GameObject>				m_targets;          //!< ダメージを受けるアクター

		/// <summary>
		/// Both prefabs are loaded in Start; if a resource is absent it stays null and that effect
		/// is simply skipped.
		/// </summary>
		private GameObject						m_hitEffectPrefab;  //!< ヒットエフェクト
        private GameObject						m_killerHitEffectPrefab;  //!< ヒットエフェクト

        [SerializeField]
        private float                           m_damageScale = 1.0f; //!< ダメージを受ける時、かける係数

        public  List<GameObject>                targets { get { return m_targets; } set { m_targets = value; } }    //!< ダメージを受けるアクター

        public float                            damageScale { get { return m_damageScale; } set { m_damageScale = value; } }
        public CharacterBase                    receiveCharacter { get { return m_receiveCharacter; } set { m_receiveCharacter = value; } } //!< ダメージを受けるアクター


        /// <summary>
        /// スタート処理
        /// </summary>
        private void Start()
		{
			// ダメージを受けるキャラクターが未登録の場合、自身のキャラクターを登録する
			if (m_receiveCharacter == null)
			{
                // After this fallback, the branches without a receiver run only when this object
                // has no CharacterBase either.
                m_receiveCharacter = GetComponent<CharacterBase>();
			}
			// ヒットエフェクトを読み込む
			m_hitEffectPrefab = Resources.Load<GameObject>("Prefab/Effect/HitEffect");
            m_killerHitEffectPrefab = Resources.Load<GameObject>("Prefab/Effect/KillerDmgEffect");
        }

		/// <summary>
		/// ダメージを受る
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		/// <param name="attacker">攻撃者</param>
		public void Damage(int damage, IActorInterface attacker)
		{
            // Passed by ref to every target's Damage; its value after the loop decides whether the
            // killer effect also spawns.
            var killer = false;

            if (m_receiveCharacter)
            {
                // Each active target takes the scaled amount, truncated: 75 damage with a scale of
                // 0.5 gives 37. Inactive targets are skipped.
                foreach (var target in m_targets)
                {
                    // 可能であければプレイヤーにダメージを与える
                    if (target.activeSelf)
                    {
                        var character = target.GetComponent<CharacterBase>();
                        // The receiver passed on is this point's character, not the target, so the
                        // multiplier is computed against receiveCharacter.
                        character.Damage((int)(damage * m_damageScale), m_receiveCharacter, attacker, ref killer);
                        character.vibration = true;
                        character.lastDamageEnemyType = attacker.characterType;
                    }
                    
                }
            }
            else
            {
                foreach (var target in m_targets)
                {
                    // 可能であければプレイヤーにダメージを与える
                    if (target.activeSelf)
                    {
                        var character = target.GetComponent<CharacterBase>();
                        // Without a receiver, the target is treated as its own receiver.
                        character.Damage((int)(damage * m_damageScale), attacker, ref killer);
                        character.vibration = true;
                        character.lastDamageEnemyType = attacker.characterType;
                    }
                    
                }
            }

            // The receiving character also vibrates and records the attacker's type, even when it
            // is not in the target list.
            if (receiveCharacter)
            {
                receiveCharacter.vibration = true;
                receiveCharacter.lastDamageEnemyType = attacker.characterType;
            }

			// 与えた場所にエフェクトを発生
			if (m_hitEffectPrefab != null)
			{
				Instantiate(m_hitEffectPrefab, transform.position, Quaternion.identity);
            }

            // Spawned in addition to the normal hit effect when any target's damage set killer.
            if (killer && m_killerHitEffectPrefab != null)
            {
                Instantiate(m_killerHitEffectPrefab, transform.position, Quaternion.identity);
            }
        }



        /// <summary>
		/// Attribute属相専用ダメージ関数
		/// ダメージを受る
        /// 属性に応じてダメージを変動
		/// </summary>
		/// <param name="damage">ダメージ量</param>
		/// <param name="attacker">攻撃者の属性</param>
		public void Damage(int damage, Attribute attacker)
        {
			// 与えた場所にエフェクトを発生
			if (m_hitEffectPrefab != null)
			{
				Instantiate(m_hitEffectPrefab, transform.position, Quaternion.identity);
            }

            if (m_receiveCharacter)
            {
                foreach (var target in m_targets)
                {
                    // 可能であければプレイヤーにダメージを与える
                    if (target.activeSelf)
                    {
                        var character = target.GetComponent<CharacterBase>();
                        // The attribute of receiveCharacter, not the target's own, is paired with
                        // the attacker's attribute.
                        character.Damage((int)(damage * m_damageScale), m_receiveCharacter.attribute, attacker);
                        character.vibration = true;
                    }
                }
            }
            else
            {
                foreach (var target in m_targets)
                {
                    // 可能であければプレイヤーにダメージを与える
                    if (target.activeSelf)
                    {
                        var character = target.GetComponent<CharacterBase>();
                        // Here each target uses its own attribute as the receiving one.
                        character.Damage((int)(damage * m_damageScale), attacker);
                        character.vibration = true;
                    }
                }
            }

            if (receiveCharacter)
            {
                receiveCharacter.vibration = true;
            }
		}

        /// <summary>
        /// 状態異常専用ダメージ関数
        /// </summary>
        /// <param name="damage">ダメージ量</param>
        public void ConstantDamage(int damage)
        {
            // 与えた場所にエフェクトを発生
            if (m_hitEffectPrefab != null)
            {
                Instantiate(m_hitEffectPrefab, transform.position, Quaternion.identity);
            }

            foreach (var target in m_targets)
            {
                // 可能であければプレイヤーにダメージを与える
                if (target.activeSelf)
                {
                    var character = target.GetComponent<CharacterBase>();
                    // Constant damage ignores the receiver and its attribute; only damageScale
                    // changes the amount.
                    character.ConstantDamage((int)(damage * m_damageScale));
                    character.vibration = true;
                }
            }

            if (receiveCharacter)
            {
                receiveCharacter.vibration = true;
            }
        }
    }
}
