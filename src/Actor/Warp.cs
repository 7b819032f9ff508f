/*
 * Warp holes that shrink an active player ball into one hole and grow it out of another, chosen at
 * random, with its velocity restored. Every live Warp joins a static list in Awake and leaves it
 * in OnDestroy. A static s_run flag lets only one warp run at a time in the scene. A hole's
 * m_power is cleared when a ball touches it during a warp or when it serves as the exit, and set
 * again when the ball leaves or TurnUpdate runs.
 */
using MelmeRa.THStrike;

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
namespace MelmeRa.Actor
{
	/// <summary>
	/// 発動ギミック | ワープ穴
	/// </summary>
	[RequireComponent(typeof(CircleCollider2D))]
	public class Warp : GimmickBase
	{
		[SerializeField]
		private string m_targetTag = "Player";
		[SerializeField]
		private float m_rotate = 1f;
		[SerializeField]
		private bool m_randomAngle;	// 出現時にランダム角度
		[SerializeField]
		private GameObject m_image;
		private int m_turnCount = 0;
		private bool m_destroy = false;
		private bool m_power = true;  // 発動フラグ
		private static List<Warp> s_warpList = new List<Warp>();	// ワープギミックリスト
		private static bool s_run = false;	// 再生中フラグ 
		#region Other
		public bool randomAngle { get { return m_randomAngle; } set { m_randomAngle = value; } }
		#endregion

		#region MonoBehaviour methods

		#region Other
		protected override void Awake()
		{
			base.Awake();
			s_warpList.Add(this);
		}

		protected override void Start()
		{
			base.Start();
			StartCoroutine(ScaleUpAnimation(2, false));
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();
			s_warpList.Remove(this);
		}

		protected override void Update()
		{
			// Rotates the image by m_rotate degrees every frame, so the spin speed follows the
			// frame rate.
			m_image.transform.Rotate(0, 0f, m_rotate);
		}

		public override IEnumerator TurnUpdate()
		{
			m_power = true;

			// A lifeTimeTurn of 0 or less skips the lifetime check; otherwise the scale-down
			// starts on the call that finds the count at lifeTimeTurn.
			if(lifeTimeTurn > 0)
			{
				if (m_turnCount >= lifeTimeTurn)
				{
					yield return StartCoroutine(ScaleDownAnimation(2f, true));
				}

				m_turnCount++;
			}


			yield break;
		}

		/// <summary>
		/// トリガー処理
		/// </summary>
		/// <param name="col"></param>
		private void OnTriggerStay2D(Collider2D col)
		{
			// Stay fires on every physics step; a hole touched while another warp runs disarms
			// itself until the ball leaves it or the next TurnUpdate.
			if (!m_power || s_run)	// 発動中フラグ
			{
				if (s_run)
				{
					m_power = false;
				}
				return;	// returnする
			}

			if (col.gameObject.tag == m_targetTag)	// Tagがプレイヤーかどうか
			{
				Ball ball = col.gameObject.GetComponent<Ball>(); // プレイヤー取得

				if (!ball.isActive)	// アクティブじゃなかったらreturn
				{
					return;
				}

				var targetAilment = ball.statusAilments.Find(ailment => ailment.statusAilmentType == StatusAilment.AbilityLock); // アビリティロック中なら判定

				// Under AbilityLock these checks are skipped; otherwise AntiWarp in a main
				// ability, or in a gauge ability after a successful gauge, shows the invalid
				// effect and leaves the ball in place.
				if (targetAilment == null)
				{
					if (ball.ability1.ability == Ability.AntiWarp ||
						ball.ability2.ability == Ability.AntiWarp)
					{
						CreateInvalidEffect(ball.transform);
						return;
					}

					if (ball.gageSuccessFlag)
					{
						if (ball.gageAbility1.ability == Ability.AntiWarp ||
							ball.gageAbility2.ability == Ability.AntiWarp)
						{
							CreateInvalidEffect(ball.transform);
							return;
						}
					}
				}

				// With a single hole, the ball exits where it entered. Otherwise Random.Range's
				// exclusive upper bound picks one of the other holes: with 3 holes, the index is 0
				// or 1.
				if (s_warpList.Count == 1)	// ワープギミックが1つだったら
				{
					s_run = true;
					StartCoroutine(WarpIn(ball, this));
				}
				else
				{
					List<Warp> warpList = new List<Warp>(s_warpList);
					warpList.Remove(this);

					int randnum = UnityEngine.Random.Range(0, warpList.Count);	// ランダムな数字取得

					s_run = true;
					StartCoroutine(WarpIn(ball, warpList[randnum]));	// ランダムなワープギミック取得
				}

				GameAudioManager.Instance.warpInSE.Play();
			}
		}

