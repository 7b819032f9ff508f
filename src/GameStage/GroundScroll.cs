/*
 * Swaps floor images by sliding the next one from a start position to the center while the current
 * one slides from the center to an end position. Init must run first: it shows only the first
 * image and makes it current. Each Scroll then advances a circular index, so with three images the
 * incoming image goes 1, 2, 0, 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.GameStage
{
	public class GroundScroll : MonoBehaviour
	{
		// 現在の床のゲームオブジェクト
		private GameObject m_groundObj;

		// 使用する床のリスト
		public List<GameObject> groundImages;

		[SerializeField]
		private Vector3 m_startPos;

		[SerializeField]
		private Vector3 m_centerPos;

		[SerializeField]
		private Vector3 m_endPos;

		private int m_index = 1;

		[SerializeField]
		private float m_scrollSpeed = 1f;

		// Use this for initialization
		void Start ()
		{
		}


		// 初期化
		public void Init()
		{
			for( int i = 0; i < groundImages.Count; i++ )
			{
				groundImages [i].SetActive ( false );
			}

			groundImages [ 0 ].SetActive ( true );

			m_groundObj = groundImages[ 0 ];
		}

		public IEnumerator Scroll()
		{
			float t = 0f;
			GameObject nextGroundObj = groundImages[ m_index ];
			nextGroundObj.transform.localPosition = m_startPos;
			nextGroundObj.SetActive( true );

			while( true )
			{
				nextGroundObj.transform.localPosition = Vector3.Lerp( m_startPos, m_centerPos, t );
				m_groundObj.transform.localPosition = Vector3.Lerp( m_centerPos, m_endPos, t );


				// Lerp clamps t, so the frame that sees t above 1 has already placed both images
				// exactly at their targets.
				if ( t > 1f ) 
				{
					t = 1f;
					break;
				}

				t += Time.deltaTime * m_scrollSpeed;
				yield return new WaitForEndOfFrame();
			}

			m_index = ( m_index + 1 ) % groundImages.Count;

			m_groundObj.SetActive( false );
			m_groundObj = nextGroundObj;
			yield break;
		}
	}
}
