/*
 * A PlayMaker action that decides, once each time its state is entered, whether the battle is won,
 * lost or has no enemies left. Entering starts a coroutine that tests the game-clear flag first,
 * then the player's life, then counts the enemies still in play. The win and no-enemy outcomes
 * both wait for EnemyManager's EscapeAll coroutine before firing their event. Every path calls
 * Finish, and when no case applies it finishes without sending any event.
 */
using MelmeRa.Actor;
using MelmeRa.Manager;
using HutongGames.PlayMaker;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    public class CheckGameOver : FsmStateAction
    {
        public FsmEvent m_WinEvent;
        public FsmEvent m_LoseEvent;
        public FsmEvent m_ZeroEnemysEvent;
        public MelmeRa.Actor.CharacterBase m_playerLife;

        public override void OnEnter()
        {
            StartCoroutine(_Update());
        }

        private IEnumerator _Update()
        {
            // Win is tested before loss, so a set clear flag wins even when the player's life has
            // also reached zero.
            if (WinCheck())
            {
                yield return StartCoroutine(EnemyManager.Instance.EscapeAll());
                Fsm.Event(m_WinEvent);
                Finish();
                yield break;
            }

            if (LooseCheck())
            {
                Fsm.Event(m_LoseEvent);
                Finish();
                yield break;
            }

            int enemyCount = 0;
            List<Enemy> enemys = EnemyManager.Instance.GetEnemys(true);
            foreach (Enemy enemy in enemys)
            {
                if (enemy == null)
                    continue;
                // Only enemies that are not static, have key set, have nonzero life and have not
                // escaped are counted; three such enemies, one of them at life 0, give a count of
                // 2.
                if (enemy.isStatic == false && enemy.key == true && enemy.life != 0 && enemy.isEscape == false)
                    ++enemyCount;
            }
            // The boss is counted apart from the enemy list, with the life and escape tests but no
            // static or key test.
            if (EnemyManager.Instance.boss != null && EnemyManager.Instance.boss.life != 0 && EnemyManager.Instance.boss.isEscape == false)
                ++enemyCount;

            if (enemyCount == 0)
            {
                yield return StartCoroutine(EnemyManager.Instance.EscapeAll());
                Fsm.Event(m_ZeroEnemysEvent);
            }

            Finish();
            yield break;
        }

        private bool WinCheck()
        {
            if (MelmeRa.GameMaster.Instance.isGameClear)
            {
                return true;
            }

            return false;
        }

        private bool LooseCheck()
        {
            if (m_playerLife.life <= 0)
            {
                return true;
            }

            return false;
        }
    }
}
