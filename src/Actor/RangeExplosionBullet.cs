/*
 * An expanding explosion bullet. Start fades it in over 0.1 s and scales it to explosionRange over
 * 0.5 s, shaking the camera and playing the hit sound. When the scale-up completes,
 * OnEndExplosionAnimation deals damage once through Explosion and fades out over 0.5 s, then
 * OnEndFadeOut destroys the object. Damage falls with distance from the centre.
 */
using MelmeRa.THStrike;

using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace MelmeRa.Actor
{
	/// <summary>
	/// 弾 | 爆発範囲
	/// </summary>
	public class RangeExplosionBullet : Bullet
	{
		public float explosionRange = 1f;
		#region Other
		private SpriteRenderer m_spriteRenderer;

		private Coroutine _m_cameraVibration;

		#endregion
		#region MonoBehaviour methods

		#region Other
		protected override void Start()
		{
			base.Start();
			m_spriteRenderer = this.GetComponent<SpriteRenderer>();

			Color color = m_spriteRenderer.color;
			color.a = 1f;
			// Only alpha changes: the tween runs from the current colour to the same colour at
			// full opacity.
			iTween.ValueTo(this.gameObject, iTween.Hash(
								"from", m_spriteRenderer.color,
								"to", color,
								"time", 0.1f,
								"onupdate", "OnColorUpdate",
								"easetype", iTween.EaseType.linear));

			iTween.ScaleTo(this.gameObject, iTween.Hash(
							"scale", new Vector3(explosionRange, explosionRange, 1f),
							"oncomplete", "OnEndExplosionAnimation",
							"oncompletetarget", this.gameObject,
							"time", 0.5f,
							"easetype", iTween.EaseType.linear));

			Vibration(0.01f, 0.01f, 10); // カメラ振動

			GameAudioManager.Instance.bulletHitSE.Play();
		}

		public void OnColorUpdate(Color color)
		{
			m_spriteRenderer.color = color;
		}

		public void OnEndExplosionAnimation()
		{
			// Damage is applied once, at full scale, before the fade-out begins.
			Explosion();
			Color color = m_spriteRenderer.color;
			color.a = 0f;
			iTween.ValueTo(this.gameObject, iTween.Hash(
								"from", m_spriteRenderer.color,
								"to", color,
								"time", 0.5f,
								"onupdate", "OnColorUpdate",
								"oncomplete", "OnEndFadeOut",
								"oncompletetarget", this.gameObject,
								"easetype", iTween.EaseType.linear));

		}

		public void OnEndFadeOut()
		{
			Destroy(this.gameObject);
		}

		public void Explosion()
		{
			var damageableColliders = UnityEngine.Physics2D.OverlapCircleAll(transform.position, explosionRange);
			foreach (var damageable in damageableColliders)
			{
				foreach (var tag in targetTags)
				{
					if (damageable.gameObject.tag == tag)
					{
						var damagePoint = damageable.gameObject.GetComponent<DamagePoint>();

						if (damagePoint != null)
						{
							var distance = System.Math.Abs(Vector3.Distance(this.transform.position, damageable.gameObject.transform.position));
							// Damage drops by distance/attack and is truncated: attack 10 at
							// distance 0.5 gives 10 − 0.05 = 9.95, so 9. Distance is measured to
							// the target's transform, not to its collider edge.
							var damage = (int)(attack - (distance / attack));
							damagePoint.Damage(damage, this);

							// Ailments go only to CharacterBase targets; other DamagePoint holders
							// take the damage alone.
							var chara = damageable.gameObject.GetComponent<CharacterBase>();
							if (chara)
							{
								chara.GrantStatusAilment(attackAilment);
							}

							if (m_hitEffectPrefab != null)
							{
								// One hit effect spawns for each damaged collider, at that
								// object's position.
								Instantiate(m_hitEffectPrefab, damageable.gameObject.transform.position, Quaternion.identity);
							}
						}
					}
				}
			}
		}

		protected override void OnTriggerEnter2D(Collider2D col)
		{
		}

		/// <summary>
		/// Stops any shake this bullet started before starting another; the coroutine belongs to
		/// this object, so destroying the object ends the shake.
		/// </summary>
		protected void Vibration(float power, float delay, int count)
		{
			if (_m_cameraVibration != null)
			{
				StopCoroutine(_m_cameraVibration);
			}
			_m_cameraVibration = StartCoroutine(MainCamera.Instance.Vibration(power, delay, count));
		}
		#endregion
		#region for UNET v2.0/1.0


		private void UNetVersion() { }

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
