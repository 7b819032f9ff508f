/*
 * Splits a launch into three copies of the firing ball, lets them bounce freely, then pulls them
 * back into the original ball and deletes them. Fire first spawns each copy at the bomb's position
 * with the firing ball's stats and slides it outward with the Start action. It then launches the
 * original and pushes each copy in a random direction. When the original and every copy have
 * stopped, each copy moves with the End action to the original's position and is destroyed. The
 * two action builders attach a helper object to the moving ball that removes itself once its move
 * is done.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using MelmeRa.THStrike;
using MelmeRa.Actor;
using MelmeRa.Action;

namespace MelmeRa.Weapon.Bomb
{
	/// <summary>
	/// ディビジョン・コマンダー
	/// </summary>
	public class DivisionCommander : BombBase
	{
		/// <summary>
		/// ボール分裂数
		/// </summary>
		const int DIV_COUNT = 3;

		/// <summary>
		/// 分裂したボールのプレハブ
		/// </summary>
		[SerializeField]
		private GameObject m_divisionBallPrefab;


		/// <summary>
		/// 分裂開始時の移動アクション生成
		/// </summary>
		/// <param name="target"></param>
		/// <param name="angle"></param>
		/// <param name="r"></param>
		/// <returns></returns>
		private Sequence CreateAction_Start(GameObject target, float angle, float r)
		{
			// The helper is a child of the ball it moves, so destroying the ball also takes the
			// helper with it.
			GameObject obj = new GameObject("Start");
			obj.transform.SetParent(target.transform);
			Sequence seq = obj.AddComponent<Sequence>();
			MoveBy moveBy = obj.AddComponent<MoveBy>();
			DestroyObject destroy = obj.AddComponent<DestroyObject>();

			// 方向に基づいて移動ベクトル生成
			Vector2 dir;
			// Polar to Cartesian in world units, for example angle 90 and r 1.2 give (0, 1.2).
			dir.x = Mathf.Cos(Mathf.Deg2Rad * angle) * r;
			dir.y = Mathf.Sin(Mathf.Deg2Rad * angle) * r;

			// 移動アクション設定
			moveBy.target = target.transform;
			moveBy.position = dir;
			moveBy.time = 0.5f; // 0.5秒で移動

			// 削除アクション設定
			destroy.targetObject = obj;

			// シーケンスに設定
			seq.actions.Add(moveBy);
			// The DestroyObject action comes after the move, so the helper object lasts exactly as
			// long as the move.
			seq.actions.Add(destroy);

			return seq;

		}

		/// <summary>
		/// 収束時の移動アクション生成
		/// </summary>
		/// <param name="target"></param>
		/// <param name="pos"></param>
		/// <returns></returns>
		private Sequence CreateAction_End(GameObject target, Vector2 pos)
		{
			// Built the same way as CreateAction_Start, but MoveTo goes to a fixed point where
			// MoveBy went by an offset.
			GameObject obj = new GameObject("End");
			obj.transform.SetParent(target.transform);
			Sequence seq = obj.AddComponent<Sequence>();
			MoveTo moveTo = obj.AddComponent<MoveTo>();
			DestroyObject destroy = obj.AddComponent<DestroyObject>();

			// 移動アクション設定
			moveTo.target = target.transform;
			// pos is fixed when the sequence is built, so later movement of the main ball does not
			// change where this copy ends up.
			moveTo.position = pos;
			moveTo.time = 0.5f; // 0.5秒で移動

			// 削除アクション設定
			destroy.targetObject = obj;

			// シーケンスに設定
			seq.actions.Add(moveTo);
			seq.actions.Add(destroy);
			return seq;
		}
		public override IEnumerator Fire(Ball ball, float angle)
		{
			BombStart(ball);

            List<Ball> divisionBalls = new List<Ball>();
            // 分裂ボール生成
            for(int i=0; i<DIV_COUNT; i++)
            {
                // Copies appear at this bomb component's own position, not at the firing ball's.
                GameObject divisionBall = Instantiate(m_divisionBallPrefab, transform.position, Quaternion.identity);
				
				Ball divBall = divisionBall.GetComponent<Ball> ();
				// Each copy gets the firing ball's character, level, bonuses and luck.
				divBall.Setup(ball.characterID, ball.level, ball.addLife, ball.addAttack, ball.addSpeed, ball.luck);

				// Turns off shooting on the copies' own weapons, so the copies do not fire.
				if(divBall.weapon)
					divBall.weapon.shotFlag = false;
				
				if(divBall.subWeapon)
					divBall.subWeapon.shotFlag = false;

				CircleCollider2D collider = divisionBall.GetComponent<CircleCollider2D>();
				// As triggers, the copies produce trigger events with other colliders instead of
				// bouncing off them.
				collider.isTrigger = true;

				divisionBalls.Add(divBall);
                // The copies are spaced 120 degrees apart, starting 90 degrees before the launch
                // angle. For angle 0 they go to -90, 30 and 150 degrees, each 1.2 units out.
                Sequence seq = CreateAction_Start(divisionBall, angle - 90 + (i * 120), 1.2f);
				// Network spawning happens only when a server is running, so offline play skips
				// it.
				if (NetworkServer.active) {
					NetworkServer.Spawn (divisionBall);
				}
                // Yields on the sequence before the next copy is made, so the copies are placed
                // one after another.
                yield return seq.Run();
            }

			// The original ball is launched only after all three copies have been placed.
			ball.AddForce(angle);

			// 分裂ボールをはじき出す
			foreach (Ball divBall in divisionBalls)
			{
				// These flags and the force runner are reset so that AddForce moves the copy like
				// a normally launched ball.
				divBall.moveTimeCount = 0.0f;
				divBall.isMoved = true;
				divBall.isActive = true;
				divBall.ballForce.isRun = true;
				// The integer Random.Range excludes its upper bound, so the direction is a whole
				// degree from 0 to 359.
				divBall.AddForce(Random.Range(0, 360));
			}

            // The original is waited on first, then each copy in turn. A copy that has already
            // stopped passes at once.
            yield return StartCoroutine(WaitForBallStop(ball));

			// はじき出した分裂ボールの速度停止を待つ
            for (int i = 0; i < divisionBalls.Count; i++)
            {
                // Only an exact zero velocity counts as stopped.
                while (divisionBalls[i].body.velocity.x != 0 || divisionBalls[i].body.velocity.y != 0)
                {
                    yield return null;
                }
            }

			// 本体へ移動
            foreach (Ball divBall in divisionBalls)
            {
                // The return point is read again for each copy, just before that copy starts
                // moving.
                Sequence seq = CreateAction_End(divBall.gameObject, ball.transform.position);
                yield return seq.Run();

				// The copy is also removed from the static Ball.ballList, so nothing iterating
				// that list still finds it.
				Destroy(divBall.gameObject);
				Ball.ballList.Remove(divBall);
            }
			
			BombEnd(ball);
		}
	}
}
