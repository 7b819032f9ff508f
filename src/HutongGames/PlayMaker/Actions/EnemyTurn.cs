/*
 * Runs the enemies' phase of a turn as a PlayMaker action. Each active enemy starts its TurnUpdate
 * coroutine 0.2 s after the previous one, so the turns overlap but are staggered. Once all of them
 * have ended, a second staggered pass runs MedicalUpdate in the same way. The action then waits
 * until the static Bullet.bulletCount reaches zero, refreshes the damage display of every life
 * gauge, including the boss's, and finishes.
 */
using MelmeRa.Actor;
using MelmeRa.Manager;
using HutongGames.PlayMaker;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    /// <summary>
    /// 敵行動
    /// </summary>
    [ActionCategory("MelmeRa")]
    public class EnemyTurn : FsmStateAction
    {
        public override void OnEnter()
        {
            StartCoroutine(_Update());
        }


        private IEnumerator _Update()
        {
            List<Coroutine> enemyTurnList = new List<Coroutine>();
            // One list serves both passes, and activeSelf is checked again in the second pass, so
            // an enemy deactivated during its turn skips MedicalUpdate.
            List<Enemy> enemys = EnemyManager.Instance.GetEnemys(true);
            foreach (Enemy enemy in enemys)
            {
                if (enemy == null)
                    continue;

                if (enemy.gameObject.activeSelf)
                {
                    enemyTurnList.Add(StartCoroutine(enemy.TurnUpdate()));
                    yield return new WaitForSeconds(0.2f);
                }
            }
            // Yielding a stored Coroutine waits until it ends, and one that has already ended
            // returns at once, so this loop lasts as long as the slowest turn still running.
            foreach (Coroutine coroutine in enemyTurnList)
            {
                yield return coroutine;
            }
            // Emptying the list lets it collect the second pass's coroutines.
            enemyTurnList.Clear();

            foreach (Enemy enemy in enemys)
            {
                if (enemy == null)
                    continue;

                if (enemy.gameObject.activeSelf)
                {
                    enemyTurnList.Add(StartCoroutine(enemy.MedicalUpdate()));
                    yield return new WaitForSeconds(0.2f);
                }
            }
            foreach (Coroutine coroutine in enemyTurnList)
            {
                yield return coroutine;
            }

            // The gauges are refreshed only after the bullet count falls to zero, which is checked
            // once per frame.
            yield return WaitForBulletCountZero();

            LifeGageUpdate();

            Finish();
            yield break;
        }


        IEnumerator WaitForBulletCountZero()
        {
            // While bulletCount stays above zero this loop keeps waiting and the action does not
            // finish.
            while(Bullet.bulletCount > 0)
            {
                yield return new WaitForEndOfFrame();
            }
            yield break;
        }


        void LifeGageUpdate()
        {
            List<Enemy> enemys = EnemyManager.Instance.GetEnemys(true);
            foreach(Enemy enemy in enemys)
            {
                if (enemy == null)
                    continue;
                if (enemy.lifeGage)
                    enemy.lifeGage.DamageGageUpdate();
            }
            if (EnemyManager.Instance.boss != null && EnemyManager.Instance.boss.lifeGage)
                EnemyManager.Instance.boss.lifeGage.DamageGageUpdate();
        }
    }
}
