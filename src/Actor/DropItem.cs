/*
 * Animates a dropped item and counts how many currently exist. Run first spins the item and lifts
 * it for about a second, then moves it in a straight line over another second to a point derived
 * from the camera, and finally destroys it. Start and OnDestroy keep the shared static count in
 * step.
 */
using UnityEngine;
using System.Collections;
using MelmeRa.THStrike;

namespace MelmeRa.Actor
{
    /// <summary>
    /// アイテムドロップ物
    /// </summary>
    public class DropItem : MonoBehaviour
    {
        [SerializeField]
        private ItemType        m_itemType;     //!< アイテムタイプ

        [SerializeField]
        private int             m_itemID;       //!< アイテムID

        [SerializeField]
        private int             m_dropCount = 1;    //!< ドロップ個数


        /// <summary>
        /// Shared by all instances; raised in Start and lowered in OnDestroy.
        /// </summary>
        private static int      s_count = 0;        //!< 生成数

        public static int       count { get { return s_count; } } //!< 生成数
        public ItemType         itemType { get { return m_itemType; } set { m_itemType = value; } }
        public int              itemID { get { return m_itemID; } set { m_itemID = value; } }
        public int              dropCount { get { return m_dropCount; } set { m_dropCount = value; } }

        /// <summary>
        /// 開始処理
        /// </summary>
        private void Start()
        {
            s_count++;
            StartCoroutine(Run());
        }

        /// <summary>
        /// 削除時処理
        /// </summary>
        private void OnDestroy()
        {
            s_count--;
        }

        /// <summary>
        /// 移動演出
        /// </summary>
        private IEnumerator Run()
        {
            float t = 0.0f;

            t = 0.0f;
            // The upward speed starts at 2 and falls by 2 per second, so over the first second the
            // item rises about one unit while spinning 1000 degrees per second.
            float upPower = 2.0f;
            while(t < 1.0f)
            {
                if(t > 1.0f)
                {
                    t = 1.0f;
                }
                t += Time.deltaTime;
                transform.Rotate(0, 0, 1000 * Time.deltaTime);
                Vector2 pos = transform.position;
                pos.y += upPower * Time.deltaTime;
                upPower -= Time.deltaTime * 2;
                transform.position = pos;
                yield return new WaitForEndOfFrame();
            }
            transform.rotation = Quaternion.Euler(0, 0, 0);

            t = 0.0f;
            Vector2 startPos = transform.position;
            // The target is the negated world position of the screen's top-centre point.
            Vector2 endPos = -Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2.0f, Screen.height * 1, 0));
            while (t < 1.0f)
            {
                // Dividing by 1.0 makes this flight last one second.
                t += Time.deltaTime / 1.0f;
                if (t > 1.0f)
                {
                    t = 1.0f;
                }
                transform.position = Vector2.Lerp(startPos, endPos, t);
                yield return new WaitForEndOfFrame();
            }
            // Destroying the item triggers OnDestroy, which lowers the shared count.
            Destroy(gameObject);
            yield break;
        }
    }
}
