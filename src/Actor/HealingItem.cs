/*
 * Heals the player by a rank-scaled share of the current max life, cures poison, then refreshes
 * the life gauge.
 */
using UnityEngine;
using MelmeRa.THStrike;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 回復アイテム.
	/// </summary>
	[RequireComponent(typeof(BoxCollider2D))]
	public class HealingItem : ItemBase
	{
		/// <summary>
		/// 食べる.
		/// </summary>
		/// <param name="chara">食べるオブジェクトの主体</param>
		public override void Eat(CharacterBase chara)
		{
			// 基本回復量.
			int recovery = 20;

			// レアリティが高ければ、回復アイテムの回復量増加
			for(int i = 0; i < itemRank; i++)
			{
				recovery *= 2;
			}

			// プレイヤー回復処理
			var playerLife = Ball.playerLife;
			// recovery starts at 20 and doubles per rank: ranks 0, 1 and 2 give 20%, 40% and 80%,
			// so a max of 1000 at rank 1 heals 400, truncated to int.
			playerLife.Healing((int)(playerLife.maxLifes[playerLife.maxLifeIndex] * (recovery / 100.0f)));

			// レアリティが2以上なら全てのボールの毒を回復
			if(itemRank >= 2)
			{

				foreach(var ball in Ball.ballList)
				{
					ball.AilmentHealing(StatusAilment.Poison, true);
				}
			}
			else
			{
				chara.AilmentHealing(StatusAilment.Poison, true);
			}

			// UIのゲージに反映
			BridavoUI.GameUI.Instance.playerLifeGage.GageUpdate();
		}
	}
}
