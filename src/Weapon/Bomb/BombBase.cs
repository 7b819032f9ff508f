/*
 * Base for bombs. Startup copies one BombTable row into the bomb's parameters, and Fire, run as a
 * coroutine, wraps the shot between BombStart and BombEnd. BombStart saves the ball's attack and
 * speed in a single backup pair and scales them by magAttack and magSpeed. BombEnd restores them
 * and resets the turn count, so each BombStart must be matched by a BombEnd before the next one.
 * Subclasses override Fire and can use the helpers for waiting, fading and shaking the camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.Weapon.Bomb
{
	public class BombBase : ShotBase
	{
		#region public field.

		/// <summary>
		/// ボムの名前.
		/// </summary>
		public string bombName { get; set; }

		/// <summary>
		/// ボムの攻撃倍率.
		/// </summary>
		public float magAttack { get; set; }

		/// <summary>
		/// ボム中の球速倍率.
		/// </summary>
		public float magSpeed { get; set; }

		/// <summary>
		/// キラー.
		/// </summary>
		public CharacterType killer { get; set; }

		/// <summary>
		/// 免疫またはダメージ付与用、効果値1.
		/// </summary>
		public float value1 { get; set; }

		/// <summary>
		/// 免疫またはダメージ付与用、効果値2.
		/// </summary>
		public float value2 { get; set; }

		/// <summary>
		/// 免疫またはダメージ付与用、効果値3.
		/// </summary>
		public float value3 { get; set; }

		/// <summary>
		/// ボムのターン経過数.
		/// </summary>
		/// <returns></returns>
		public int bombTurnCount { get; set; }
		/// <summary>
		/// Backed by the serialized m_bombTurn, so the inspector value holds until Startup replaces
		/// it with the table's Turn.
		/// </summary>
		public int bombTurn
		{
			get { return m_bombTurn; }
			set { m_bombTurn = value; }
		}

		/// <summary>
		/// ボムの属性.
		/// </summary>
		/// <returns></returns>
		public Attribute attribute { get; set; }

		#endregion

		#region private field.

		Coroutine _m_cameraVibration = null;
		private int m_attackBackup = 0;
		private float m_speedBackup = 0;

		#endregion

		#region serialize field.

		[SerializeField]
		int m_bombTurn = 10;
		
		#endregion
		
		#region event field.

		#endregion

		#region protected method.

		/// <summary>
		/// 初期化.
		/// </summary>
		protected virtual void Start()
		{
			bombTurnCount = 0;
		}

		/// <summary>
		/// ボム開始処理.
		/// </summary>
		/// <param name="ball"></param>
		protected void BombStart(Ball ball)
		{
			m_attackBackup = ball.attack;
			m_speedBackup	= ball.speed;
			// Truncated to int: an attack of 15 with magAttack 1.5 gives 22.
			ball.attack	= (int)(ball.attack * magAttack);
			ball.speed	= (ball.speed * magSpeed);
		}

		/// <summary>
		/// ボム終了処理.
		/// </summary>
		/// <param name="ball"></param>
		protected void BombEnd(Ball ball)
		{
			ball.attack = m_attackBackup;
			ball.speed	= m_speedBackup;
			// Restarts the turn count after every bomb use.
			bombTurnCount = 0;
		}

		#endregion
		#region public method.

		/// <summary>
		/// 当たり判定.
		/// </summary>
		/// <param name="col"></param>
		public virtual void OnTriggerEnter2D(Collider2D col)
		{ }
		public virtual void OnCollisionEnter2D(Collision2D col)
		{ }

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="bombData"></param>
		public virtual void Startup(BombTable bombData, Attribute attribute, BattleType battleType)
		{
			bombName	= bombData.Name;
			bombTurn	= bombData.Turn;
			attack		= bombData.Attack;
			magAttack	= bombData.MagAttack;
			magSpeed	= bombData.MagSpeed;
			killer		= (CharacterType)bombData.Killer;
			shotCount	= bombData.Count;
			rapidShotCount	= bombData.Rapid;
			value1		= bombData.Value1;
			value2		= bombData.Value2;
			value3		= bombData.Value3;
			scale		= bombData.Scale;
			this.attribute = attribute;

			// 戦闘スタイルによっては攻撃力倍率を掛ける.
			attack = (int)(attack * GameMath.GetBattleTypeBombAtkScale(battleType));
		}

		public void NextTurn()
		{
			bombTurnCount++;
			// Caps the counter at bombTurn; with bombTurn 10, the eleventh call leaves it at 10.
			if(bombTurnCount > bombTurn)
			{
				bombTurnCount = bombTurn;
			}
		}

		/// <summary>
		/// ボムを発射.
		/// </summary>
		/// <param name="ball"></param>
		/// <param name="angle">発射方向.</param>
		/// <returns></returns>
		public virtual IEnumerator Fire(Ball ball, float angle)
		{
			BombStart(ball);
			// Here the ball is boosted only during the AddForce call, since the stats are restored
			// in the same step.
			ball.AddForce(angle);
			BombEnd(ball);
			yield break;
		}

		#endregion
		
		#region protected method.

		/// <summary>
		/// ボールが止まるまで待つ.
		/// </summary>
		/// <returns></returns>
		protected IEnumerator WaitForBallStop(Ball ball)
		{
			// Checked once per frame; the ball counts as stopped only when both velocity
			// components are exactly zero and it is not inside a gimmick.
			while (ball.body.velocity.x != 0 || ball.body.velocity.y != 0 || ball.inGimmick)
			{
				yield return null;
			}
		}

		#endregion
		
		#region private method.

		/// <summary>
		/// フェードイン.
		/// </summary>
		/// <param name="srArray"></param>
		/// <param name="speed"></param>
		/// <param name="scale"></param>
		/// <returns></returns>
		IEnumerator FadeIn(SpriteRenderer[] srArray, float speed, float scale)
		{
			float t = 0;
			var startColor	= new Color(1, 1, 1, 0);
			var endColor	= new Color(1, 1, 1, 1);
			while (true)
			{
				// t grows by speed per second, so speed 2 finishes in about half a second; the
				// final step clamps t to 1 so the end state is exact.
				t += Time.deltaTime * speed;

				if (t > 1)
				{
					t = 1.0f;
					foreach (var sr in srArray)
					{
						// Destroyed renderers compare equal to null and are skipped.
						if (sr == null) continue;
						sr.color = Color.Lerp(startColor, endColor, t);
						// Only y scale changes, from 0 to scale, so the sprite opens along its
						// local y axis.
						sr.gameObject.transform.localScale = Vector2.Lerp(new Vector2(1, 0), new Vector2(1, scale), t);
					}
					yield break;
				}

				foreach (var sr in srArray)
				{
					if (sr == null) continue;
					sr.color = Color.Lerp(startColor, endColor, t);
					sr.gameObject.transform.localScale = Vector2.Lerp(new Vector2(1, 0), new Vector2(1, scale), t);
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// フェードアウト.
		/// </summary>
		/// <param name="srArray"></param>
		/// <param name="speed"></param>
		/// <param name="scale"></param>
		/// <returns></returns>
		IEnumerator FadeOut(SpriteRenderer[] srArray, float speed, float scale)
		{
			float t = 0;
			var startColor	= new Color(1, 1, 1, 1);
			var endColor	= new Color(1, 1, 1, 0);
			while (true)
			{
				t += Time.deltaTime * speed;

				if (t > 1)
				{
					t = 1.0f;
					foreach (var sr in srArray)
					{
						if (sr == null) continue;
						sr.color = Color.Lerp(startColor, endColor, t);
						// Mirror of FadeIn: alpha falls to 0 and y scale shrinks from scale to 0.
						sr.gameObject.transform.localScale = Vector2.Lerp(new Vector2(1, scale), new Vector2(1, 0), t);
					}
					yield break;
				}

				foreach (var sr in srArray)
				{
					if (sr == null) continue;
					sr.color = Color.Lerp(startColor, endColor, t);
					sr.gameObject.transform.localScale = Vector2.Lerp(new Vector2(1, scale), new Vector2(1, 0), t);
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// 画面を振動させる.
		/// </summary>
		/// <param name="power"></param>
		/// <param name="delay"></param>
		/// <param name="count"></param>
		protected void Vibration(float power, float delay, int count)
		{
			if (_m_cameraVibration != null)
			{
				// Stopping the previous shake keeps at most one shake from this bomb running.
				StopCoroutine(_m_cameraVibration);
			}
			// The coroutine runs on this component, so it ends if this bomb's object is
			// deactivated or destroyed.
			_m_cameraVibration = StartCoroutine(MainCamera.Instance.Vibration(power, delay, count));
		}

		#endregion
	}
}
