using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Button that also fires onStay after it has been held for STAY_TIME seconds.
	/// </summary>
	public class BridavoButton : Button
	{
		private const float STAY_TIME = 1.0f; 
		float m_timeCount = 0f;
		bool m_buttonDown = false;//버튼을 누르고 있는지 여부


		public UnityEvent onStay{ get; set; }

		protected override void Awake()
		{
			// Created before base.Awake so onStay exists before any listener is added.
			onStay = new UnityEvent();
			base.Awake();
		}

		public override void OnPointerUp( PointerEventData eventData )
		{
			m_timeCount = 0f;//초기화
			m_buttonDown = false;
			base.OnPointerUp( eventData );
		}

		public override void OnPointerDown(PointerEventData eventData)
		{
			m_buttonDown = true;//버튼을 누르고 있음
			m_timeCount = 0f;//초기화
			base.OnPointerDown(eventData);
		}

		// Update is called once per frame
		void Update ()
		{
			if( m_buttonDown )
			{
				m_timeCount += Time.deltaTime;

				//상수보다 시간이 지나면.
				if( m_timeCount >= STAY_TIME )
				{
					//초기화
					m_timeCount = 0f;
					// Cleared so a single hold fires onStay only once; the pointer has to be
					// released and pressed again.
					m_buttonDown = false;

					//이벤트가 있다면 호출한다.
					if( onStay != null )
						onStay.Invoke();
				}
			}
		}
	}
}
