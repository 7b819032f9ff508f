/*
 * Each frame, maps this UI object's screen position through the main camera into world space and
 * shows x and y with two decimals.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
    public class EditCursor : MonoBehaviour
    {
        [SerializeField]
        private Text m_posX;
        [SerializeField]
        private Text m_posY;

        void Start()
        {
        }

        // Update is called once per frame
        void Update()
        {
            Vector2 pos = Camera.main.ScreenToWorldPoint(transform.position);
            m_posX.text = "x=" + pos.x.ToString("0.00");
            m_posY.text = "y=" + pos.y.ToString("0.00");
        }
    }
}
