/*
 * Shows the shared CharacterBox and routes its callbacks to this page. Clicking an icon opens a
 * CharacterView built from that cell, and the box's return button leads to OnReturnPage.
 */
using UnityEngine;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;

namespace MelmeRa.BridavoScene
{
  public class CharacterBoxPage : PageBase
  {
    private CharacterBox m_charaBox;

    [SerializeField]
    private GameObject m_characterViewPrefab;

    protected override void Start()
    {
      base.Start();
      m_charaBox = CharacterBox.Instance;
      // These assignments replace any callbacks a previously opened page left on the shared
      // singleton box.
      m_charaBox.onClickIconCallback = OnClickIcon;
      m_charaBox.onReturnCallback = OnReturnPage;

      m_charaBox.VisibleCharacterBox(true);
    }

    void OnDestroy()
    {
      m_charaBox.HideIfOwnedBy(this);
    }

    public void OnClickIcon(CharacterCell cell)
    {
      // Each click creates a new view instance, and the view is handed the box so it can work with
      // it.
      GameObject characterView = GameObject.Instantiate(m_characterViewPrefab);
      CharacterView info = characterView.GetComponent<CharacterView>();
      info.LoadCharacter(cell);
      info.characterBox = m_charaBox;
    }
  }

}
