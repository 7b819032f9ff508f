using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// ガイドアイテム.
	/// </summary>
	[RequireComponent(typeof(BoxCollider2D))]
	public class GuideItem : ItemBase
	{
		/// <summary>
		/// ターンアップデート処理.
		/// </summary>
		/// <returns>制御</returns>
		public override IEnumerator TurnUpdate()
		{
			// Overrides the base so this item never ranks up over turns.
			yield break;
		}

		/// <summary>
		/// 食べる.
		/// </summary>
		/// <param name="chara">食べるオブジェクトの主体</param>
		public override void Eat(CharacterBase chara)
		{
			// キャラクターの基本クラスからロボットクラスに変換
			var robot = chara as Ball;

			// ガイドを有効にする
			robot.guide = true;
		}
	}
}
