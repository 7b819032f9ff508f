/*
 * Plays a death effect: a child sprite grows from zero to 1.2 scale while fading from opaque to
 * clear, then the whole effect object destroys itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace MelmeRa.Effect
{
    public class EnemyDeathEffect : MonoBehaviour
    {
       [SerializeField]
        private GameObject m_spriteObj;

        [SerializeField]
        private float m_speed = 1.5f;

        // Use this for initialization
        private void Start()
        {
           StartCoroutine(_Run());
			
        }
		
        private IEnumerator _Run()
        {
            SpriteRenderer renderer = m_spriteObj.GetComponent<SpriteRenderer>();
		    
			float t = 0f;
			while( true )
			{
				// With m_speed 1.5 the effect finishes in about 0.67 seconds; at 60 frames per
				// second t grows by about 0.025 each frame.
				t += Time.deltaTime * m_speed;

				if( t > 1f )
				{
					// Clamping to 1 makes the last frame land exactly on full size and zero alpha
					// before the object is destroyed.
					t = 1f;

					//　拡大縮小
	       	        m_spriteObj.transform.localScale = Vector2.Lerp( new Vector2(0f, 0f), new Vector2(1.2f, 1.2f), t);
					// 不透明度
				    Color color = renderer.color;
				    color.a = Mathf.Lerp( 1f, 0f, t);
				    renderer.color = color;

					Destroy( gameObject );
					yield break;
				}

				//　拡大縮小
	       	    m_spriteObj.transform.localScale = Vector2.Lerp( new Vector2(0f, 0f), new Vector2(1.2f, 1.2f), t);
				// 不透明度
				Color color2 = renderer.color;
				color2.a = Mathf.Lerp( 1f, 0f, t);
				renderer.color = color2;

				yield return new WaitForEndOfFrame();
			}
        }
    }
}
