/*
 * Flips an active player ball between Reflection and Penetration physics on contact, at most once
 * per turn.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 発動ギミック | 反貫変換パネル
	/// </summary>
	public class PhysicsChangePanel : GimmickBase
	{
		[SerializeField]
		private string m_targetTag = "Player";
		[SerializeField]
		private Enemy m_enemy;
		/// <summary>
		/// Cleared by the first active ball to enter, and set again by TurnUpdate each turn.
		/// </summary>
		private bool m_power = true;
		#region Other
		public override IEnumerator TurnUpdate()
		{
			m_power = true;

			yield break;
		}
		#endregion

		#region MonoBehaviour methods

		#region Other
		private void OnTriggerEnter2D(Collider2D col)
		{
			if (!m_power)
			{
				return;
			}

			if (m_targetTag == col.gameObject.tag)
			{
				var ball = col.gameObject.GetComponent<Ball>(); // プレイヤー取得

				if (!ball.isActive)	// 突進能力発動中なら飛ばす
				{
					return;	// return
				}

				// Power is spent before the type check, so a ball of any other physics type still
				// uses up the panel for the turn.
				m_power = false;
				// プレイヤーの物理タイプを変更
				if (ball.physicsType == THStrike.PhysicsType.Reflection)
				{
					ball.ChangePhysicsType(THStrike.PhysicsType.Penetration);
				}
				else if (ball.physicsType == THStrike.PhysicsType.Penetration)
				{
					ball.ChangePhysicsType(THStrike.PhysicsType.Reflection);
				}
			}
		}
		#endregion
		#endregion
	}
}
