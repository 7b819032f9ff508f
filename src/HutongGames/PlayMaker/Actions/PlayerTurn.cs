/*
 * Runs one player's turn and then finishes the state. Every ball's main and sub weapons are
 * re-armed. The current ball then either acts or, when it has paralysis, sleep or swoon, only
 * shakes in place. The coroutine waits until no bullets or dropped items remain, pauses one
 * second, advances bombs and updates the gauges. The turn's damage and hit totals are compared
 * with GameMaster's records, then the counters are reset. m_playerIndex persists between entries
 * of this state, so each entry serves the next ball in turn.
 */
using UnityEngine;
using System.Collections;
using MelmeRa;
using MelmeRa.Actor;
using MelmeRa.BridavoUI;
using MelmeRa.Manager;

namespace HutongGames.PlayMaker.Actions
{
	public class PlayerTurn : FsmStateAction
	{
        /// <summary>
        /// Index into Ball.ballList of the ball whose turn this is; it wraps around at the end of
        /// each turn.
        /// </summary>
        private int m_playerIndex;

        public override void OnEnter()
		{
            for (int i = 0; i < Ball.ballList.Count; i++)
            {
                if (Ball.ballList[i].weapon != null)
                {
                    Ball.ballList[i].weapon.shotFlag = true;
                }

                if (Ball.ballList[i].subWeapon != null)
                {
                    Ball.ballList[i].subWeapon.shotFlag = true;
                }
            }
            GameUI.Instance.UpdateIcon(m_playerIndex, Ball.ballList);
            base.StartCoroutine(_Update ());
        }

        private IEnumerator _Update()
        {
            bool skip = false;
            bool bombCount = false;

            // Any one of these three ailments makes the ball skip acting this turn.
            foreach (var ailment in Ball.ballList[m_playerIndex].statusAilments)
            {
                switch (ailment.statusAilmentType)
                {
                    case MelmeRa.THStrike.StatusAilment.Paralysis:
                        skip = true;
                        break;

                    case MelmeRa.THStrike.StatusAilment.Sleep:
                        bombCount = false;
                        skip = true;
                        break;

                    case MelmeRa.THStrike.StatusAilment.Swoon:
                        bombCount = false;
                        skip = true;
                        break;
                }
            }

            if (!skip)
            {
                yield return StartCoroutine(Ball.ballList[m_playerIndex].TurnUpdate());
            }
            else
            {
                yield return StartCoroutine(AilmentAnimationStart(Ball.ballList[m_playerIndex].gameObject));
            }

            // Bullets are waited out first, then dropped items, so the turn ends only when both
            // counts are zero.
            yield return WaitForBulletCountZero();
            yield return WaitForDrop();

            yield return new WaitForSeconds(1f);

            // Advances the bomb of each ball that has one; the acting ball is left out only when
            // bombCount is true.
            for (int i=0; i<Ball.ballList.Count; i++)
            {
                if (bombCount && i == m_playerIndex)
                    continue;

                if (Ball.ballList[i].bomb)
                {
                    Ball.ballList[i].bomb.NextTurn();
                }
            }

            GameUI.Instance.UpdateBombCount(Ball.ballList);

            LifeGageUpdate();
            DamageCounter.DestroyAll();

            var gamemaster = GameMaster.Instance;
            // Strict comparisons keep an earlier record on a tie; a new record is credited to the
            // acting ball's character.
            if (gamemaster.maxDamageCount < gamemaster.damageCount)
            {
                gamemaster.maxDamageCount = gamemaster.damageCount;
                gamemaster.maxDamageCharacterID = Ball.ballList[m_playerIndex].characterID;
            }
            if (gamemaster.maxHitCount < HitCounter.count)
            {
                gamemaster.maxHitCount = HitCounter.count;
                gamemaster.maxHitCharacterID = Ball.ballList[m_playerIndex].characterID;
            }
            gamemaster.damageCount = 0;
            HitCounter.ResetCount();

            // Wraps to the first ball: with 4 balls, index 3 becomes (3+1)%4=0.
            m_playerIndex = (m_playerIndex + 1) % Ball.ballList.Count;

            GameUI.Instance.playerLifeGage.DamageGageUpdate();

            Finish();
            yield break;
        }

        /// <summary>
        /// Shakes target along x by 0.1 units, one swing each 0.2 seconds (t grows 5 per second),
        /// reversing direction 5 times, about one second in all, then puts it back where it
        /// started.
        /// </summary>
        private IEnumerator AilmentAnimationStart(GameObject target)
        {
            Vector3 pos = target.transform.position;
            Vector3 posBackup = pos;
            int count = 0;
            float t = 0f;
            float dir = 1f;

            while (count < 5)
            {
                if (t >= 1f)
                {
                    t = 0f;
                    dir *= -1;
                    count++;
                }

                pos.x = Mathf.Lerp(posBackup.x, posBackup.x + 0.1f * dir, t);
                t += Time.deltaTime * 5f;
                target.transform.position = pos;

                yield return new WaitForEndOfFrame();
            }

            target.transform.position = posBackup;

            yield break;
        }

        /// <summary>
        /// Each wait checks its count once per frame and ends as soon as the count is zero.
        /// </summary>
        private IEnumerator WaitForBulletCountZero()
        {
            while (Bullet.bulletCount > 0)
            {
                yield return new WaitForEndOfFrame();
            }

            yield break;
        }

        private IEnumerator WaitForDrop()
        {
            while (DropItem.count > 0)
            {
                yield return new WaitForEndOfFrame();
            }

            yield break;
        }

        private delegate void AnimationFunc(GameObject target);

        private void LifeGageUpdate()
        {
            var list = EnemyManager.Instance.GetEnemys(true);
            foreach (var enemy in list)
            {
                if (enemy == null)
                {
                    continue;
                }
                if (enemy.lifeGage)
                {
                    enemy.lifeGage.DamageGageUpdate();
                }
            }

            if (EnemyManager.Instance.boss != null && EnemyManager.Instance.boss.lifeGage)
            {
                EnemyManager.Instance.boss.lifeGage.DamageGageUpdate();
            }
        }
	}
}
