using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 再生パネル.
	/// </summary>
	public class HealingPanel : GimmickBase
	{
		/// <summary>
		/// 触れることで回復させるオブジェクトのタグ.
		/// </summary>
		[SerializeField]
		private string m_targetTag = "Player";

		/// <summary>
		/// 敵.
		/// </summary>
		[SerializeField]
		private Enemy m_enemy;

		/// <summary>
		/// 回復した時に出るエフェクト.
		/// </summary>
		[SerializeField]
		private GameObject m_healingEffectPrefab;

		/// <summary>
		/// コライダ接触時の処理.
		/// </summary>
		/// <param name="col">接触しているコライダ</param>
		void OnTriggerEnter2D(Collider2D col)
		{
			// 対象オブジェクトのタグ
			if(m_targetTag == col.gameObject.tag)
			{
				// Objects with the target tag are expected to carry a Ball component.
				var ball = col.gameObject.GetComponent<Ball>();

				// ボールが非アクティブになっている場合は処理無し.
				if(!ball.isActive)
				{
					return;
				}

				// 主人公体力を回復
				CharacterBase playerLife = Ball.playerLife;
				// Heals by the linked enemy's attack value on every entry, with no per-turn limit.
				playerLife.Healing(m_enemy.attack);

				// UIのゲージに反映
				BridavoUI.GameUI.Instance.playerLifeGage.GageUpdate();

				// 回復したエフェクトを表示
				if(m_healingEffectPrefab)
				{
					// Parented to the ball so the effect follows it.
					Instantiate(m_healingEffectPrefab, col.gameObject.transform, false);
				}
			}
		}
	}
}
