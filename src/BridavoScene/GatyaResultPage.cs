/*
 * Shows the characters from one gacha session as icons. GatyaPage calls Add once for each result.
 * Clicking an icon opens a character view, and the button closes the page.
 */
using UnityEngine;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.THStrike;
using MelmeRa.BridavoScene;

namespace MelmeRa.BridavoScene
{
    public class GatyaResultPage : PageBase
    {
        [SerializeField]
        Transform       m_parent;
        [SerializeField]
        GameObject      m_iconPrefab;
        [SerializeField]
        GameObject      m_charaViewPrefab;

        public void OnButtonClick()
        {
            Destroy(gameObject);
        }

        public void Add(CharacterData charaData)
        {
            GameObject icon = Instantiate(m_iconPrefab);
            var cell = icon.GetComponent<CharacterCell>();
            cell.data = charaData;
            cell.UpdateIcon();
            // Each cell's click opens a new CharacterView loaded from that cell.
            cell.onClick = OnClick;
            
            icon.transform.SetParent(m_parent, false);
        }

        private void OnClick(CharacterCell icon)
        {
            GameObject charaView = Instantiate(m_charaViewPrefab);
            var view = charaView.GetComponent<CharacterView>();
            view.LoadCharacter(icon);
        }
    }
}
