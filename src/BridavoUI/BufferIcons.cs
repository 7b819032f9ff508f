/*
 * Shows a character's buffs as one rotating icon. Each frame it fills three slots (attack,
 * defense, speed) with the up sprite, the down sprite or null, from the sign of the target's buff
 * values. Once a second it shows the current slot and moves the index on. The target must be set
 * before Update runs.
 */
using UnityEngine;
using UnityEngine.UI;

using MelmeRa.Actor;

namespace MelmeRa.BridavoUI
{
	public class BufferIcons : MonoBehaviour
	{
		public CharacterBase target{ get; set; }
		[SerializeField]
		private Sprite m_powerUp;
		[SerializeField]
		private Sprite m_powerDown;
		[SerializeField]
		private Sprite m_defenseUp;
		[SerializeField]
		private Sprite m_defenseDown;
		[SerializeField]
		private Sprite m_speedUp;
		[SerializeField]
		private Sprite m_speedDown;

		[SerializeField]
		private SpriteRenderer m_spriteRenderer;

		/// <summary>
		/// A null slot means that buff is exactly zero.
		/// </summary>
		private Sprite[] m_icons = new Sprite[3];

		private float m_timeCount = 0f;

		private int m_spriteIndex = 0;

		void Start ()
		{}

		// Update is called once per frame
		void Update ()
		{
			//3종류의 버프 상태를 반영한다.
			//공격력 버프.
			if( target.attackBuf > 0f )
				m_icons[0] = m_powerUp;
			else if( target.attackBuf < 0f )
				m_icons[0] = m_powerDown;
			else
				m_icons[0] = null;

			//내구력 버프
			if( target.defenseBuf > 0f )
				m_icons[1] = m_defenseUp;
			else if( target.defenseBuf < 0f )
				m_icons[1] = m_defenseDown;
			else
				m_icons[1] = null;

			//스피드 버프
			if( target.speedBuf > 0f )
				m_icons[2] = m_speedUp;
			else if( target.speedBuf < 0f )
				m_icons[2] = m_speedDown;
			else
				m_icons[2] = null;


			//타이머
			m_timeCount += Time.deltaTime;

			if( m_timeCount >= 1f )
			{
				m_timeCount = 0f;

				//만약 버프가 걸리지 않았다면 다음 버프로 넘어간다.
				if( m_icons[m_spriteIndex] == null )
				{
					// Steps at most three times. For example, if slot 0 is empty, slot 1 is empty
					// and slot 2 is set, the index ends at 2. If every slot is null, the index
					// wraps back to where it started, and the renderer is given null, which hides
					// the icon.
					for( int i=0; i<m_icons.Length; ++i )
					{
						m_spriteIndex = (m_spriteIndex+1) % m_icons.Length;

						//버프가 걸려있다면 빠져나온다.
						if( m_icons[m_spriteIndex] != null )
							break;
					}
				}
				//스프라이트를 바꿔준다.
				m_spriteRenderer.sprite = m_icons[m_spriteIndex];
				//인덱스 증가
				m_spriteIndex = ( m_spriteIndex+1 ) % m_icons.Length;
			}
		}
	}
}
