/*
 * Spawns pickup items as children of this object, capped at six children. A percent roll decides
 * whether anything spawns, then one of the five item kinds is picked uniformly; a kind switched
 * off through its flag yields nothing rather than another kind. The overload without a position
 * picks a point near a random enemy or on a wide ellipse about the origin and pulls it back inside
 * the serialized bounds. Every spawn path ends in CreateItem, which enforces the cap.
 */
using System.Collections.Generic;
using UnityEngine;
using MelmeRa.Actor;

namespace MelmeRa.Manager
{
    public class ItemManager : SingletonMonoBehaviour<ItemManager>
    {
        /// <summary>
        /// Compared against the count of all direct children, not only items.
        /// </summary>
        private const int MAX_ITEM = 6;
        /// <summary>
        /// Kind codes 0 to 4 match the values drawn in RandomSpawn; ITEM_COUNT is the exclusive
        /// upper bound of that draw.
        /// </summary>
        private const int HEALING_ITEM = 0;
        private const int POWERUP_ITEM = 1;
        private const int SPEEDUP_ITEM = 2;
        private const int BOMB_ITEM = 3;
        private const int GUIDE_ITEM = 4;
        private const int ITEM_COUNT = 5;

        [SerializeField]
        private GameObject m_healingItemPrefab = null;
        [SerializeField]
        private GameObject m_powerUpItemPrefab = null;
        [SerializeField]
        private GameObject m_speedUpItemPrefab = null;
        [SerializeField]
        private GameObject m_bombItemPrefab = null;
        [SerializeField]
        private GameObject m_guideItemPrefab = null;

        /// <summary>
        /// Play-area bounds the position-less RandomSpawn uses to pull points back inside.
        /// </summary>
        [SerializeField, Space]
        private float m_left;
        [SerializeField]
        private float m_top;
        [SerializeField]
        private float m_right;
        [SerializeField]
        private float m_bottom;

        /// <summary>
        /// These switches are read only by RandomSpawn; the per-kind spawn methods ignore them.
        /// </summary>
        [SerializeField, Space]
        private bool m_healingItem = true;
        [SerializeField]
        private bool m_powerUpItem = true;
        [SerializeField]
        private bool m_speedUpItem = true;
        [SerializeField]
        private bool m_bombItem = true;
        [SerializeField]
        private bool m_guideItem = true;

        public bool healingItem
        {
            get { return m_healingItem; }
            set { m_healingItem = value; }
        }
        public bool powerUpItem
        {
            get { return m_powerUpItem; }
            set { m_powerUpItem = value; }
        }
        public bool speedUpItem
        {
            get { return m_speedUpItem; }
            set { m_speedUpItem = value; }
        }
        public bool bombItem
        {
            get { return m_bombItem; }
            set { m_bombItem = value; }
        }
        public bool guideItem
        {
            get { return m_guideItem; }
            set { m_guideItem = value; }
        }

        public void DestroyAll()
        {
            List<ItemBase> items = GetItems();
            foreach (var item in items)
            {
                Destroy(item.gameObject);
            }
        }

        private bool CalcProbability(int percent)
        {
            // Draws 0 to 99, so percent 30 passes on 30 of 100 values; 0 or less never passes and
            // 100 or more always does.
            int rand = UnityEngine.Random.Range(0, 100);
            return rand < percent;
        }

        public void RandomSpawn(int percent,Vector2 position)
        {
            if (CalcProbability(percent))
            {
                switch (UnityEngine.Random.Range(0, ITEM_COUNT))
                {
                    case HEALING_ITEM:
                        // Passing 100 makes the per-kind roll always pass, so only the outer roll
                        // decides.
                        if (healingItem == true) HealingItemSpawn(100, position);
                        break;
                    case POWERUP_ITEM:
                        if (powerUpItem == true) PowerUpItemSpawn(100,position);
                        break;
                    case SPEEDUP_ITEM:
                        if (speedUpItem == true) SpeedUpItemSpawn(100,position);
                        break;
                    case BOMB_ITEM:
                        if (bombItem == true) BombItemSpawn(100,position);
                        break;
                    case GUIDE_ITEM:
                        if(guideItem == true) GuideItemSpawn(100,position);
                        break;
                }
            }
        }