		/// <summary>
		/// トリガー処理
		/// </summary>
		/// <param name="col"></param>
		private void OnTriggerExit2D(Collider2D col)
		{
			if (col.gameObject.tag == m_targetTag)     // Tagがプレイヤーかどうか
			{
				m_power = true;
			}
		}

		/// <summary>
		/// ワープイン処理
		/// </summary>
		/// <param name="ball"></param>
		/// <param name="gimmick"></param>
		/// <returns></returns>
		private IEnumerator WarpIn(Ball ball, GimmickBase gimmick)
		{
			CreateHitEffect(this.transform);	// 当たりエフェクト生成

			ball.isMoved = false;	// 動きフラグfalse
			ball.inGimmick = true;

			float t = 0;
			// Velocity is saved and then zeroed so the ball holds still while it shrinks; t grows
			// by twice the frame time, so each scale phase lasts about 0.5 s.
			var body = ball.GetComponent<Rigidbody2D>();	// 球体リジットボディ取得
			var velo = body.velocity;		//	速度保管
			body.velocity = new Vector2(0f, 0f);	// 速度初期化

			(gimmick as Warp).m_power = false;

			Vector2 scale = ball.transform.localScale;

			while (t < 1f)  // 縮小しながら中心に移動(ワープイン)
			{
				t += Time.deltaTime * 2f;
				ball.transform.localScale = Vector2.Lerp(scale, Vector2.zero, t);	// 縮小
				yield return new WaitForEndOfFrame();
			}

			ball.transform.localScale = Vector2.zero;

			yield return StartCoroutine(WarpExit(ball, gimmick, velo, scale));

			yield break;
		}

		/// <summary>
		/// ワープアウト処理
		/// </summary>
		/// <param name="ball"></param>
		/// <param name="gimmick"></param>
		/// <param name="velocity"></param>
		/// <param name="scale"></param>
		/// <returns></returns>
		private IEnumerator WarpExit(Ball ball, GimmickBase gimmick, Vector2 velocity, Vector2 scale)
		{
			float t = 0;
			var body = ball.GetComponent<Rigidbody2D>();	// 球体リジットボディ取得

			Warp warp = (gimmick as Warp);
			// The exit hole is disarmed so the ball placed on it does not warp straight back; its
			// OnTriggerExit2D re-arms it.
			ball.transform.position = gimmick.transform.position;	// トリガー外れるまでワープ出口をいじれない
			warp.m_power = false;

			while (t < 1f)  // 拡大
			{
				t += Time.deltaTime * 2f;
				ball.transform.localScale = Vector2.Lerp(Vector2.zero, scale, t);	// 拡大
				yield return new WaitForEndOfFrame();
			}

			ball.transform.localScale = scale;
			ball.inGimmick = false;

			// ワープ初速
			if (m_randomAngle)
			{
				// Integer Random.Range gives whole degrees from 0 to 359; at 90 degrees, a saved
				// speed of 5 becomes (0, 5).
				float radian = Mathf.Deg2Rad * UnityEngine.Random.Range(0, 360);	// ランダム角度
				float x = Mathf.Cos(radian);
				float y = Mathf.Sin(radian);

				// The ball keeps its speed (the vector length); only the direction is random.
				float speed = velocity.magnitude;

				body.velocity = new Vector2(x * speed, y * speed);	// ランダムな値代入
			}
			else
			{
				body.velocity = velocity;	// 速度復元
			}

			ball.isMoved = true;	// フラグをtrueにして操作可能にする
			// Clearing the flag lets every hole accept a ball again.
			s_run = false;	// シーン内でワープギミック発動フラグを終了
		}
		#endregion
		#endregion
	}
}
