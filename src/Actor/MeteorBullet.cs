/*
 * Drops a meteor on a chosen target and deals area damage when its animation ends. Start resolves
 * the target, then iTween runs one of three animations whose completion callbacks chain by method
 * name. Fall goes straight to OnEndMeteor, while Scaling and Fade pass through OnFadeAnimationEnd,
 * which fades the sprite out first. OnEndMeteor damages tagged colliders that have a DamagePoint
 * near the landing point, then destroys the meteor; with no target it is destroyed at once.
 */
using MelmeRa.GameStage;
using MelmeRa.THStrike;

using UnityEngine;
using UnityEngine.Networking;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 弾 | 隕石
	/// </summary>
	public class MeteorBullet : Bullet
	{
		#region Other
		/// <summary>
		/// Seconds per iTween phase: a Scaling meteor reaches OnEndMeteor after about 1 + 0.6 = 1.6
		/// s, a Fade meteor after 0.6 + 0.6 = 1.2 s.
		/// </summary>
		private const float METEOR_FALL_TIME = 1f;
		private const float METEOR_SCALING_TIME = 1f;
		private const float METEOR_FADE_TIME = 0.6f;

		public GameObject targetObject;
		public MeteorTarget meteorTarget;
		public MeteorAnimationType meteorAnimationType;

		/// <summary>
		/// When set, the sprite mirrors horizontally as the fade-out begins.
		/// </summary>
		public bool flip;

		private SpriteRenderer m_spriteRenderer;

		private Coroutine _m_cameraVibration;
		#endregion
		#region MonoBehaviour methods

		#region Other
		protected override void Start()
		{
			base.Start();

			GameObject target = null;

			// Random, Near and Far use the helper methods; Target uses the public targetObject, so
			// leaving it null destroys the meteor.
			switch (meteorTarget)
			{
				case MeteorTarget.Random:
					target = RandomTarget();
					break;
				case MeteorTarget.Near:
					target = NearTarget();
					break;
				case MeteorTarget.Far:
					target = FarTarget();
					break;
				case MeteorTarget.Target:
					target = targetObject;
					break;
				default:
					break;
			}

			if (target != null)
			{
				m_spriteRenderer = this.GetComponent<SpriteRenderer>();

				switch (meteorAnimationType)
				{
					case MeteorAnimationType.Fall:
						// Every falling meteor starts from the same fixed point (10, 10, 0),
						// whatever its target.
						this.gameObject.transform.position = new Vector3(10f, 10f, 0f);
						iTween.MoveTo(this.gameObject, iTween.Hash(
							"position", target.transform.position,
							"oncomplete", "OnEndMeteor",
							"oncompletetarget", this.gameObject,
							"easetype", iTween.EaseType.linear,
							"looptype", "none",
							"time", METEOR_FALL_TIME));
						break;
					case MeteorAnimationType.Scaling:
						this.gameObject.transform.position = target.transform.position;
						// Starting at zero scale, the meteor grows to twice its size on the target
						// before fading out.
						this.gameObject.transform.localScale = Vector3.zero;
						iTween.ScaleTo(this.gameObject, iTween.Hash(
							"scale", new Vector3(2f, 2f, 1f),
							"oncomplete", "OnFadeAnimationEnd",
							"oncompletetarget", this.gameObject,
							"easetype", iTween.EaseType.linear,
							"looptype", "none",
							"time", METEOR_SCALING_TIME));
						Vibration(0.01f, 0.01f, 10); // カメラ振動
						break;
					case MeteorAnimationType.Fade:
						this.gameObject.transform.position = target.transform.position;
						// Alpha starts at 0, and OnColorUpdate writes each tweened colour back,
						// because ValueTo only reports values.
						m_spriteRenderer.color = new Color(1f, 1f, 1f, 0f);

						iTween.ValueTo(this.gameObject, iTween.Hash(
							"from", m_spriteRenderer.color,
							"to", new Color(1f, 1f, 1f, 1f),
							"time", METEOR_FADE_TIME,
							"onupdate", "OnColorUpdate",
							"oncomplete", "OnFadeAnimationEnd",
							"oncompletetarget", this.gameObject,
							"easetype", iTween.EaseType.linear));
						Vibration(0.01f, 0.01f, 10); // カメラ振動
						break;
				}
			}
			else
			{
				Destroy(this.gameObject);
			}
		}

		/// <summary>
		/// These empty overrides keep the base Bullet per-frame and contact logic from running, so
		/// this class deals its damage in OnEndMeteor.
		/// </summary>
		protected override void Update()
		{
		}

		protected override void OnTriggerEnter2D(Collider2D col)
		{
		}

		/// <summary>
		/// Runs when the grow or fade-in phase completes: fades alpha back to 0 over
		/// METEOR_FADE_TIME, then OnEndMeteor applies the impact.
		/// </summary>
		public void OnFadeAnimationEnd()
		{
			iTween.ValueTo(this.gameObject, iTween.Hash(
			   "from", m_spriteRenderer.color,
			   "to", new Color(1f, 1f, 1f, 0f),
			   "time", METEOR_FADE_TIME,
			   "onupdate", "OnColorUpdate",
			   "oncomplete", "OnEndMeteor",
			   "oncomplatetarget", this.gameObject,
			   "easetype", iTween.EaseType.linear));

			if (flip)
			{
				m_spriteRenderer.flipX = !m_spriteRenderer.flipX;
			}
		}

		public void OnColorUpdate(Color color)
		{
			m_spriteRenderer.color = color;
		}

		public void OnEndMeteor()
		{
			// 範囲破壊判定
			var damageableColliders = Physics2D.OverlapCircleAll(transform.position, 0.5f);
			// The radius is a fixed 0.5 world units, independent of the meteor's scale; a collider
			// matching a tag listed twice in targetTags is damaged twice.
			foreach (var damageable in damageableColliders)
			{
				foreach (var tag in targetTags)
				{
					if (damageable.gameObject.tag == tag)
					{
						var damagePoint = damageable.gameObject.GetComponent<DamagePoint>();	// ヒットポイント

						if (damagePoint != null)
						{
							damagePoint.Damage(attack, this);

							var actor = damageable.gameObject.GetComponent<IActorInterface>();
							// A weak point has a DamagePoint but no IActorInterface: it takes the damage only.
							actor?.GrantStatusAilment(attackAilment);
						}
					}
				}
			}

			// Unity defers Destroy to the end of the frame, so transform.position below still
			// reads the landing point.
			Destroy(this.gameObject);

			if (m_hitEffectPrefab != null)
			{
				Instantiate(m_hitEffectPrefab, transform.position, Quaternion.identity);
			}

			Vibration(0.01f, 0.01f, 10); // カメラ振動
		
			GameAudioManager.Instance.bulletHitSE.Play();
		}

		/// <summary>
		/// Stops any shake already running before starting a new one, so shakes never stack. The
		/// shake runs on the stage manager, so it ends and puts the camera back even when the
		/// meteor is destroyed first.
		/// </summary>
		protected void Vibration(float power, float delay, int count)
		{
			if (_m_cameraVibration != null)
			{
				StageManager.Instance.StopCoroutine(_m_cameraVibration);
			}
			_m_cameraVibration = StageManager.Instance.StartCoroutine(MainCamera.Instance.Vibration(power, delay, count));
		}

		/// <summary>
		/// Selects which iTween sequence Start runs.
		/// </summary>
		public enum MeteorAnimationType
		{
			Fall,
			Fade,
			Scaling
		}

		/// <summary>
		/// Chooses how Start picks the landing target.
		/// </summary>
		public enum MeteorTarget
		{
			Random,
			Near,
			Far,
			Target
		}
		#endregion
		#region for UNET v2.0/1.0


		private void UNetVersion() { }

		/// <summary>
		/// Adds no fields of its own: the result is the base's, and OnDeserialize reads back only
		/// the base data.
		/// </summary>
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			bool wroteAnyData = false;
			wroteAnyData |= base.OnSerialize(writer, forceAll);

			return wroteAnyData;
		}

		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}

		#endregion
		#endregion
	}
}
