/*
 * Shows a rising damage total that follows a world object on screen. AddDamage queues damage, and
 * a per-frame coroutine moves it into the shown number in steps. Every started counter registers
 * in a static list, so DestroyAll can fade all of them out and clear the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// ダメージ表示
	/// </summary>
	[RequireComponent(typeof(Text))]
	public class DamageCounter : MonoBehaviour
	{
		private bool m_isAppQuit = false;
		private int m_accumulationDamage;
		private int m_damage;
		private int m_sub;

		private Text m_text;

		[SerializeField]
		private Vector2 m_posOffset = new Vector2(0, 30);

		public Transform target { get; set; }

		void Start()
		{
			m_text = GetComponent<Text>();

			g_counterList.Add(this);

			StartCoroutine(CounterUpdate());
		}

		void OnApplicationQuit()
		{
			m_isAppQuit = true;
		}

		void OnDestroy()
		{
			if (!m_isAppQuit)
			{
				g_counterList.Remove(this);
			}
		}

		IEnumerator CounterUpdate()
		{
			while (true)
			{
				if (target != null)
				{
					Vector2 pos = Camera.main.WorldToScreenPoint(target.position);
					pos += m_posOffset;
					transform.position = pos;
				}

				// The step size grows with the pending amount: 1000 per frame, 10000 above 100000
				// and 100000 above 1000000. For example, AddDamage(2500) shows 1000, then 2000,
				// then 2500.
				if (m_accumulationDamage > 1000000)
				{
					m_sub = 100000;
				}
				else if (m_accumulationDamage > 100000)
				{
					m_sub = 10000;
				}
				else
				{
					m_sub = 1000;
				}
				if (m_accumulationDamage >= m_sub)
				{
					m_damage += m_sub;
					m_accumulationDamage -= m_sub;
				}
				else
				{
					m_damage += m_accumulationDamage;
					m_accumulationDamage = 0;
				}

				// The "#,0" format adds group separators, as in 12,345.
				m_text.text = string.Format("{0:#,0}", m_damage);

				yield return new WaitForEndOfFrame();
			}
		}

		void FadeOutDestroy()
		{
			StartCoroutine(_FadeOutDestroy());
		}

		IEnumerator _FadeOutDestroy()
		{
			float t = 0;

			while (true)
			{
				var c = m_text.color;
				c.a = Mathf.Lerp(1, 0, t);
				m_text.color = c;

				// Alpha reaches 0 once t passes 1, after about a second, and then the object is
				// destroyed.
				if (t > 1.0f)
				{
					t = 1.0f;
					Destroy(gameObject);
					yield break;
				}

				t += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}

		public void AddDamage(int damage)
		{
			m_accumulationDamage += damage;
		}



		static List<DamageCounter> g_counterList = new List<DamageCounter>();

		public static void DestroyAll()
		{
			foreach (var counter in g_counterList)
			{
				counter.FadeOutDestroy();
			}
			g_counterList.Clear();
		}
	}
}
