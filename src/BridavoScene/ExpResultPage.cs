/*
 * Shows the outcome of an experience run. ExpPage calls Init with the character and grade, fills
 * the before and after columns with SetOldStatus and SetStatus, and assigns onClickCallback.
 * OnClick invokes that callback and then destroys the page.
 */
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.BridavoUI;
using MelmeRa.THStrike;

namespace MelmeRa.BridavoScene
{
    public class ExpResultPage : PageBase {
        [SerializeField]
        private Sprite m_successNormal;
        [SerializeField]
        private Sprite m_successSuper;
        [SerializeField]
        private Sprite m_successUltra;
        [SerializeField]
        private Image m_successImage;
        [SerializeField]
        private Image m_characterImageA;
        [SerializeField]
        private Image m_characterImageB;
        [SerializeField]
        private StatusText m_level;
        [SerializeField]
        private StatusText m_life;
        [SerializeField]
        private StatusText m_attack;
        [SerializeField]
        private StatusText m_speed;

        /// <summary>
        /// One before and after pair of labels, serializable so each row can be wired in the
        /// inspector.
        /// </summary>
        [System.Serializable]
        public class StatusText {
            public Text m_oldValue;
            public Text m_newValue;
        }

        public delegate void OnClickCallback();
        public OnClickCallback onClickCallback { get; set; }

        /// <summary>
        /// Speed uses a fixed two-decimal format, e.g. 1.5 shows as 1.50.
        /// </summary>
        public void SetOldStatus(int level, int life, int attack, float speed) {
            m_level.m_oldValue.text = level.ToString();
            m_life.m_oldValue.text = life.ToString();
            m_attack.m_oldValue.text = attack.ToString();
            m_speed.m_oldValue.text = speed.ToString("0.00");
        }

        public void SetStatus(int level, int life, int attack, float speed) {
            m_level.m_newValue.text = level.ToString();
            m_life.m_newValue.text = life.ToString();
            m_attack.m_newValue.text = attack.ToString();
            m_speed.m_newValue.text = speed.ToString("0.00");
        }

        public void Init(int charaID, int exp, SuccessType type) {
            // Loads a prefab named by the character ID, copies its Image sprite to both portraits
            // and destroys the temporary instance; if nothing loads, the portraits keep their
            // current sprites.
            GameObject prefab = Resources.Load<GameObject>("Prefab/Image/CharacterImage/" + charaID);
            if (prefab != null) {
                GameObject imageObject = Instantiate(prefab);
                m_characterImageA.sprite = imageObject.GetComponent<Image>().sprite;
                m_characterImageB.sprite = m_characterImageA.sprite;
                Destroy(imageObject);
            }
            // A value outside the three grades leaves the grade image unchanged.
            switch (type) {
                case SuccessType.Normal:
                    m_successImage.sprite = m_successNormal;
                    break;
                case SuccessType.Super:
                    m_successImage.sprite = m_successSuper;
                    break;
                case SuccessType.Ultra:
                    m_successImage.sprite = m_successUltra;
                    break;
            }
        }

        public void OnClick() {
            // The callback runs before Destroy, so it can refresh the calling page while this one
            // still exists.
            if (onClickCallback != null) {
                onClickCallback();
            }
            Destroy(gameObject);
        }
    }
}
