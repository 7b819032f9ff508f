/*
 * Animates three stat gauges, life, attack and speed, toward the base-plus-bonus values given to
 * InitStatus, and rebuilds their texts every frame. InitStatus also turns a stat's text gold when
 * the character is at max level and its bonus equals the master record's Add value for that stat.
 * Update grows the gauges while m_t climbs from 0 to 1 over about a second.
 */
namespace MelmeRa.BridavoUI {
	using MelmeRa.Manager;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// キャラクターのステータス
	/// </summary>
	public class CharacterStatus : MonoBehaviour
	{
		[SerializeField]
		private GameObject m_lifeGage = null;
		[SerializeField]
		private GameObject m_attackGage = null;
		[SerializeField]
		private GameObject m_speedGage = null;

		[SerializeField]
		private Text m_lifeText = null;
		[SerializeField]
		private Text m_attackText = null;
		[SerializeField]
		private Text m_speedText = null;

		private float m_t = 0;
		private int m_life = 0;
		private int m_attack = 0;
		private float m_speed = 0;
		private int m_addLife;
		private int m_addAttack;
		private float m_addSpeed;

		void Start()
		{

		}

		public void InitStatus(int characterID, int level, int life, int attack, float speed, int addLife, int addAttack, float addSpeed)
		{
			m_life = life;
			m_attack = attack;
			m_speed = speed;
			m_addLife = addLife;
			m_addAttack = addAttack;
			m_addSpeed = addSpeed;
			// Resetting m_t restarts the grow animation for the new values.
			m_t = 0;

			// A negative ID skips the master lookup and leaves the text colors as they were.
			if (characterID < 0)
			{
				return;
			}
			var masterDB = MasterDB.Instance;
			var isMaxLevel = masterDB.IsLevelMax(characterID, level);
			var chara = masterDB.GetCharacter(characterID);
			if (isMaxLevel && chara.AddLife == addLife)
			{
				m_lifeText.color = new Color(1, 0.8f, 0.4f, 1);
			}
			else
			{
				m_lifeText.color = Color.white;
			}
			if (isMaxLevel && chara.AddAttack == addAttack)
			{
				m_attackText.color = new Color(1, 0.8f, 0.4f, 1);
			}
			else
			{
				m_attackText.color = Color.white;
			}
			if (isMaxLevel && chara.AddSpeed == addSpeed)
			{
				m_speedText.color = new Color(1, 0.8f, 0.4f, 1);
			}
			else
			{
				m_speedText.color = Color.white;
			}
		}

		void Update()
		{
			var lifeGageRect = m_lifeGage.transform as RectTransform;
			var attackGageRect = m_attackGage.transform as RectTransform;
			var speedGageRect = m_speedGage.transform as RectTransform;

			var scale = lifeGageRect.sizeDelta;
			// Lerping from the current width with a rising m_t eases in and lands exactly on the
			// target once m_t reaches 1; life 800 with bonus 200 ends at width 10.
			scale.x = Mathf.Lerp(scale.x, (m_life + m_addLife) / 100.0f, m_t);
			lifeGageRect.sizeDelta = scale;
			if (m_addLife > 0)
			{
				m_lifeText.text = m_life.ToString() + "+" + m_addLife.ToString();
			}
			else
			{
				m_lifeText.text = m_life.ToString();
			}

			scale = attackGageRect.sizeDelta;
			scale.x = Mathf.Lerp(scale.x, (m_attack + m_addAttack) / 100.0f, m_t);
			attackGageRect.sizeDelta = scale;
			if (m_addAttack > 0)
			{
				m_attackText.text = m_attack.ToString() + "+" + m_addAttack.ToString();
			}
			else
			{
				m_attackText.text = m_attack.ToString();
			}

			scale = speedGageRect.sizeDelta;
			scale.x = Mathf.Lerp(scale.x, (m_speed + m_addSpeed) * 0.7f, m_t);
			speedGageRect.sizeDelta = scale;
			if (m_addSpeed > 0)
			{
				// The custom format ".00" prints two decimals and no leading zero below one, so
				// 0.5 shows as ".50".
				m_speedText.text = m_speed.ToString(".00") + "+" + m_addSpeed.ToString() + "km/h";
			}
			else
			{
				m_speedText.text = m_speed.ToString(".00") + "km/h";
			}

			m_t += Time.deltaTime;
			if (m_t > 1)
			{
				m_t = 1;
			}
		}
	}
}
