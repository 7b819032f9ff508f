using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections;
using MelmeRa.THStrike;
using MelmeRa.Actor;

namespace MelmeRa.BridavoUI
{
	/// <summary>
	/// Timing gauge that fills from 0 to 1, holds at full for m_wait seconds, then starts again
	/// from 0.
	/// </summary>
	public class AbilityGage : MonoBehaviour
	{
		[SerializeField]
		Slider m_slider = null;
		[SerializeField]
		float m_wait = 0.5f;//도달 했을때 기다리는 시간..
		[SerializeField]
		float m_gageSpeed = 1f;//0에서 1로 가는 시간....

		float m_waitTimeCount = 0f;//대기 시간.
		float m_time = 0f;

		public float gageSpeed
		{
			get{ return m_gageSpeed;}
			set{ m_gageSpeed=value;}
		}

		public float gageWait
		{
			get{ return m_wait;}
			set{ m_wait=value;}
		}

		public bool isSuccess
		{
			get;
			private set;
		}

		void Awake ()
		{
			// The gauge always puts itself under the game UI root, whatever it was created under.
			transform.SetParent( SingletonMonoBehaviour<GameUI>.Instance.ui.transform, false );
			isSuccess = false;
		}

		/// <summary>
		/// 아뉴매이션 업데이트 함수.
		/// </summary>
		public void UpdateGage()
		{
			// m_gageSpeed is the seconds for a full fill; with 2, one 0.016 s frame adds 0.008.
			// Zero or a negative value breaks the fill.
			m_time += Time.deltaTime / m_gageSpeed;//더해준다.

			if( m_time > 1f )
			{
				m_time = 1f;//오버 하지 않도록 한다.
				//대기 시간 
				m_waitTimeCount += Time.deltaTime;

				//다 기다렸다면
				if( m_waitTimeCount >= m_wait )
				{
					m_waitTimeCount = 0f;
					m_time = 0f;//다시 처음에서 부터....
					isSuccess = false;
				}else{
					// isSuccess is true only while the full gauge waits, so a hit in that window
					// counts as success.
					isSuccess = true;
				}
			}
			
			//슬라이더 값셋팅....
			m_slider.value = Mathf.Lerp( 0f, 1f, m_time );
		}

		public void DestroyGage()
		{
			StartCoroutine( _DestroyGage() );
		}

		IEnumerator _DestroyGage()
		{
			float t = 0f;

			var imageList = gameObject.GetComponentsInChildren<Image>();

			// Stays fully visible for one second, then fades out over half a second because t
			// grows at twice real time.
			yield return new WaitForSeconds( 1f );

			while(true)
			{
				t += Time.deltaTime*2f;

				if( t > 1f )
				{
					t = 1f;

					// Alpha is forced to exactly 0 on the last step, since the lerp would stop
					// short of it.
					foreach( var img in imageList )
					{
						var c = img.color;
						c.a = 0f;
						img.color = c;
					}

					break;
				}

				foreach( var img in imageList )
				{
					var c = img.color;
					c.a = Mathf.Lerp( 1f, 0f, t );
					img.color = c;
				}

				yield return new WaitForEndOfFrame();
			}

			Destroy( gameObject );

			yield break;
		}

		/// <summary>
		/// 슬라이더의 값을 셋팅한다. 0에서 1
		/// </summary>
		/// <param name="value">0~1.</param>
		public void SetValue( float value )
		{
			m_slider.value = value;
		}

		/// <summary>
		/// 슬라이더의 진행 값을 가져온다. 0에서 1
		/// </summary>
		/// <returns>The value.</returns>
		public float GetValue()
		{
			return m_slider.value;
		}

	}
}
