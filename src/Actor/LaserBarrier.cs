/*
 * A barrier that follows its target, grows while the target is active and shrinks when it is not,
 * and after lifeTimeTurn turns shrinks and destroys itself. LaserBullet reads safeTags: a laser
 * whose shooter's tag is listed is not stopped by the barrier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// レーザーバリア.
	/// </summary>
	public class LaserBarrier : GimmickBase 
	{
		/// <summary>
		/// ターンカウント増減処理.
		/// </summary>
		private int m_turnCount = 0;

		/// <summary>
		/// 拡大縮小アニメーション再生中かどうか.
		/// </summary>
		private bool m_scaleAnimationFlag = true;

		/// <summary>
		/// 拡大縮小アニメーションのコルーチン.
		/// </summary>
		private Coroutine m_scaleAnimation;

		/// <summary>
		/// 安全地帯にいるオブジェクトのタグ.
		/// </summary>
		[SerializeField]
		private List<string> m_safeTags = new List<string>();

		/// <summary>
		/// 安全地帯にいるオブジェクトのタグ.
		/// </summary>
		public List<string> safeTags
		{
			// Returns the serialized list itself, so callers can still change its contents.
			get { return m_safeTags; }
		}

		/// <summary>
		/// 初期化処理.
		/// </summary>
		protected override void Start()
		{
			base.Start();
		}

		/// <summary>
		/// 毎フレームの更新処理.
		/// </summary>
		protected override void Update()
		{
			// ターゲット用オブジェクトが指定されているとき更新.
			if(target != null)
			{
				// 子オブジェクトである場合、位置を再設定.
				if(isChild)
				{
					transform.position = target.position + settingPosition;
				}

				// ターゲット用オブジェクトと寿命を同期する場合更新.
				if(syncToOwnerLife)
				{
					if(target.gameObject.activeSelf)
					{
						// The flag starts true, so the first frame with an active target grows the
						// barrier from zero to the scale captured in Start.
						if(m_scaleAnimationFlag)
						{
							if(m_scaleAnimation != null)
							{
								StopCoroutine(m_scaleAnimation);
							}
							m_scaleAnimation = StartCoroutine(ScaleUpAnimation(1, false));
							m_scaleAnimationFlag = false;
						}
					}
					else
					{
						if(!m_scaleAnimationFlag)
						{
							if(m_scaleAnimation != null)
							{
								StopCoroutine(m_scaleAnimation);
							}
							m_scaleAnimation = StartCoroutine(ScaleDownAnimation(1, false));
							m_scaleAnimationFlag = true;
						}
					}
				}
			}
		}

		/// <summary>
		/// ターンアップデート処理.
		/// </summary>
		/// <returns>制御</returns>
		public override IEnumerator TurnUpdate()
		{
			// ターンでオブジェクトを消すかどうか.
			if(lifeTimeTurn > 0)
			{
				// ターンカウントが生存ターンを超えたら破棄.
				if(m_turnCount >= lifeTimeTurn)
				{
					// The destroy happens inside ScaleDownAnimation, so this yield waits about
					// half a second until the object is gone.
					yield return StartCoroutine(ScaleDownAnimation(2.0f, true));
				}

				// ターンカウント処理.
				m_turnCount++;
			}

			yield break;
		}
	}
}
