/*
 * Tracks enemies as the Enemy components under this object, looking them up afresh from the
 * hierarchy on each call rather than keeping a list. Random pick, GUID lookup, a fade-out clear of
 * every enemy except the boss, collider toggling and a staged escape all start from that same
 * search. The fade and the escape run as coroutines on this manager, so its object must stay
 * active while they run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;
using System.Linq;
using System;

namespace MelmeRa.Manager
{
    public class EnemyManager : SingletonMonoBehaviour<EnemyManager>
    {
        /// <summary>
        /// Set from outside; DestroyAllEnemy compares against it to spare that one enemy.
        /// </summary>
        public Enemy boss { get; set; }
        public List<Enemy> GetEnemys(bool includeInactive = true)
        {
            // Returns a new list on each call, so callers may change it without touching the
            // hierarchy.
            return new List<Enemy>(gameObject.GetComponentsInChildren<Enemy>(includeInactive));
        }

        public Enemy GetRandomEnemy()
        {
            List<Enemy> enemys = GetEnemys(true);

            // The int overload of Range excludes the max, so rand is 0 to Count-1; with no enemies
            // index 0 is out of range, so at least one Enemy must exist.
            int rand = UnityEngine.Random.Range(0, enemys.Count);
            return enemys[rand];
        }

        public Enemy GetEnemy(string guid)
        {
            List<Enemy> enemyList = GetEnemys(true);
            // Returns the first match in hierarchy order, or null when no enemy has this GUID.
            var enemys = from enemy in enemyList where enemy.GUID == guid select enemy;
            if (enemys.Count() > 0)
            {
                return enemys.First();
            }
            else
            {
                return null;
            }
        }

        public void DestroyAllEnemy()
        {
            List<Enemy> enemyList = GetEnemys(true);
            foreach (var enemy in enemyList)
            {
                // Inactive enemies are included, and each fade is its own coroutine, so all
                // enemies fade at the same time.
                if(boss != enemy)StartCoroutine(FadeDestroy(enemy.gameObject));
            }
        }

        public void EnableCollisions(bool flag)
        {
            var enemys = GetEnemys(false);
            foreach(var enemy in enemys)
            {
                // Only active enemies and their active child colliders are reached; colliders on
                // inactive objects keep their state.
                var colliders = enemy.gameObject.GetComponentsInChildren<Collider2D>();
                foreach(var col in colliders)
                {
                    col.enabled = flag;
                }
            }
        }

        IEnumerator FadeDestroy(GameObject target)
        {
            List<SpriteRenderer> srList = new List<SpriteRenderer>(target.GetComponentsInChildren<SpriteRenderer>());
            float elapsedTime = 0.0f;
            while (elapsedTime < 1.0f)
            {
                elapsedTime += Time.deltaTime;
                foreach (var sr in srList)
                {
                    // Skips renderers destroyed while the fade is still running.
                    if (sr == null) continue;
                    var col = sr.color;
                    // Lerp clamps t to 0..1, so alpha falls linearly over about one second: at
                    // 0.25 s it is 0.75, and from 1 s on it is 0.
                    col.a = Mathf.Lerp(1.0f, 0.0f, elapsedTime);
                    sr.color = col;
                }
                yield return new WaitForEndOfFrame();
            }
            Destroy(target);
        }

        public IEnumerator EscapeAll()
        {
            List<Enemy> enemyList = GetEnemys(false);

            foreach (var enemy in enemyList)
            {
                // Bosses are not sent off but still cost a 0.2 s wait, so four enemies take 0.8 s
                // to go through.
                if(!enemy.isBoss) enemy.Escape();
                yield return new WaitForSeconds(0.2f);
            }

            bool flag = true;
            while (flag)
            {
                flag = false;
                foreach(var enemy in enemyList)
                {
                    // Keeps waiting while any enemy from the snapshot, bosses included, is neither
                    // dead, escaped nor static; callers yield on this coroutine to wait for that.
                    if(!enemy.isDeath && !enemy.isEscape && !enemy.isStatic)
                    {
                        flag = true;
                        break;
                    }
                }
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
