/*
 * Advances the eating Ball's bomb by 2 × 2^itemRank turns, so rank 2 gives 8 NextTurn calls. It
 * then refreshes the bomb count UI and plays a pickup sound.
 */
using UnityEngine;

namespace MelmeRa.Actor {
	[RequireComponent(typeof(BoxCollider2D))]
	public class BombItem : ItemBase {

		public override void Eat (CharacterBase chara){

			Ball ball = chara as Ball;
			int range = 2; //ばくだんの効果範囲
			if (ball.bomb == null) {
				return;
			}
			for (int i = 0; i < itemRank; i++) {
				range *= 2;
			}

			//爆弾の効果範囲内
			for (int i = 0; i < range; i++) {
				ball.bomb.NextTurn ();
			}
			SingletonMonoBehaviour<MelmeRa.BridavoUI.GameUI>.Instance.UpdateBombCount (Ball.ballList);

			//爆弾アイテム取得SEを出す
			SingletonMonoBehaviour<GameAudioManager>.Instance.getBombItemSE.Play ();
		}

	}

}
