/*
 * Computes stage-clear rewards in Start from the results GameMaster holds. Drop items, the
 * remaining life score and the speed-clear turn are turned into coins, gold and experience. These
 * are written to MasterDB along with clear counts, best hit and damage records and the quest clear
 * flag, and shown on the result labels. Every player character then gets experience and the data
 * is saved once. Start also changes GameMaster's drop counts, clears its drop list and resets its
 * kill count. OnOkButtonClick loads Main and reactivates MainScene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MelmeRa.THStrike;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;
using MelmeRa.Actor;

namespace MelmeRa.BridavoScene
{
  public class GameScoreScene : MonoBehaviour
  {
    /// <summary>
    /// Both constants are the full reward at lifePoint 100. The reward scales linearly with
    /// lifePoint/100 before clamping.
    /// </summary>
    public const int RANK_EXP = 10000; // 経験値算出定数
    public const int COIN_COUNT = 100000;
    [SerializeField]
    Text m_clearTime;

    [SerializeField]
    Text m_getGoldCointCount;

    [SerializeField]
    Text m_getCoinCount;

    [SerializeField]
    Text m_speedClearGoldCoinCount;

    [SerializeField]
    Text m_rankExp;

    [Space()]
    [SerializeField]
    Transform m_itemBoxParent;

    [SerializeField]
    GameObject m_itemTemp;
	// Use this for initialization
	void Start ()
    {
      // スコア計算
      GameMaster gm = SingletonMonoBehaviour<GameMaster>.Instance;
      MasterDB db = SingletonMonoBehaviour<MasterDB>.Instance;

      int playerLuck = gm.playerLuck;
      int coinCount = 0;
      int gcoinCount = 0;
      int scCoinCount = 0;
      List<DropItem> dropItems = gm.dropItems;
      foreach (DropItem item in dropItems)
      {
        // At luck 99 or above, 30% of the count is always added, clamped to 1–1000, plus a 50%
        // chance of 2 more. Example: 5 becomes 6, then 8 on a hit. Below 99, a
        // CalcProbability(playerLuck, 100) roll adds 30% with a minimum of 0, so a count of 3
        // gains nothing because (int)0.9 is 0.
        if (playerLuck >= 99)
        {
          item.dropCount += Mathf.Clamp((int)(item.dropCount * 0.3f), 1, 1000);
          if( GameMath.CalcProbability(50, 100) )
          {
            item.dropCount += 2;
          }
        }
        else if (GameMath.CalcProbability(playerLuck, 100))
        {
          item.dropCount += Mathf.Clamp((int)(item.dropCount * 0.3f), 0, 1000);
        }

        // CopperCoin and Score both give 1000 coins per drop, and GoldCoin gives one gold each.
        // Item drops are stored in the DB and shown as a clone of m_itemTemp, whose sprite is
        // loaded from Resources by item ID.
        switch (item.itemType)
        {
          case ItemType.CopperCoin:
            coinCount += (item.dropCount * 1000);
            break;

          case ItemType.GoldCoin:
            gcoinCount += item.dropCount;
            break;

          case ItemType.Item:
            db.AddItem(item.itemID, item.dropCount);

            GameObject temp = GameObject.Instantiate(m_itemTemp, m_itemBoxParent, false);
            temp.SetActive(true);
            Image image = temp.transform.Find("Image").GetComponent<Image>();
            Text text = temp.transform.Find("Count").GetComponent<Text>();
            Sprite sprite = Resources.Load<GameObject>("Prefab/Image/Item/" + item.itemID.ToString()).GetComponent<Image>().sprite;
            image.sprite = sprite;
            text.text = "x" + item.dropCount.ToString();
            break;
          case ItemType.Score:
            coinCount += (item.dropCount * 1000);
            break;
        }
      }
      int lifePoint = gm.stageScore;
      int coinrate = 1;
      // The speed-clear gold is doubled while speed-clear turns are still left over. TurnEnd
      // counts these down each turn a boss exists.
      if (gm.speedClearTurnCount > 0)
      {
        coinrate = 2;
      }
      //スピードクリア
      if (lifePoint >= 100)
      {
        if (gm.levelData.speedClearTurn <= 20) scCoinCount += 10 * coinrate;
        else if (gm.levelData.speedClearTurn <= 30) scCoinCount += 5 * coinrate;
        else scCoinCount += 1 * coinrate;
      }
      else if (lifePoint >= 90)
      {
        if (gm.levelData.speedClearTurn <= 15) scCoinCount += 8 * coinrate;
        else if (gm.levelData.speedClearTurn <= 20) scCoinCount += 3 * coinrate;
        else scCoinCount += 1 * coinrate;
      }
      else if (lifePoint >= 80)
      {
        if (gm.levelData.speedClearTurn <= 12) scCoinCount += 5 * coinrate;
        else if (gm.levelData.speedClearTurn <= 20) scCoinCount += 2 * coinrate;
        else scCoinCount += 1 * coinrate;
      }
      else if (lifePoint >= 50)
      {
        if (gm.levelData.speedClearTurn <= 12) scCoinCount += 3 * coinrate;
        else if (gm.levelData.speedClearTurn <= 20) scCoinCount += 1 * coinrate;
      }

      //経験値取得量
      int rankExpCount = (int)Mathf.Clamp(RANK_EXP * (lifePoint / 100f),100, 100000);
      m_rankExp.text = "獲得経験値 " + rankExpCount.ToString() ;

      //コイン取得量
      coinCount += (int)Mathf.Clamp(COIN_COUNT * (lifePoint / 100f), 500, 1000000);

      db.AddCoin(coinCount);
      db.AddGCoin(gcoinCount + scCoinCount);
      db.UserRankUp(rankExpCount);

      m_getCoinCount.text = coinCount.ToString() + " コイン";
      m_getGoldCointCount.text = gcoinCount.ToString() + " ゴールド";
      m_speedClearGoldCoinCount.text = scCoinCount.ToString() + " ゴールド";

      // The elapsed time is truncated to whole seconds and shown as hh:mm:ss. For example, 3725
      // seconds shows as 01:02:05.
      int clearTime = (int)(gm.gameClearTime - gm.gameStartTime);
      m_clearTime.text = string.Format("{0:00}:{1:00}:{2:00}", (clearTime / 60) / 60, (clearTime / 60) % 60, clearTime % 60);

      // The clear count for the level's difficulty goes up by one.
      int difficultyClearCount = db.GetClearCount((Difficulty)gm.levelData.difficulty) + 1;

      db.SetClearCount((Difficulty)gm.levelData.difficulty, difficultyClearCount);

      db.UpdateMaxHitCount(gm.maxHitCharacterID, gm.maxHitCount);
      db.UpdateMaxDamageCount(gm.maxDamageCharacterID, gm.maxDamageCount);

      // ゲームマスターの情報リセット
      gm.enemyKillCount = 0;
      gm.dropItems.Clear();

      // クエストクリアフラグにフラグを立てる
      db.SetQuestClearFlag(gm.levelData.GUID, clearTime, true); 

      // プレイヤーキャラクターすべてに経験値を与える
      foreach (Ball ball in Ball.ballList)
      {
        CharacterData playerChara = db.GetBoxCharacter(ball.GUID);
        LevelUp(playerChara, (int)(lifePoint / 100f * 20000));
      }

      db.Save();
    }

    public void OnOkButtonClick()
    {
      MelmeRa.Manager.BridavoSceneManager mgr = SingletonMonoBehaviour<MelmeRa.Manager.BridavoSceneManager>.Instance;
      
      mgr.LoadScene("Main", () =>
      {
        SingletonMonoBehaviour<MelmeRa.BridavoScene.MainScene>.Instance.gameObject.SetActive(true);
      });
    }

    /// <summary>
    /// Ref arguments must be definitely assigned, hence the starting values of 1 and 0. MasterDB's
    /// results are then copied onto the in-memory CharacterData.
    /// </summary>
    private void LevelUp(CharacterData target, int exp)
    {
      int newLevel = 1;
      int lessExp = 0;
      SingletonMonoBehaviour<MasterDB>.Instance.LevelUp(target.GUID, exp, ref newLevel, ref lessExp);

      target.level = newLevel;      
      target.exp = lessExp;
    }
  }
}
