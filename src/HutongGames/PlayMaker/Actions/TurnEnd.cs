/*
 * Runs as a PlayMaker action at the end of each turn. It updates ailments on every ball and active
 * enemy and resets the hit counter. After one second it clears the damage count, refreshes the
 * life gauges, removes damage counters, spawns the next-turn prefab under the game UI and rolls a
 * random item spawn. After another second it counts down the speed-clear turns while a boss
 * exists, then calls Finish.
 */
using HutongGames.PlayMaker;
using System.Collections;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
  [ActionCategory("MelmeRa")]
  public class TurnEnd : FsmStateAction
  {
    public FsmGameObject m_nextTurnPrefab;

    public TurnEnd()
    {
    }

    public override void OnEnter()
    {
      // Finish is called only at the end of the coroutine, so the state stays in this action until
      // all the turn-end steps are done.
      this.StartCoroutine(this._Update());
    }

    private IEnumerator _Update()
    {
      MelmeRa.GameMaster gm = SingletonMonoBehaviour<MelmeRa.GameMaster>.Instance;
      MelmeRa.LevelFileData levelData = gm.levelData;

      foreach( MelmeRa.Actor.Ball ball in MelmeRa.Actor.Ball.ballList )
      {
        ball.AilmentUpdate();
      }

      var enemys =SingletonMonoBehaviour<MelmeRa.Manager.EnemyManager>.Instance.GetEnemys(true);

      foreach(MelmeRa.Actor.Enemy enemy in enemys)
      {
        enemy.AilmentUpdate();
      }
      MelmeRa.BridavoUI.HitCounter.ResetCount();

      yield return new WaitForSeconds(1.0f);

      gm.damageCount = 0;

      LifeGageUpdate();

      MelmeRa.BridavoUI.DamageCounter.DestroyAll();
      SingletonMonoBehaviour<MelmeRa.BridavoUI.GameUI>.Instance.playerLifeGage.DamageGageUpdate();
      GameObject.Instantiate(this.m_nextTurnPrefab.Value, SingletonMonoBehaviour<MelmeRa.BridavoUI.GameUI>.Instance.ui.transform, false);

      MelmeRa.Actor.CharacterBase playerLife = MelmeRa.Actor.Ball.ballList[0].playerDamageTarget;

      int itemSpawnProb = 20;

      // The chance is 50 when the first ball's damage target is at or below half of maxLifes[0],
      // otherwise 20, plus luck/4 by integer division. For example, luck 30 at low life gives 57.
      if( playerLife.life <= playerLife.maxLifes[0] / 2.0f )
      {
        itemSpawnProb = 50 + MelmeRa.Actor.Ball.ballList[0].luck / 4;
      }
      else
      {
        itemSpawnProb = 20 + MelmeRa.Actor.Ball.ballList[0].luck / 4;
      }

      SingletonMonoBehaviour<MelmeRa.Manager.ItemManager>.Instance.RandomSpawn(itemSpawnProb);

      yield return new WaitForSeconds(1.0f);

      // The countdown runs only while a boss exists. At 0 the count is held at 0 and the UI shows
      // "--", and GameScoreScene no longer doubles the speed-clear gold.
      if( SingletonMonoBehaviour<MelmeRa.Manager.EnemyManager>.Instance.boss != null )
      {
        gm.speedClearTurnCount--;
        if( gm.speedClearTurnCount <= 0 )
        {
          gm.speedClearTurnCount = 0;
          SingletonMonoBehaviour<MelmeRa.BridavoUI.GameUI>.Instance.speedClearCount = "--";
        }
        else
        {
          SingletonMonoBehaviour<MelmeRa.BridavoUI.GameUI>.Instance.speedClearCount = gm.speedClearTurnCount.ToString();
        }
      }

      Finish();

      yield break;

    }

    private void LifeGageUpdate()
    {
      var enemys = SingletonMonoBehaviour<MelmeRa.Manager.EnemyManager>.Instance.GetEnemys(true);

      foreach( MelmeRa.Actor.Enemy enemy in enemys )
      {
        // Null entries are skipped. A missing or destroyed gauge tests false through Unity's bool
        // conversion.
        if( enemy == null )
        {
          continue;
        }
        if( enemy.lifeGage )
        {
          enemy.lifeGage.DamageGageUpdate();
        }
      }
      // The boss's gauge is refreshed separately from the enemy list loop.
      if( SingletonMonoBehaviour<MelmeRa.Manager.EnemyManager>.Instance.boss != null )
      {
        if( SingletonMonoBehaviour<MelmeRa.Manager.EnemyManager>.Instance.boss.lifeGage )
        {
          SingletonMonoBehaviour<MelmeRa.Manager.EnemyManager>.Instance.boss.lifeGage.DamageGageUpdate();
        }
      }
    }
  }
}
