/*
 * Changes scenes behind a full-screen black image: it fades the image in, loads the scene
 * asynchronously, fades the image out, then hides it and runs an optional callback. The object
 * persists across loads, so its coroutine survives the scene it started in. m_isLoading blocks any
 * new request until the current one finishes; requests made meanwhile are dropped, not queued.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace MelmeRa.Manager
{

    public class BridavoSceneManager : SingletonMonoBehaviour<BridavoSceneManager>
    {
        bool m_isLoading = false;

        [SerializeField]
        private Image m_blackImage;

        [SerializeField]
        private float m_time = 0.5f;

        protected override void Awake()
        {
            if ( !CheckInstance() )
            {
                Destroy( this.gameObject );
                return;
            }

            DontDestroyOnLoad( this.gameObject );
        }

        // Use this for initialization
        void Start()
        {
            m_blackImage.gameObject.SetActive ( false );
			DontDestroyOnLoad( this.gameObject );
        }

        public void LoadScene ( string sceneName )
        {
            if ( m_isLoading )
            {
                return;
            }

            StartCoroutine ( _Load ( sceneName, null ) );
        }

        public void LoadScene ( string sceneName, UnityAction call )
        {
            if ( m_isLoading )
            {
                return;
            }

            StartCoroutine ( _Load ( sceneName,  call ) );
        }


        IEnumerator _Load ( string sceneName, UnityAction call )
        {
            m_blackImage.gameObject.SetActive ( true );
            // StartCoroutine runs this body up to its first yield at once, so the flag is already
            // set when LoadScene returns.
            m_isLoading = true;

            yield return StartCoroutine ( BlackOut(m_time) );
            yield return SceneManager.LoadSceneAsync(sceneName);
            yield return StartCoroutine ( BlackIn(m_time) );

            m_isLoading = false;
            m_blackImage.gameObject.SetActive ( false );

            if ( call != null )
            {
                // The callback runs after the black image is hidden and the new scene is visible.
                call.Invoke ();
            }
        }

        IEnumerator BlackIn ( float time )
        {
            float t = 0f;

            while ( t < 1f )
            {
                t += Time.deltaTime/time;

                if ( t > 1f )
                {
                    t = 1f;
                }

                Color c = m_blackImage.color;
                c.a = Mathf.Lerp ( 1f, 0f, t );
                m_blackImage.color = c;

                yield return new WaitForEndOfFrame();
            }
        }

        IEnumerator BlackOut ( float time )
        {
            float t = 0f;

            while ( t < 1f )
            {
                // With m_time at 0.5, each frame adds twice deltaTime, so the fade lasts about
                // half a second; clamping makes the last frame exactly opaque.
                t += Time.deltaTime/time;

                if ( t > 1f )
                {
                    t = 1f;
                }

                Color c = m_blackImage.color;
                c.a = Mathf.Lerp ( 0f, 1f, t );
                m_blackImage.color = c;

                yield return new WaitForEndOfFrame();
            }
        }
    }
}
