/*
 * Lets the player select up to 10 unlocked characters in the shared CharacterBox and sell them for
 * coins. OnOkButtonClick first refuses a sale that would leave fewer than 4 characters in the box.
 * It warns when any selected "Character"-tagged entry is rank 4 or higher, and then hands off to
 * Sale. Sale asks for confirmation, removes each unlocked selected character from the team and the
 * box, and sums a rank-based price. Characters tagged "Money" are priced from a separate, higher
 * table. It then credits the total, reports it in a dialog and saves.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using UnityEngine.Events;
using System;

namespace MelmeRa.BridavoScene
{
  public class CharacterBuyPage : PageBase
  {
    /// <summary>
    /// Sale price by rank for every entry whose Tag is not "Money". A rank outside 1–6 matches no
    /// case and adds nothing.
    /// </summary>
    public const int CHARACTER_RANK1_PRICE = 100;
    public const int CHARACTER_RANK2_PRICE = 1000;
    public const int CHARACTER_RANK3_PRICE = 2500;
    public const int CHARACTER_RANK4_PRICE = 5000;
    public const int CHARACTER_RANK5_PRICE = 8000;
    public const int CHARACTER_RANK6_PRICE = 10000;

    /// <summary>
    /// Sale price by rank for entries whose table Tag is "Money".
    /// </summary>
    public const int MONEY_CHARACTER_RANK1_PRICE = 500;
    public const int MONEY_CHARACTER_RANK2_PRICE = 2000;
    public const int MONEY_CHARACTER_RANK3_PRICE = 5000;
    public const int MONEY_CHARACTER_RANK4_PRICE = 10000;
    public const int MONEY_CHARACTER_RANK5_PRICE = 100000;
    public const int MONEY_CHARACTER_RANK6_PRICE = 1000000;

    /// <summary>
    /// MAX_SELECT_COUNT caps how many cells can be selected. BOX_MIN_COUNT is the fewest characters
    /// the box must still hold after a sale.
    /// </summary>
    private const int MAX_SELECT_COUNT = 10;
    private const int BOX_MIN_COUNT = 4;

    private const int RANK_1 = 1;
    private const int RANK_2 = 2;
    private const int RANK_3 = 3;
    private const int RANK_4 = 4;
    private const int RANK_5 = 5;
    private const int RANK_6 = 6;

    private CharacterBox m_charaBox;

    [SerializeField]
    GameObject m_characterViewPrefab;

    [SerializeField]
    GameObject m_dialogPrefab;

    protected override void Start()
    {
      base.Start();
      m_charaBox = CharacterBox.Instance;
      // A plain click toggles selection, while the stay callback opens the detail view.
      m_charaBox.onClickIconCallback = OnClickIcon;
      m_charaBox.onReturnCallback = OnReturnPage;
      m_charaBox.onClickIconStayCallback = OnClickIconStay;
      m_charaBox.VisibleCharacterBox(true);
    }

    void OnDestroy()
    {
      m_charaBox.HideIfOwnedBy(this);
    }

    public void OnClickIcon(CharacterCell cell)
    {
      // ロック状態のキャラクターは選択することが出来ない
      if (cell.data.lockFlag)
      {
        cell.selected = false;
        return;
      }

      // 売却の候補選択できるキャラクターは最大10人
      if (m_charaBox.GetSelectList().Count >= MAX_SELECT_COUNT)
      {
        if (cell.selected)
        {
          cell.selected = !cell.selected;
        }
        return;
      }

      cell.selected = !cell.selected;
    }

    public void OnClickIconStay(CharacterCell cell)
    {
      GameObject characterView = GameObject.Instantiate(m_characterViewPrefab);
      CharacterView info = characterView.GetComponent<CharacterView>();
      info.LoadCharacter(cell);
      info.characterBox = m_charaBox;
    }

    public void OnOkButtonClick()
    {
      TextManager textMgr = TextManager.Instance;
      MasterDB masterDB = SingletonMonoBehaviour<MasterDB>.Instance;
      List<CharacterCell> selectList = m_charaBox.GetSelectList();
      int rank = 0;
      
      if( selectList.Count == 0 )
      {
        return;
      }

      // Example: with 6 characters in the box and 3 selected, 6 - 3 = 3 is below 4, so an error
      // dialog is shown and nothing is sold.
      if (masterDB.GetBoxCharacterCount() - selectList.Count < BOX_MIN_COUNT)
      {
        GameObject t = GameObject.Instantiate(m_dialogPrefab);
        DialogBox dlg = t.GetComponent<DialogBox>();
        dlg.caption = textMgr.GetText("Error");
        dlg.message = textMgr.GetText("DlgMessage2");
        dlg.leftButtonText = "OK";
        dlg.rightButtonEnable = false;
        return;
      }

      // Only "Character"-tagged entries feed the warning rank, so "Money" characters of any rank
      // never trigger the warning.
      foreach (CharacterCell cell in selectList)
      {
        CharacterTable table = masterDB.GetCharacter(cell.data.ID);
        if (table.Tag == "Character")
        {
          rank = Mathf.Max(rank, table.Rank);
        }
      }

      // At rank 4 or higher, Sale runs only if the left (OK) button is pressed. Sale then shows
      // its own confirmation, so a high-rank sale needs two confirmations.
      if (rank >= RANK_4)
      {
        GameObject t = GameObject.Instantiate(m_dialogPrefab);
        DialogBox dlg = t.GetComponent<DialogBox>();
        dlg.caption = textMgr.GetText("Warning");
        dlg.message = textMgr.GetText("DlgMessage3");
        dlg.leftButtonText = "OK";
        dlg.rightButtonText = "Cancel";
        dlg.onButtonClickCallback = () =>
        {
          if (dlg.isLeftButton)
          {
            Sale(selectList);
          }
        };
      }
      else
      {
        Sale(selectList);
      }
    }

    private void Sale(List<CharacterCell> selectList)
    {
      MasterDB masterDB = SingletonMonoBehaviour<MasterDB>.Instance;
      TextManager textMgr = TextManager.Instance;

      GameObject t = GameObject.Instantiate(m_dialogPrefab);
      DialogBox dlg = t.GetComponent<DialogBox>();
      dlg.caption = textMgr.GetText("Confirmation");
      dlg.message = textMgr.GetText("DlgMessage4");
      dlg.leftButtonText = "OK";
      dlg.rightButtonText = "Cancel";
      dlg.onButtonClickCallback = () =>
      {
        if (dlg.isLeftButton)
        {
          int money = 0;
          foreach (CharacterCell cell in selectList)
          {
            // Locked cells are neither removed nor paid for.
            if (cell.data.lockFlag)
            {
              continue;
            }
            CharacterTable table = masterDB.GetCharacter(cell.data.ID);

            // Each sold character is taken out of the team as well as deleted from the box by its
            // GUID.
            masterDB.RemoveTeam(cell.data);
            masterDB.DeleteBoxCharacter(cell.data.GUID);

            // Example: selling one "Money" rank-2 entry and two other rank-1 entries gives 2000 +
            // 100 + 100 = 2200.
            if (table.Tag == "Money")
            {
              switch (table.Rank)
              {
                case RANK_1:
                  money += MONEY_CHARACTER_RANK1_PRICE;
                  break;
                case RANK_2:
                  money += MONEY_CHARACTER_RANK2_PRICE;
                  break;
                case RANK_3:
                  money += MONEY_CHARACTER_RANK3_PRICE;
                  break;
                case RANK_4:
                  money += MONEY_CHARACTER_RANK4_PRICE;
                  break;
                case RANK_5:
                  money += MONEY_CHARACTER_RANK5_PRICE;
                  break;
                case RANK_6:
                  money += MONEY_CHARACTER_RANK6_PRICE;
                  break;
              }
            }
            else
            {
              switch (table.Rank)
              {
                case RANK_1:
                  money += CHARACTER_RANK1_PRICE;
                  break;
                case RANK_2:
                  money += CHARACTER_RANK2_PRICE;
                  break;
                case RANK_3:
                  money += CHARACTER_RANK3_PRICE;
                  break;
                case RANK_4:
                  money += CHARACTER_RANK4_PRICE;
                  break;
                case RANK_5:
                  money += CHARACTER_RANK5_PRICE;
                  break;
                case RANK_6:
                  money += CHARACTER_RANK6_PRICE;
                  break;
              }
            }
          }

          // The total is credited once, after the loop. It can be 0 if every selected cell was
          // locked.
          masterDB.AddCoin(money);

          GameObject t2 = GameObject.Instantiate(m_dialogPrefab);
          DialogBox dlg2 = t2.GetComponent<DialogBox>();
          dlg2.caption = textMgr.GetText("Confirmation");
          // The DlgMessage5 text receives the summed price as its {0} argument.
          dlg2.message = string.Format(textMgr.GetText("DlgMessage5"), money);
          dlg2.leftButtonText = "OK";
          dlg2.rightButtonEnable = false;

          // The selection is cleared and the box rebuilt before the coin label refresh and save,
          // so the deletions and the coin gain are stored together.
          m_charaBox.DeselectAll();
          m_charaBox.UpdateBox();
          SingletonMonoBehaviour<MainScene>.Instance.UpdateCoinCount();
          SingletonMonoBehaviour<MasterDB>.Instance.Save();
          SingletonMonoBehaviour<GameAudioManager>.Instance.saleSE.Play();
        }
      };


    }

    /// <summary>
    /// Clears the selection without selling anything.
    /// </summary>
    public void OnDeSelectButtonClick()
    {
      m_charaBox.DeselectAll();
    }
  }

}
