/*
 * Binds five toggles to the stage item flags in the LevelEditor's current levelData. Reload copies
 * the flags into the toggles, and each toggle handler writes its flag back. The data is reached
 * through the singleton on every access, so a replaced levelData is picked up on the next Reload.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MelmeRa.UserLevelEditor
{
    public class ItemEditor : SingletonMonoBehaviour<ItemEditor>
    {
        [SerializeField]
        private Toggle m_healingItem = null;
        [SerializeField]
        private Toggle m_speedUpIte = null;
        [SerializeField]
        private Toggle m_powerUpItem = null;
        [SerializeField]
        private Toggle m_bombCountDownItem = null;
        [SerializeField]
        private Toggle m_guideItem = null;

        void Start()
        {
            Reload();
        }

        public void Reload()
        {
            // Setting isOn raises a toggle's handler only when the value changes, and that handler
            // writes the same value back.
            m_healingItem.isOn          = SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.healingItem;
            m_speedUpIte.isOn           = SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.speedUpItem;
            m_powerUpItem.isOn          = SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.powerUpItem;
            m_bombCountDownItem.isOn    = SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.bombCountDownItem;
            m_guideItem.isOn            = SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.guideItem;
        }

        void OnEnable()
        {
            // Reloads each time the panel is shown again, so flags changed or loaded while it was
            // hidden appear. The check skips the reload when the LevelEditor instance is missing
            // or destroyed.
            if (SingletonMonoBehaviour<LevelEditor>.Instance) { Reload(); }
        }

        public void OnValueChange_HealingItem(bool value)
        {
            SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.healingItem = value;
        }

        public void OnValueChange_SpeedUpItem(bool value)
        {
            SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.speedUpItem = value;
        }

        public void OnValueChange_PowerUpItem(bool value)
        {
            SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.powerUpItem = value;
        }

        public void OnValueChange_BombCountDownItem(bool value)
        {
            SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.bombCountDownItem = value;
        }

        public void OnValueChange_GuideItem(bool value)
        {
            SingletonMonoBehaviour<LevelEditor>.Instance.levelData.stageItem.guideItem = value;
        }

    }
}
