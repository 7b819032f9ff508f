/*
 * Slows a tagged, active ball that touches it by multiplying its Rigidbody2D velocity by
 * m_deceleration, then stays spent until that object leaves or the next turn begins. Update keeps
 * the field on its target, grows or shrinks it as the target turns active or inactive, and spins
 * three images while blinking the third. TurnUpdate counts turns and shrinks and destroys the
 * field once lifeTimeTurn is reached.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.THStrike;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 重力場.
	/// </summary>
	[RequireComponent(typeof(CircleCollider2D))]
	public class GravityArea : GimmickBase
	{
		/// <summary>
		/// 重力場の回転速度.
		/// </summary>
		[SerializeField]
		private float m_rotate = 10.0f;

		/// <summary>
		/// 減速割合.
		/// </summary>
		[SerializeField]
		private float m_deceleration = 0.8f;

		/// <summary>
		/// 作用する対象オブジェクトのタグ.
		/// </summary>
		[SerializeField]
		private string m_targetTag = "Player";

		/// <summary>
		/// 演出更新用タイムカウント.
		/// </summary>
		private float m_animationTimeCount = 0.0f;

		/// <summary>
		/// 重力場用イメージ.
		/// </summary>
		[SerializeField]
		private GameObject m_image1;

		/// <summary>
		/// 重力場用イメージ.
		/// </summary>
		[SerializeField]
		private GameObject m_image2;

		/// <summary>
		/// 重力場用イメージ.
		/// </summary>
		[SerializeField]
		private GameObject m_image3;

		/// <summary>
		/// 護る上で必要になる力がまだあるか.
		/// </summary>
		private bool m_power = true;

		/// <summary>
		/// ターンカウント増減処理.
		/// </summary>
		private int m_turnCount =0;

		/// <summary>
		/// 拡大縮小アニメーション再生中かどうか.
		/// </summary>
		private bool m_scaleAnimationFlag = true;

		/// <summary>
		/// 拡大縮小アニメーションのコルーチン.
		/// </summary>
		private Coroutine m_scaleAnimation;

		/// <summary>
		/// 初期化処理.
		/// </summary>
		protected override void Start()
		{
			base.Start();
			// The third image starts hidden; Update then toggles it on the shared time counter.
			m_image3.SetActive(false);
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
					// settingPosition is an offset from the target, so the field follows its owner
					// every frame.
					transform.position = target.position + settingPosition;
				}

				// ターゲット用オブジェクトと寿命を同期する場合更新.
				if(syncToOwnerLife)
				{
					if(target.gameObject.activeSelf)
					{
						// The flag starts true, meaning the next change is a grow; each branch
						// flips it so a tween starts only once per change of the target's active
						// state.
						if(m_scaleAnimationFlag)
						{
							if(m_scaleAnimation != null)
							{
								// Stopping the running tween first keeps a grow and a shrink from
								// both writing localScale.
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

			// ギミックの演出を回転させる
			m_animationTimeCount += Time.deltaTime;
			// Rotation is in degrees per frame: with the default 10, image1 turns 10, image2 -10
			// and image3 20 each frame.
			m_image1.transform.Rotate(0.0f, 0.0f, m_rotate);
			m_image2.transform.Rotate(0.0f, 0.0f, m_rotate * -1.0f);
			m_image3.transform.Rotate(0.0f, 0.0f, m_rotate * 2.0f);

			// image3 stays hidden until the counter passes 2.0 and shown until it passes 0.5, and
			// the counter resets at each switch.
			if(m_image3.activeSelf == false)
			{
				if(m_animationTimeCount > 2.0f)
				{
					m_image3.SetActive(true);
					m_animationTimeCount = 0.0f;
				}
			}
			else
			{
				if(m_animationTimeCount > 0.5f)
				{
					m_image3.SetActive(false);
					m_animationTimeCount = 0.0f;
				}
			}
			m_animationTimeCount += Time.deltaTime;
		}

		/// <summary>
		/// ターンアップデート処理.
		/// </summary>
		/// <returns>制御</returns>
		public override IEnumerator TurnUpdate()
		{
			// 護る上で必要になる力が戻る
			m_power = true;

			// ターンでオブジェクトを消すかどうか.
			if(lifeTimeTurn > 0)
			{
				// ターンカウントが生存ターンを超えたら破棄.
				if(m_turnCount >= lifeTimeTurn)
				{
					// With lifeTimeTurn 1 the first call only raises m_turnCount to 1; the second
					// finds 1 >= 1, shrinks over about half a second and destroys the object. A
					// lifeTimeTurn of 0 or less never ends it by turns.
					yield return StartCoroutine(ScaleDownAnimation(2.0f, true));
				}

				// ターンカウント処理.
				m_turnCount++;
			}

			yield break;
		}


		/// <summary>
		/// コライダ接触時の処理.
		/// </summary>
		/// <param name="col">接触しているコライダ</param>
		void OnTriggerStay2D(Collider2D col)
		{
			// 護る上で必要になる力がない場合処理無し.
			if(m_power == false)
			{
				return;
			}

			// ボールを減速する場合は途中で止めてしまわないようにScaleが縮小している場合は以下の処理無し.
			if(transform.localScale.x == 0.0f || transform.localScale.y == 0.0f)
			{
				// A zero scale means the field is fully shrunk; returning here leaves m_power set,
				// so a ball is not slowed by an invisible field.
				return;
			}

			if(col.gameObject.tag == m_targetTag)
			{
				var ball = col.gameObject.GetComponent<Ball>();

				// ボールが非アクティブになっている場合は処理無し.
				if(!ball.isActive)
				{
					return;
				}

				// この力では2度減速できない.
				m_power = false;

				// ボールの状態異常で、アビリティ禁止があれば無効
				var lockAilment = ball.statusAilments.Find(ailment => (ailment.statusAilmentType == StatusAilment.AbilityLock));

				// m_power is already cleared, so a ball that resists still uses up the field until
				// it exits or a turn passes. An AbilityLock ailment skips the AntiGravity checks,
				// so a locked ball is always slowed.
				if(lockAilment == null)
				{
					// 選んだアビリティに、反重力があれば無効
					if(ball.ability1.ability == Ability.AntiGravity || ball.ability2.ability == Ability.AntiGravity)
					{
						CreateInvalidEffect(ball.transform);

						return;
					}
					// ゲージが成功していたら、さらにゲージアビリティに反重力があれば無効
					else if(ball.gageSuccessFlag)
					{
						if(ball.gageAbility1.ability == Ability.AntiGravity || ball.gageAbility2.ability == Ability.AntiGravity)
						{
							CreateInvalidEffect(ball.transform);

							return;
						}
					}
				}

				// ボール減速.
				col.gameObject.GetComponent<Rigidbody2D>().velocity *= m_deceleration;

				// ヒットエフェクト.
				CreateHitEffect(ball.transform);

				// ヒットSEを再生.
				GameAudioManager.Instance.gravitySE.Play();
			}
		}

		/// <summary>
		/// コライダから離脱時の処理.
		/// </summary>
		/// <param name="col">離脱するコライダ</param>
		void OnTriggerExit2D(Collider2D col)
		{
			// 対象オブジェクトのみ
			if(col.gameObject.tag == m_targetTag)
			{
				// 減速できるようにする.
				m_power = true;
			}
		}
	}
}
