/*
 * Eating the item grants an attack-up ailment for m_turn turns, or refreshes one the character
 * already has.
 */
using MelmeRa.THStrike;

using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 攻撃力アップアイテム
	/// </summary>
	[RequireComponent(typeof(BoxCollider2D))]
	public class PowerUpItem : ItemBase
	{
		[SerializeField]
		private int m_turn = 3;
		[SerializeField]
		private float m_percent = 10f;
		#region Other
		public override void Eat(CharacterBase chara)
		{
			var percent = m_percent;
			var targetAilment = chara.statusAilments.Find(ailment => ailment.statusAilmentType == StatusAilment.Attack);

			// Adds 5 per rank: m_percent 10 at itemRank 2 gives 20, and rank 0 leaves m_percent as
			// it is.
			for (int i = 0; i < itemRank; ++i)
			{
				percent += 5;	// パーセント上げる
			}

			if (targetAilment != null)
			{
				// Overwrites rather than stacks: the turns reset to m_turn and the new percent
				// replaces the old one, even if it is lower.
				targetAilment.turn = m_turn; // ターン上書き
				targetAilment.value = percent;	// %上書き
			}
			else
			{
				chara.GrantStatusAilment(new StatusAilmentData()
				{
					probability = 100,
					statusAilmentType = StatusAilment.Attack,
					turn = m_turn,
					value = percent
				}); // 攻撃力アップ付与
			}
		}
		#endregion
	}
}
