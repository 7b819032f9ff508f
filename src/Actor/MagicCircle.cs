/*
 * Fires a preset shot on behalf of the linked enemy when an active player ball enters the trigger.
 * The ball blocks the shot with AntiMagic in either main ability, or in either gauge ability once
 * its gauge has succeeded. An AbilityLock ailment cancels these guards, so the shot fires.
 */
using MelmeRa.THStrike;
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 発動ギミック | 魔法陣
	/// </summary>
	public class MagicCircle : GimmickBase
	{
		[SerializeField]
		private string m_targetTag = "Player";
		[SerializeField]
		private Weapon.ShotBase m_shot;
		[SerializeField]
		private Enemy m_enemy;
		#region MonoBehaviour methods

		#region Other
		private void OnTriggerEnter2D(Collider2D col)
		{
			if (m_targetTag == col.gameObject.tag)
			{
				var ball = col.gameObject.GetComponent<Ball>(); 	// プレイヤー取得

				if (!ball.isActive) // 突進能力発動中なら飛ばす
				{
					return;	// return
				}

				var targetAilment = ball.statusAilments.Find(ailment => ailment.statusAilmentType == StatusAilment.AbilityLock); // アビリティロック中なら判定

				if (targetAilment == null)
				{
					if (ball.ability1.ability == Ability.AntiMagic ||
						ball.ability2.ability == Ability.AntiMagic)
					{
						return;
					}

					if (ball.gageSuccessFlag)
					{
						if (ball.gageAbility1.ability == Ability.AntiMagic ||
						ball.gageAbility2.ability == Ability.AntiMagic)
						{
							return;
						}
					}
				}
				// Owner and attack are set on every trigger, so the shot carries the enemy's
				// attack value at the moment it fires.
				m_shot.shotOwnerObject = this.gameObject;
				m_shot.shotOwner = m_enemy;
				m_shot.attack = m_enemy.attack;
				m_shot.Fire();
			}
		}
		#endregion
		#endregion
	}
}
