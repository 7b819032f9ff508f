/*
 * Spawns m_effectPrefab at the world point of each touch that begins this frame, or of a left
 * click when no touch is present. Each effect is destroyed after m_destroyTime seconds.
 */
using UnityEngine;

namespace MelmeRa.BridavoUI
{

    public class TouchParticle : MonoBehaviour
    {
        [SerializeField]
        private GameObject      m_effectPrefab;
        [SerializeField]
        private float           m_destroyTime = 1f;

        private void Start()
        {
        }

        private void Update()
        {
            { 
                int touchCount = Input.touchCount;
                for (int i = 0; i < touchCount; ++i)
                {
                    Touch t = Input.GetTouch(i);
                    if (t.phase == TouchPhase.Began)
                    {
                        // Each touch that begins in the same frame spawns its own effect. The
                        // screen position widens to z 0 before ScreenToWorldPoint.
                        GameObject obj = Instantiate(m_effectPrefab, Camera.main.ScreenToWorldPoint(t.position), Quaternion.identity);
                        Destroy(obj, m_destroyTime);
                    }
                }
            }

            {
                // The left-click check is skipped while touches are present, so platforms that also
                // report a touch as mouse button 0 spawn one effect.
                if (Input.touchCount == 0 && Input.GetMouseButtonDown(0))
                {
                    GameObject obj = Instantiate(m_effectPrefab, Camera.main.ScreenToWorldPoint(Input.mousePosition), Quaternion.identity);
                    Destroy(obj, m_destroyTime);

                }
            }
        }
    }
}
