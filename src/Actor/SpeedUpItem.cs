/*
 * Eating the item speeds up the player ball.
 */
using MelmeRa.THStrike;

using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// スピードアップアイテム
	/// </summary>
	[RequireComponent(typeof(BoxCollider2D))]
	public class SpeedUpItem : ItemBase
	{
		[SerializeField]
		private float m_accel = 1.5f;
		#region Other
		public override void Eat(CharacterBase chara)
		{
			Ball ball = chara as Ball;	// 継承クラスにキャスト
			float accel = m_accel;

			// Doubles once per rank: m_accel 1.5 at itemRank 2 gives 6. chara must be a Ball, or
			// the cast yields null.
			for (int i = 0; i < itemRank; ++i)
			{
				accel *= 2f;	// 加速度倍にする
			}

			// 速度処理
			ball.SpeedUp(accel); // スピードアップメソッド呼ぶ
		}
		#endregion
	}
}
