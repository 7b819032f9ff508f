/*
 * Relays the player's hits on target-tagged objects to listeners through two UnityEvents:
 * collisions go to onCollisionEnterEvent and trigger contacts to onTriggerEnterEvent. A tag listed
 * twice in m_targetTags raises the event twice for one contact.
 */
using MelmeRa.THStrike;

using UnityEngine;
using UnityEngine.Events;

namespace MelmeRa.Actor
{
	/// <summary>
	/// プレイヤー攻撃処理
	/// </summary>
	public class PlayerAttack : MonoBehaviour
	{
		/// <summary>
		/// Concrete subclasses of the generic UnityEvent, exposed through getter-only properties,
		/// so callers can add listeners but cannot replace the event.
		/// </summary>
		public class OnCollisionEnterEvent : UnityEvent<Collision2D> { }
		public class OnTriggerEnterEvent : UnityEvent<Collider2D> { }

		private float m_hitTimeCount = 0f;
		private int m_hitIdx = 0;

		[SerializeField]
		private CharacterBase m_character;
		[SerializeField]
		private GameObject m_hitEffectPrefab = null;
		[SerializeField]
		private string[] m_targetTags;
		private CharacterBase[] m_hitList = new CharacterBase[2];
		[SerializeField]
		private SE_LIST m_reflectionSE = SE_LIST.Reflection;
		[SerializeField]
		private SE_LIST m_overHitSE = SE_LIST.OverHit;
		[SerializeField]
		private SE_LIST m_pentrationSE = SE_LIST.Pentration;
		private OnCollisionEnterEvent m_onCollisionEnterEvent = new OnCollisionEnterEvent();
		private OnTriggerEnterEvent m_onTriggerEnterEvent = new OnTriggerEnterEvent();

		public bool attackEnable { get; set; }
		public OnCollisionEnterEvent onCollisionEnterEvent { get { return m_onCollisionEnterEvent; } }
		public OnTriggerEnterEvent onTriggerEnterEvent { get { return m_onTriggerEnterEvent; } }
		public CharacterBase character { get { return m_character; } }
		private void Start()
		{
			attackEnable = true;
		}

		private void FixedUpdate()
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed step, so this counts down in
			// seconds and clamps at zero.
			m_hitTimeCount -= Time.deltaTime;
			if(m_hitTimeCount <= 0f)
			{
				m_hitTimeCount = 0f;
			}
		}

		private void HitReflection(Collision2D col)
		{
		}

		private void HitPenetration(Collider2D col)
		{
		}

		private void OnCollisionEnter2D(Collision2D col)
		{
			foreach (var tag in m_targetTags)
			{
				if (col.gameObject.tag == tag)
				{
					onCollisionEnterEvent.Invoke(col);
					HitReflection(col);
				}
			}
		}

		private void OnCollisionStay2D(Collision2D col)
		{
			// While the character is moving, every physics step of sustained contact repeats the
			// collision event, not only the first touch.
			if (m_character.isMoved)
			{
				foreach (var tag in m_targetTags)
				{
					if (col.gameObject.tag == tag)
					{
						onCollisionEnterEvent.Invoke(col);
						HitReflection(col);
					}
				}
			}
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			foreach (var tag in m_targetTags)
			{
				if (col.gameObject.tag == tag)
				{
					onTriggerEnterEvent.Invoke(col);
					HitPenetration(col);
				}
			}
		}


		/// <summary>
		/// Leaving a trigger raises the same onTriggerEnterEvent as entering, so a listener gets
		/// one call on entry and one on exit.
		/// </summary>
		private void OnTriggerExit2D(Collider2D col)
		{
			foreach (var tag in m_targetTags)
			{

				if (col.gameObject.tag == tag)
				{
					onTriggerEnterEvent.Invoke(col);
					HitPenetration(col);
				}

			}
		}

	}
}
