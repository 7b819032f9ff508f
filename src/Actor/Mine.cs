/*
 * A turn-based landmine that explodes when an active player ball touches it or once it has lived
 * lifeTimeTurn turns. Explosion spawns the blast prefab and damages target-tagged DamagePoints
 * within m_damageRange. It then plays the effect and sound and destroys the mine.
 */
using MelmeRa.THStrike;

using System.Collections;
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 発動ギミック | 地雷
	/// </summary>
	public class Mine : GimmickBase 
	{
		[SerializeField]
		private string m_targetTag = "Player";
		[SerializeField]
		private float m_damageRange = 1f;
		[SerializeField]
		private GameObject m_explosionPrefab;
		[SerializeField]
		private Animator m_animator;
		private int m_turnCount = 0;
		#region Other
		/// <summary>
		/// The check runs before the increment. With lifeTimeTurn 3, the calls that see counts 0, 1
		/// and 2 survive and the fourth explodes; with lifeTimeTurn 0 the first call explodes. The
		/// animator receives the count after the increment.
		/// </summary>
		public override IEnumerator TurnUpdate()
		{
			if (m_turnCount >= lifeTimeTurn)
			{
				Explosion();
			}

			m_turnCount++;
			m_animator.SetInteger("Turn", m_turnCount);

			yield break;
		}
		#endregion

		#region MonoBehaviour methods

		#region Other
		private void OnTriggerEnter2D(Collider2D col)
		{
			if(col.gameObject.tag == m_targetTag)
			{
				var ball = col.gameObject.GetComponent<Ball>(); // プレイヤー取得

				if(!ball.isActive)	// 突進能力発動中なら飛ばす
				{
					return;	// return
				}

				// Without AbilityLock, AntiMine removes the mine without a blast and Flight passes
				// over it; gauge abilities count only when gageSuccessFlag is set. With
				// AbilityLock none of this applies and the mine explodes.
				var targetAilment = ball.statusAilments.Find(ailment => ailment.statusAilmentType == StatusAilment.AbilityLock); // アビリティロック中なら判定

				if (targetAilment == null)
				{
					if (ball.ability1.ability == Ability.AntiMine || 
						ball.ability2.ability == Ability.AntiMine)
					{
						Destroy(this.gameObject);
						return;	// return
					}

					if (ball.ability1.ability == Ability.Flight ||
						ball.ability2.ability == Ability.Flight)
					{
						return;	// return
					}

					if (ball.gageSuccessFlag)
					{
						if (ball.gageAbility1.ability == Ability.AntiMine ||
						ball.gageAbility2.ability == Ability.AntiMine)
						{
							Destroy(this.gameObject);
							return;	// return
						}


						if (ball.gageAbility1.ability == Ability.Flight ||
						ball.gageAbility2.ability == Ability.Flight)
						{
							return;	// return
						}
					}
				}

				Explosion();
			}
		}

		private void Explosion()
		{
			Instantiate(m_explosionPrefab, transform.position, Quaternion.identity);

			// Only objects tagged m_targetTag take blast damage, so other actors in range are
			// unharmed.
			var damageableColliders = Physics2D.OverlapCircleAll(transform.position, m_damageRange);
			foreach (var damageable in damageableColliders)
			{
				// ターゲットに爆発ダメージ与える
				if (damageable.gameObject.tag == m_targetTag)
				{
					var damagePoint = damageable.gameObject.GetComponent<DamagePoint>();

					if (damagePoint != null)
					{
						damagePoint.Damage(attack, attribute);
					}
				}
			}

			CreateHitEffect(transform);

			GameAudioManager.Instance.explosionSE.Play();
			
			Destroy(this.gameObject);
		}
		#endregion
		#endregion
	}
}