        public void RandomSpawn(int percent)
        {
            // Picks 0 or 1, each half of the time.
            int condition = UnityEngine.Random.Range(0, 2);

            Vector3 vec = Vector3.zero;
            switch(condition)
            {
                case 0: //ポジションを敵近辺にセットします
                    // Requires at least one enemy, as GetRandomEnemy indexes into its list.
                    Enemy enemy = SingletonMonoBehaviour<EnemyManager>.Instance.GetRandomEnemy();
                    float rad = UnityEngine.Random.Range(0f,360f);
                    // The item lands on an ellipse just outside the enemy, scale plus 0.1 on each
                    // axis.
                    vec.x = Mathf.Cos(Mathf.Deg2Rad * rad) * (enemy.transform.localScale.x + 0.1f);
                    vec.y = Mathf.Sin(Mathf.Deg2Rad * rad) * (enemy.transform.localScale.y + 0.1f);
                    vec += enemy.transform.position;
                    break;
                case 1: //ポジションをランダムにセットします
                    float rad2 = UnityEngine.Random.Range(0f,360f);
                    // The radius is 5 across and 6 up, centred on the world origin.
                    vec.x = Mathf.Cos(Mathf.Deg2Rad*rad2)*5.0f;
                    vec.y = Mathf.Sin(Mathf.Deg2Rad*rad2)*6.0f;
                    break;
            }

            // A point past an edge is set 0.16 inside it, e.g. with m_right 4 an x of 4.8 becomes
            // 3.84; points already inside are left as they are.
            if (vec.x > m_right)
            {
                vec.x = m_right - 0.16f;
            }
            else if (vec.x < m_left)
            {
                vec.x = m_left + 0.16f;
            }

            if (vec.y > m_top)
            {
                vec.y = m_top - 0.16f;
            }
            else if (vec.y < m_bottom)
            {
                vec.y = m_bottom + 0.16f;
            }

            // The Vector3 converts to Vector2 here, dropping z.
            RandomSpawn(percent, vec);
        }

        public void HealingItemSpawn(int percent,Vector2 position)
        {
            if (CalcProbability(percent))
            {
                HealingItem item = (CreateItem(m_healingItemPrefab, position) as HealingItem);
                // Null both when the cap is reached and when the prefab has no HealingItem
                // component.
                if (item == null) return;
                // 10% gives rank 2; otherwise 20% gives rank 1, so rank 1 comes out 18% of the
                // time overall (0.9 × 0.2).
                if (CalcProbability(10))
                {
                    item.RankUp(2);
                }
                else if (CalcProbability(20))
                {
                    item.RankUp(1);
                }
            }
        }

        public void PowerUpItemSpawn(int percent,Vector2 position)
        {
            if (CalcProbability(percent))
            {
                CreateItem(m_powerUpItemPrefab, position);
            }
        }

        public void BombItemSpawn(int percent,Vector2 position)
        {
            if(CalcProbability(percent))
            {
                CreateItem(m_bombItemPrefab, position);
            }
        }

        public void SpeedUpItemSpawn(int percent, Vector2 position)
        {
            if(CalcProbability(percent))
            {
                CreateItem(m_speedUpItemPrefab, position);
            }
        }

        public void GuideItemSpawn(int percent,Vector2 position)
        {
            if(CalcProbability(percent))
            {
                CreateItem(m_guideItemPrefab, position);
            }
        }

        private ItemBase CreateItem(GameObject itemPrefab,Vector3 position)
        {
            // At the cap nothing is created and null is returned, so callers must check the
            // result.
            if (GetItemCount() >= MAX_ITEM)
            {
                return null;
            }
            else
            {
                // Parenting at creation makes the new object count toward the cap at once; the
                // world position is then set directly.
                GameObject obj = Instantiate(itemPrefab,transform,false);
                obj.transform.position = position;

                ItemBase item = obj.GetComponent<ItemBase>();
                return item;
            }
        }

        public List<ItemBase> GetItems()
        {
            // Finds only active ItemBase components, at any depth.
            return new List<ItemBase>(transform.GetComponentsInChildren<ItemBase>());
        }

        public int GetItemCount()
        {
            // Counts direct children of any kind.
            return transform.childCount;
        }
    }
}
