/*
 * Heals and buffs enemies that carry the first target tag, then optionally revives dead ones.
 * _Fire takes its list from EnemyManager and keeps the non-static entries with that tag. In random
 * mode it picks up to randomCount distinct targets; otherwise it treats all of them. Medical
 * applies the heal and the attack and defense buffs to each one. The Resuscitation coroutine runs
 * last, and _Fire waits for it, so shotEndFlag is set only after the revives finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MelmeRa.Actor;
using MelmeRa.Manager;
using MelmeRa.THStrike;



namespace MelmeRa.Weapon
{
    public class EnemyMedical : ShotBase
    {
        /// <summary>
        /// Turn count given to attack and defense buffs, both when granted and when refreshed.
        /// </summary>
        public int bufTurn = 1;
        /// <summary>
        /// Percent of the target's current max life; 0 skips healing.
        /// </summary>
        public float healing = 0f;
        public float attackUp = 0f;
        public float defenseUp = 0f;
        public bool resuscitation = false;
        /// <summary>
        /// In random mode randomCount caps both the healed targets and the revived enemies.
        /// </summary>
        public bool random = false;
        public int randomCount = 0;

        [SerializeField]
        GameObject m_medicalEffectPrefab = null;

        [SerializeField]
        GameObject m_resuscitationEffectPrefab = null;

        public override void Fire()
        {
            shotEndFlag = false;

            StartCoroutine(_Fire());
        }


        IEnumerator _Fire()
        {
            if (m_medicalEffectPrefab)
            {
                Instantiate(m_medicalEffectPrefab, transform.position, Quaternion.identity);
            }

            List<Enemy> enemys = SingletonMonoBehaviour<EnemyManager>.Instance.GetEnemys(true);
            // Only targetTags[0] is compared; further tags have no effect on selection.
            List<Enemy> targets = enemys.FindAll(enemy => enemy.actorTag == targetTags[0] && enemy.isStatic == false);


            if (random)
            {
                for (int i = 0; i < randomCount; i++)
                {
                    if (targets.Count == 0)
                    {
                        break;
                    }

                    // The integer overload of Random.Range excludes the upper bound, so the index
                    // is always valid.
                    int targetIdx = Random.Range(0, targets.Count);

                    Medical(targets[targetIdx]);

                    // Removing the pick means no enemy is treated twice; if randomCount exceeds
                    // the list, the loop stops early.
                    targets.RemoveAt(targetIdx);
                }

                yield return StartCoroutine(Resuscitation(enemys, targetTags[0], false));
            }
            else
            {
                foreach (Enemy enemy in targets)
                {
                    // A null entry ends the shot at once: the remaining targets and the revive
                    // step are skipped.
                    if (enemy == null)
                    {
                        shotEndFlag = true;
                        yield break;
                    }

                    Medical(enemy);
                }

                yield return StartCoroutine(Resuscitation(enemys, targetTags[0], true));
            }


            shotEndFlag = true;


            yield break;
        }

        /// <summary>
        /// Only dead enemies of type Enemy that carry the target tag can be revived; the revive
        /// sound plays even when there are none.
        /// </summary>
        IEnumerator Resuscitation(List<Enemy> enemys, string targetTag, bool all)
        {
            // With reviving disabled this returns before the sound plays.
            if (resuscitation == false) yield break;

            SingletonMonoBehaviour<GameAudioManager>.Instance.resuscitationSE.Play();

            List<Enemy> deadEnemys = new List<Enemy>();

            foreach (Enemy enemy in enemys)
            {
                if (enemy.objectType != ObjectType.Enemy)
                    continue;

                if (enemy.isDeath == false)
                    continue;

                if (enemy.actorTag != targetTags[0])
                    continue;

                deadEnemys.Add(enemy);
            }

            // All mode revives every qualifying dead enemy, 0.1 s apart, each with the optional
            // effect.
            if (all)
            {
                foreach (Enemy dead in deadEnemys)
                {
                    dead.Resuscitation();

                    if (m_resuscitationEffectPrefab)
                    {
                        Instantiate(m_resuscitationEffectPrefab, dead.transform.position, Quaternion.identity);
                    }

                    yield return new WaitForSeconds(0.1f);
                }
            }
            else
            {
                // Random mode revives up to randomCount distinct dead enemies, removing each one
                // so it cannot be picked again.
                for (int i = 0; i < randomCount; i++)
                {
                    if (deadEnemys.Count > 0)
                    {

                        int deadIdx = Random.Range(0, deadEnemys.Count);

                        deadEnemys[deadIdx].Resuscitation();

                        if (m_resuscitationEffectPrefab)
                        {
                            Instantiate(m_resuscitationEffectPrefab, deadEnemys[deadIdx].transform.position, Quaternion.identity);
                        }

                        deadEnemys.Remove(deadEnemys[deadIdx]);
                    }
                    else
                    {
                        break;
                    }

                    yield return new WaitForSeconds(0.1f);
                }
            }

            yield break;
        }




        void Medical(Enemy target)
        {
            // Each effect is skipped when its amount is zero.
            if (healing != 0f)
            {
                // Cast truncates; e.g. max life 500 and healing 15 give 75, and 33.3% of 10 gives
                // 3.
                target.Healing((int)(target.maxLifes[target.maxLifeIndex] * (healing / 100f)));
            }

            if (attackUp != 0f)
            {
                // An existing attack buff is overwritten with the new turn and value rather than
                // stacked; otherwise a new one with probability 100 is granted.
                StatusAilmentData ailment = target.statusAilments.Find(item => item.statusAilmentType == StatusAilment.Attack);
                if (ailment != null)
                {
                    ailment.turn = bufTurn;
                    ailment.value = attackUp;
                }
                else
                {
                    StatusAilmentData ailmentData = new StatusAilmentData();
                    ailmentData.probability = 100;
                    ailmentData.turn = bufTurn;
                    ailmentData.value = attackUp;
                    ailmentData.statusAilmentType = StatusAilment.Attack;

                    target.GrantStatusAilment(ailmentData);
                }
            }

            if (defenseUp != 0f)
            {
                // Defense follows the same refresh-or-grant rule as attack.
                StatusAilmentData ailment = target.statusAilments.Find(item => item.statusAilmentType == StatusAilment.Defense);
                if (ailment != null)
                {
                    ailment.turn = bufTurn;
                    ailment.value = defenseUp;
                }
                else
                {
                    StatusAilmentData ailmentData = new StatusAilmentData();
                    ailmentData.probability = 100;
                    ailmentData.turn = bufTurn;
                    ailmentData.value = defenseUp;
                    ailmentData.statusAilmentType = StatusAilment.Defense;

                    target.GrantStatusAilment(ailmentData);
                }
            }
        }
    }
}
