/*
 * Shows a turn count as a UI Text that follows a world-space Transform on screen and colours the
 * number by how few turns remain. Update projects target plus positionOffset through the main
 * camera each frame, so target must be set before the first Update runs. UpdateValue(int) changes
 * the text and colour at once. The coroutine overload shrinks the object to zero scale, swaps the
 * value, then grows it back to the scale it had when the coroutine started.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.BridavoUI
{
    [RequireComponent(typeof(Text))]
    public class TurnCounter : MonoBehaviour
    {
        /// <summary>
        /// Cached in Awake so the UpdateValue methods can use it even before Start has run.
        /// </summary>
        Text m_text = null;
        public Transform target { get; set; }       //追従ターゲット
        public Vector3 positionOffset { get; set; } //表示位置オフセット

        //---------------------------------
        // Behaviour methodes.
        //---------------------------------
        private void Awake()
        {
            this.m_text = GetComponent<Text>();
        }

        void Start()
        {

        }

        void Update()
        {
            //　ターゲットをWorld座標系に変換し、その座標にUIを表示
            transform.position = Camera.main.WorldToScreenPoint(target.position + positionOffset);
        }

        //---------------------------------
        // Public methodes.
        //---------------------------------
        public void UpdateValue(int value)
        {
            m_text.text = value.ToString();

            // Thresholds: 5 or more is white, 2 to 4 is pink (1, 0.5, 0.5), and 1 or less,
            // including 0 and negatives, is red. For example, 3 gives pink.
            if (value >= 5) // 通常
            {
                m_text.color = Color.white;
            }
            else if (value > 1) // 注意
            {
                m_text.color = new Color(1f,0.5f,0.5f,1f);
            }
            else // 危険
            {
                m_text.color = Color.red;
            }

        }

        /// <summary>
        /// Must be run with StartCoroutine. t grows by deltaTime times speed each frame, so speed 2
        /// takes about half a second per phase. The final pass clamps t to 1 so the scale lands
        /// exactly on zero. A speed of zero or less keeps t from passing 1, so the loop never ends.
        /// </summary>
        public IEnumerator UpdateValue(int value,float speed)
        {
            float t = 0;
            Vector3 scale = transform.localScale;

            while (true)
            {
                if (t > 1)
                {
                    t = 1f;
                    transform.localScale = Vector3.Lerp(scale, new Vector3(0f, 0f, 0f), t);
                    break;
                }
                t += Time.deltaTime * speed;
                transform.localScale = Vector3.Lerp(scale, new Vector3(0f, 0f, 0f), t);
                yield return new WaitForEndOfFrame();
            }

            // The value and colour change while the text is at zero scale, using the same
            // thresholds as UpdateValue(int).
            m_text.text = value.ToString();

                  if (value >= 5) // 通常
            {
                m_text.color = Color.white;
            }
            else if (value > 1) // 注意
            {
                m_text.color = new Color(1f, 0.5f, 0.5f, 1f);
            }
            else // 危険
            {
                m_text.color = Color.red;
            }

            // Resets t for the grow-back phase, which lerps from zero back to the saved scale.
            t = 0;

            while (true)
            {
                if (t > 1)
                {
                    t = 1f;
                    transform.localScale = Vector3.Lerp(new Vector3 (0f, 0f, 0f) ,scale, t);
                    break;
                }
                t += Time.deltaTime * speed;
                transform.localScale = Vector3.Lerp(new Vector3(0f, 0f, 0f), scale, t);
                yield return new WaitForEndOfFrame();
            }

            yield break;
        }

    }

}
