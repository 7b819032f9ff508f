using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.Actor;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Life bar of a character: the life image's fill shows the target's life left in its current
	/// gauge, and a damage image behind it is brought down to it later (DamageGageUpdate).
	/// </summary>
	public class LifeGage : MonoBehaviour
	{
		/// <summary>
		/// Filled image that shows the life left (fillAmount 0..1).
		/// </summary>
		[SerializeField]
		private Image m_lifeImage = null;

		/// <summary>
		/// Filled image behind the life image that shows the damage taken since the last
		/// DamageGageUpdate.
		/// </summary>
		[SerializeField]
		private Image m_damageImage = null;

		/// <summary>
		/// Colour of the life image for each Attribute, indexed by its value; empty keeps the
		/// image's own colour.
		/// </summary>
		[SerializeField]
		private Color[] m_attributeColors = new Color[]
		{
			new Color(0.0f, 1.0f, 0.0f),
			new Color(1.0f, 0.3f, 0.2f),
			new Color(0.2f, 0.5f, 1.0f),
			new Color(0.3f, 0.9f, 0.3f),
			new Color(1.0f, 0.9f, 0.3f),
			new Color(0.7f, 0.3f, 0.9f),
		};

		/// <summary>
		/// Seconds the damage image takes to come down to the life image.
		/// </summary>
		[SerializeField]
		private float m_damageTime = 0.5f;

		/// <summary>
		/// True keeps the gauge on screen at the target's position (an enemy's gauge).
		/// </summary>
		[SerializeField]
		private bool m_followTarget = false;

		/// <summary>
		/// Screen offset from the target when following it.
		/// </summary>
		[SerializeField]
		private Vector2 m_posOffset = new Vector2(0, -60);

		private Graphic[] m_graphics;
		private float[] m_alphas;
		private float m_alphaRate = 1.0f;
		private Coroutine m_damageCoroutine;
		private Coroutine m_fadeCoroutine;

		/// <summary>
		/// Character whose life is shown.
		/// </summary>
		public CharacterBase target { get; set; }

		void Awake()
		{
			// The prefab's alphas are what FadeActive brings the gauge back to.
			m_graphics = GetComponentsInChildren<Graphic>(true);
			m_alphas = new float[m_graphics.Length];
			for (int i = 0; i < m_graphics.Length; i++)
			{
				m_alphas[i] = m_graphics[i].color.a;
			}
		}

		void LateUpdate()
		{
			if (m_followTarget && target != null && Camera.main != null)
			{
				Vector2 pos = Camera.main.WorldToScreenPoint(target.transform.position);
				pos += m_posOffset;
				transform.position = pos;
			}
		}

		/// <summary>
		/// Share of the current gauge's life left: the life minus the gauges still to come, over
		/// the current gauge's maximum (0..1).
		/// </summary>
		private float GetLifeRate()
		{
			if (target == null || target.maxLifes.Count == 0)
			{
				return 0.0f;
			}
			int index = Mathf.Clamp(target.maxLifeIndex, 0, target.maxLifes.Count - 1);
			int max = target.maxLifes[index];
			if (max <= 0)
			{
				return 0.0f;
			}
			int rest = target.life;
			for (int i = index + 1; i < target.maxLifes.Count; i++)
			{
				rest -= target.maxLifes[i];
			}
			return Mathf.Clamp01((float)rest / max);
		}

		/// <summary>
		/// Shows the target's life now. A damage image below it (after healing or on a new gauge)
		/// is raised to it at once.
		/// </summary>
		public void GageUpdate()
		{
			float rate = GetLifeRate();
			if (m_lifeImage != null)
			{
				m_lifeImage.fillAmount = rate;
			}
			if (m_damageImage != null && m_damageImage.fillAmount < rate)
			{
				StopDamage();
				m_damageImage.fillAmount = rate;
			}
		}

		/// <summary>
		/// Brings the damage image down to the life image over m_damageTime.
		/// </summary>
		public void DamageGageUpdate()
		{
			if (m_damageImage == null)
			{
				return;
			}
			float rate = (m_lifeImage != null) ? m_lifeImage.fillAmount : GetLifeRate();
			StopDamage();
			if (!gameObject.activeInHierarchy || m_damageTime <= 0.0f)
			{
				m_damageImage.fillAmount = rate;
				return;
			}
			m_damageCoroutine = StartCoroutine(DamageDown(rate));
		}

		/// <summary>
		/// Colours the life image after the target's attribute.
		/// </summary>
		public void SetAttribute(Attribute attribute)
		{
			int index = (int)attribute;
			if (m_lifeImage != null && index >= 0 && index < m_attributeColors.Length)
			{
				m_lifeImage.color = m_attributeColors[index];
				if (m_graphics != null)
				{
					for (int i = 0; i < m_graphics.Length; i++)
					{
						if (m_graphics[i] == m_lifeImage)
						{
							m_alphas[i] = m_lifeImage.color.a;
						}
					}
				}
			}
		}

		/// <summary>
		/// Shows the gauge and fades it in over sec seconds.
		/// </summary>
		public void FadeActive(float sec)
		{
			gameObject.SetActive(true);
			StopFade();
			SetAlpha(0.0f);
			m_fadeCoroutine = StartCoroutine(Fade(0.0f, 1.0f, sec, false, false));
		}

		/// <summary>
		/// Fades the gauge out over sec seconds, then hides it, or destroys it when destroy is
		/// true. A gauge already hidden is only destroyed (when asked).
		/// </summary>
		public void FadeDeactive(float sec, bool destroy)
		{
			StopFade();
			if (!gameObject.activeInHierarchy)
			{
				if (destroy)
				{
					Destroy(gameObject);
				}
				return;
			}
			m_fadeCoroutine = StartCoroutine(Fade(m_alphaRate, 0.0f, sec, true, destroy));
		}

		private IEnumerator DamageDown(float rate)
		{
			float start = m_damageImage.fillAmount;
			float elapsed = 0.0f;
			while (elapsed < m_damageTime)
			{
				m_damageImage.fillAmount = Mathf.Lerp(start, rate, elapsed / m_damageTime);
				yield return null;
				elapsed += Time.deltaTime;
			}
			m_damageImage.fillAmount = rate;
			m_damageCoroutine = null;
		}

		private IEnumerator Fade(float from, float to, float sec, bool hide, bool destroy)
		{
			float elapsed = 0.0f;
			while (elapsed < sec)
			{
				SetAlpha(Mathf.Lerp(from, to, elapsed / sec));
				yield return null;
				elapsed += Time.deltaTime;
			}
			SetAlpha(to);
			m_fadeCoroutine = null;
			if (destroy)
			{
				Destroy(gameObject);
			}
			else if (hide)
			{
				gameObject.SetActive(false);
				// Hidden at full alpha, so showing it again without a fade shows it whole.
				SetAlpha(1.0f);
			}
		}

		/// <summary>
		/// Sets every graphic of the gauge to its prefab alpha times rate.
		/// </summary>
		private void SetAlpha(float rate)
		{
			m_alphaRate = rate;
			if (m_graphics == null)
			{
				return;
			}
			for (int i = 0; i < m_graphics.Length; i++)
			{
				if (m_graphics[i] == null)
				{
					continue;
				}
				Color c = m_graphics[i].color;
				c.a = m_alphas[i] * rate;
				m_graphics[i].color = c;
			}
		}

		private void StopDamage()
		{
			if (m_damageCoroutine != null)
			{
				StopCoroutine(m_damageCoroutine);
				m_damageCoroutine = null;
			}
		}

		private void StopFade()
		{
			if (m_fadeCoroutine != null)
			{
				StopCoroutine(m_fadeCoroutine);
				m_fadeCoroutine = null;
			}
		}
	}
}
