/*
 * Animates the four arena walls between their scene positions and positions off-screen around a
 * stage change. Awake records each wall's starting world position as its home. NextStage runs
 * three coroutines in order, each waiting for the previous one: the walls slide out, the ground
 * scrolls, and the walls slide back, so the floor swap happens while the walls are out of view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.GameStage
{
    public class StageManager : SingletonMonoBehaviour<StageManager>
    {
		private Vector2 m_leftPos;
		private Vector2 m_rightPos;
		private Vector2 m_topPos;
		private Vector2 m_bottomPos;

		[SerializeField]
        private GroundScroll m_groundScroll;

        [SerializeField]
        private GameObject m_leftWallObj;

        [SerializeField]
        private GameObject m_rightWallObj;

        [SerializeField]
        private GameObject m_topWallObj;

        [SerializeField]
        private GameObject m_bottomWallObj;


		protected override void Awake()
		{
			base.Awake();

			m_leftPos   = m_leftWallObj.transform.position;
			m_rightPos  = m_rightWallObj.transform.position;
			m_topPos    = m_topWallObj.transform.position;
			m_bottomPos = m_bottomWallObj.transform.position;
		}

		public IEnumerator NextStage()
		{
			yield return StartCoroutine( _WallAnimation2() );
			yield return StartCoroutine( m_groundScroll.Scroll() );
			yield return StartCoroutine( _WallAnimation1() );
		}

		private IEnumerator _WallAnimation1()
		{
			float t = 0f;
			// The screen corner plus 64 pixels becomes a world point past the top-right edge; its
			// x and y, and their negatives, give the off-screen target for each wall.
			Vector2 pos = new Vector2( 
				Screen.width + 64,
				Screen.height + 64
			);
			pos = Camera.main.ScreenToWorldPoint ( pos );

			while ( true )
			{
				m_leftWallObj.transform.position = Vector2.Lerp( new Vector2(-pos.x, m_leftPos.y), m_leftPos, t );
				m_rightWallObj.transform.position = Vector2.Lerp( new Vector2(pos.x, m_rightPos.y), m_rightPos, t );
				m_topWallObj.transform.position = Vector2.Lerp( new Vector2(m_topPos.x, pos.y), m_topPos, t );
				m_bottomWallObj.transform.position = Vector2.Lerp( new Vector2(m_topPos.x, -pos.y), m_bottomPos, t );

				// t rises by 2 per second, so each slide takes about half a second, roughly 30
				// frames at 60 frames per second.
				t += Time.deltaTime * 2f;

				if ( t > 1f )
				{
					t = 1f;

					// Snapping to the recorded home positions makes the walls end exactly where
					// Awake found them.
					m_leftWallObj.transform.position = m_leftPos;
					m_rightWallObj.transform.position = m_rightPos;
					m_topWallObj.transform.position = m_topPos;
					m_bottomWallObj.transform.position = m_bottomPos;

					yield break;
				}

				yield return new WaitForEndOfFrame();
			}			
		}

		private IEnumerator _WallAnimation2()
		{
			float t = 0f;
			Vector2 pos = new Vector2( 
				Screen.width + 64,
				Screen.height + 64
			);
			pos = Camera.main.ScreenToWorldPoint ( pos );

			while ( true )
			{
				m_leftWallObj.transform.position =    Vector2.Lerp( m_leftPos, new Vector2(-pos.x, m_leftPos.y), t);
				m_rightWallObj.transform.position =   Vector2.Lerp( m_rightPos, new Vector2(pos.x, m_rightPos.y), t );
				m_topWallObj.transform.position =     Vector2.Lerp( m_topPos, new Vector2(m_topPos.x, pos.y), t );
				m_bottomWallObj.transform.position =  Vector2.Lerp( m_bottomPos, new Vector2(m_topPos.x, -pos.y), t );

				t += Time.deltaTime * 2f;

				if ( t > 1f )
				{
					// Forcing t to 1 leaves the walls fully off-screen when the coroutine ends,
					// which is where NextStage keeps them during the ground scroll.
					t = 1f;
				
					m_leftWallObj.transform.position = Vector2.Lerp( m_leftPos, new Vector2(-pos.x, m_leftPos.y), t);
					m_rightWallObj.transform.position = Vector2.Lerp( m_rightPos, new Vector2(pos.x, m_rightPos.y), t );
					m_topWallObj.transform.position = Vector2.Lerp( m_topPos, new Vector2(m_topPos.x, pos.y), t );
					m_bottomWallObj.transform.position = Vector2.Lerp( m_bottomPos, new Vector2(m_topPos.x, -pos.y), t );
					
					yield break;
				}

				yield return new WaitForEndOfFrame();
			}
		}
    }
}
