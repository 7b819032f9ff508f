using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.Actor
{
	/// <summary>
	/// レーザーの実態.
	/// </summary>
	public class LaserBullet : Bullet
	{
		/// <summary>
		/// レーザーバリア衝突フラグ.
		/// </summary>
		private bool m_laserBarrierFlag;

		/// <summary>
		/// レイ.
		/// </summary>
		private RaycastHit2D m_ray;

		/// <summary>
		/// レーザーの大きさ.
		/// </summary>
		public float laserScale { get; set; }

		/// <summary>
		/// レーザープレハブ.
		/// </summary>
		public GameObject laserPrefab { get; set; }

		/// <summary>
		/// 初期化処理.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			RaycastHit2D[] ray = null;

			// 無敵でなければ レーザーを跳ね返す壁の判定も取る
			if(reflectionCount > 0)
			{
				// Walls are only hit-tested while reflections remain; otherwise only barriers stop
				// the beam.
				ray = Physics2D.RaycastAll(transform.position, m_dir, 100.0f, LayerMask.GetMask("Wall", "LaserBarrier"));
			}
			else
			{
				ray = Physics2D.RaycastAll(transform.position, m_dir, 100.0f, LayerMask.GetMask("LaserBarrier"));
			}

			// Length used when the ray hits nothing.
			float distance = 10.0f;

			// レイの射程をレーザーの大きさに合わせる.
			if(ray != null)
			{
				foreach(var rayPoint in ray)
				{
					// RaycastAll returns hits ordered by distance, so the first barrier or wall
					// hit sets the length.
					distance = Mathf.Abs(Vector2.Distance(transform.position, rayPoint.point));

					// レーザーバリアに当たったら処理を終了する.
					if(rayPoint.collider.gameObject.tag == "Barrier")
					{
						var laserBarrier = rayPoint.collider.GetComponent<LaserBarrier>();
						var safeFlag = false;

						// レーザーバリアの跳ね返りを受けないキャラかどうか
						foreach(var safeTag in laserBarrier.safeTags)
						{
							if(shotOwnerObject.tag == safeTag)
							{
								safeFlag = true;
								break;
							}
						}

						if(safeFlag)
						{
							// The barrier ignores this shooter, so the beam passes on to farther
							// hits.
							distance = 10.0f;
							continue;
						}

						m_ray = rayPoint;
						m_laserBarrierFlag = true;
						break;
					}

					// 離れた壁に接触したら反射地点として記録する
					else if(distance != 0.0f)
					{
						// A wall at zero distance, such as the one a reflected beam starts on, is
						// ignored.
						m_ray = rayPoint;
						m_laserBarrierFlag = false;
						break;
					}
				}
			}

			// The beam is stretched along x to the hit distance; y is its thickness.
			transform.localScale = new Vector3(distance, laserScale, 1.0f);

			// Thickness stays fixed while the length grows from 0 to the hit distance.
			StartCoroutine(LaserAnimation(gameObject, new Vector2(0.0f, laserScale), transform.localScale));
		}

		/// <summary>
		/// レーザー反射処理.
		/// </summary>
		/// <param name="ray">レーザーが接触した際の情報</param>
		IEnumerator ReflectLaser(RaycastHit2D ray)
		{
			// 反射の方向
			Vector2 dir = m_dir;

			// 生成
			var reflectLaser = Instantiate(laserPrefab, ray.point, Quaternion.identity);
			var bullet = reflectLaser.GetComponent<LaserBullet>();
			// Mirrors the direction about the surface normal.
			dir = Vector2.Reflect(dir, ray.normal);
			// Heading in degrees from the +x axis.
			bullet.shotAngle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;

			// 跳ね返りの数設定
			bullet.reflectionCount = 0;

			// 反射の数と角度から無敵状態を設定
			bullet.flags[(int)Flags.Penetration] = true;
			// The child takes over damage, tags, ailment values and the owner, so the shooter's
			// safe tags still apply to it.
			bullet.attack = attack;
			bullet.targetTags = new List<string>(targetTags);
			bullet.tag = tag;
			// Speed 0 keeps the reflected beam where it was created; only its scale animates.
			bullet.speed = 0;
			bullet.limitDistance = 999;
			bullet.shotOwnerObject = shotOwnerObject;
			bullet.attackAilment.probability = attackAilment.probability;
			bullet.attackAilment.value = attackAilment.value;
			bullet.attackAilment.turn = attackAilment.turn;
			bullet.laserPrefab = laserPrefab;
			bullet.m_range = new Vector2(100, 100);
			bullet.laserScale = laserScale;
			// The hop count grows by one on each reflection. The total is copied after it and
			// replaces the 0 set above, which limits how many reflections follow.
			bullet.m_reflectionCount = m_reflectionCount + 1;
			bullet.reflectionCount = reflectionCount;

			yield break;
		}

		/// <summary>
		/// 他コライダ接触時イベント.
		/// </summary>
		/// <param name="col">接触したコライダ</param>
		protected override void OnTriggerEnter2D(Collider2D col)
		{
			if(SingletonMonoBehaviour<GameMaster>.Instance.isMultiPlay && !isServer)
			{
				return;
			}

			// 当たったらオブジェクト対象か
			foreach(var targetTag in targetTags)
			{
				if(col.gameObject.tag == targetTag)
				{
					// 撃ったオブジェクトに当たったら処理無し
					if(col.gameObject == shotOwnerObject)
					{
						// The shooter is never hurt by its own beam.
						continue;
					}

					// ヒットSEを再生.
					GameAudioManager.Instance.bulletHitSE.Play();

					// 当たったオブジェクトに応じたダメージ処理.
					var damagePoint = col.gameObject.GetComponent<DamagePoint>();
					damagePoint.Damage(attack, this);

					// まとめて状態異常処理.
					foreach(var targetObject in damagePoint.targets)
					{
						targetObject.GetComponent<IActorInterface>().GrantStatusAilment(attackAilment);
					}

					// 単体状態異常処理.
					if(damagePoint.receiveCharacter)
					{
						damagePoint.receiveCharacter.gameObject.GetComponent<IActorInterface>().GrantStatusAilment(attackAilment);
					}

					// 全ての跳ね返りの数を使い切っていたら、処理を終了する
					if(!flags[(int)Flags.Penetration])
					{
						// Without the Penetration flag the beam is removed on its first hit; reflected
						// beams set it and can keep hitting.
						Destroy(gameObject);
					}

					// ヒットエフェクト.
					if(m_hitEffectPrefab != null)
					{
						Instantiate(m_hitEffectPrefab, transform.position, Quaternion.identity);
					}
				}
			}
		}

		/// <summary>
		/// レーザー演出.
		/// </summary>
		/// <param name="laserObj">レーザーオブジェクト</param>
		/// <param name="startScale">初期レーザーの大きさ</param>
		/// <param name="endScale">最終レーザーの大きさ</param>
		IEnumerator LaserAnimation(GameObject laserObj, Vector2 startScale, Vector2 endScale)
		{
			var srArray = laserObj.GetComponentsInChildren<SpriteRenderer>();
			yield return StartCoroutine(FadeIn(laserObj, srArray, 4.0f, startScale, endScale));

			// まだ跳ね返りの回数が残っていて、反射地点に跳ね返りの数を使い切ったレーザー跳ね返り地点が存在する場合、
			// レーザーを反射させる
			if(!m_laserBarrierFlag && m_ray && reflectionCount > m_reflectionCount)
			{
				// The reflection is made only after the beam has fully appeared, only off a wall the
				// ray recorded, and never when a barrier stopped it.
				StartCoroutine(ReflectLaser(m_ray));
			}

			// Holds the full beam for half a second before fading.
			yield return new WaitForSeconds(0.5f);
			yield return StartCoroutine(FadeOut(laserObj, srArray, 4.0f, endScale, new Vector2(endScale.x, 0.0f)));
			// The object is removed only after the fade-out ends.
			Destroy(laserObj);
		}

		/// <summary>
		/// 演出フェードイン.
		/// </summary>
		/// <param name="target">演出の対象</param>
		/// <param name="srArray">スプライトレンダ―の配列</param>
		/// <param name="speed">速度</param>
		/// <param name="startScale">初期スケール</param>
		/// <param name="endScale">終了スケール</param>
		IEnumerator FadeIn(GameObject target, SpriteRenderer[] srArray, float speed, Vector2 startScale, Vector2 endScale)
		{
			float t = 0.0f;
			Color startColor = new Color (1,1,1, 0);
			Color endColor = new Color(1, 1, 1, 1);
			while(t < 1.0f) 
			{
				t += Time.deltaTime * speed;

				foreach(var sr in srArray)
				{
					if(sr == null)
					{
						continue;
					}
					
					// Color.Lerp clamps t, so an overshoot past 1 stays at full alpha.
					sr.color = Color.Lerp(startColor, endColor, t);
					target.transform.localScale = Vector2.Lerp(startScale, endScale, t);
				}

				yield return new WaitForEndOfFrame();
			}

			// Sets the exact end color and scale after the last step.
			foreach(var sr in srArray)
			{
				if(sr == null)
				{
					continue;
				}

				sr.color = endColor;
				target.transform.localScale = endScale;
			}
		}

		/// <summary>
		/// 演出フェードアウト.
		/// </summary>
		/// <param name="target">演出の対象</param>
		/// <param name="srArray">スプライトレンダ―の配列</param>
		/// <param name="speed">速度</param>
		/// <param name="startScale">初期スケール</param>
		/// <param name="endScale">終了スケール</param>
		IEnumerator FadeOut(GameObject target, SpriteRenderer[] srArray, float speed, Vector2 startScale, Vector2 endScale)
		{
			float t = 0.0f;
			Color startColor = new Color(1, 1, 1, 1);
			Color endColor = new Color(1, 1, 1, 0);
			while(t < 1.0f) 
			{
				t += Time.deltaTime * speed;

				foreach(var sr in srArray)
				{
					if(sr == null)
					{
						continue;
					}

					sr.color = Color.Lerp(startColor, endColor, t);
					target.transform.localScale = Vector2.Lerp(startScale, endScale, t);
				}

				yield return new WaitForEndOfFrame();
			}

			foreach(var sr in srArray)
			{
				if(sr == null)
				{
					continue;
				}

				// Alpha reaches 0 and thickness 0, leaving the length unchanged.
				sr.color = endColor;
				target.transform.localScale = endScale;
			}
		}
	}
}
