/*
 * Lets the player set BGM and SE volume with two sliders, keeping MasterDB and the AudioMixer in
 * step. Start loads the saved volumes into the sliders. Each slider handler stores the new value
 * and sets the mixer level. The settings are saved when the page is destroyed, unless the app is
 * quitting.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using MelmeRa.Manager;

namespace MelmeRa.BridavoScene
{
    /// <summary>
    /// サウンドに関する設定を操作できるページクラス
    /// </summary>
    public class SoundPage : PageBase
    {
        private bool m_isAppQuit = false;
        private MasterDB m_masterDB;
        [SerializeField]private AudioMixer m_audioMix;
        [SerializeField]private Slider m_bgmSlider;
        [SerializeField]private Slider m_seSlider;
        [SerializeField]private AudioSource m_testSound;

        void OnApplicationQuit()
        {
            m_isAppQuit = true;
        }

        void OnDestroy()
        {
            // OnApplicationQuit runs before objects are destroyed on quit, so the flag is already
            // set and no save happens during shutdown.
            if (m_isAppQuit == false)
            {
                SingletonMonoBehaviour<MasterDB>.Instance.Save();
            }
        }

        protected override void Start()
        {
            base.Start();

            // Set before the sliders are assigned, so a change handler fired by those assignments
            // finds it ready.
            m_masterDB = SingletonMonoBehaviour<MasterDB>.Instance;
            m_bgmSlider.value = m_masterDB.GetBGMVolume();
            m_seSlider.value = m_masterDB.GetSEVolume();
        }

        /// <summary>
        /// Mixerのグループの名前を指定し、音量の大きさを設定
        /// </summary>
        public void OnValueChange_BGM()
        {
            m_masterDB.SetBGMVolume(m_bgmSlider.value);
            // The slider value maps linearly to the mixer level: 0 gives -80 dB, 0.5 gives -40 dB
            // and 1 gives 0 dB. Mathf.Lerp clamps values outside 0 to 1.
            m_audioMix.SetFloat("BGMVol", Mathf.Lerp(-80f, 0f, m_bgmSlider.value));
        }

        /// <summary>
        /// Mixerのグループの名前を指定し、音量の大きさを設定
        /// </summary>
        public void OnValueChange_SE()
        {
            m_masterDB.SetSEVolume(m_seSlider.value);
            m_audioMix.SetFloat("SEVol", Mathf.Lerp(-80f, 0f, m_seSlider.value));
            // Plays a test sound on every change so the new SE level can be heard.
            m_testSound.Play();
        }
    }
}
