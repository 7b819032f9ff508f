/*
 * Builds Unity GameObjects from prefabs registered under keys of type ID. GameObjectFactory
 * instantiates a fresh copy on each Create call. GameObjectFactoryPool gives each key an
 * ObjectPool, which instantiates a fixed number of inactive copies up front and hands them out in
 * rotation. A key must be registered before Create is called with it, and a duplicate or unknown
 * key raises GameObjectFactoryException. The shorter Create overloads fill in identity rotation
 * and the origin.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace MelmeRa.Factory
{
    public class GameObjectFactory<ID>
    {
        /// <summary>
        /// Maps each registered key to the prefab that Create clones; keys stay unique because
        /// Regist rejects duplicates.
        /// </summary>
        private Dictionary<ID, GameObject> m_prefabMap;

        public GameObjectFactory()
        {
            m_prefabMap = new Dictionary<ID, GameObject>();
        }

        public void Regist(ID id, GameObject prefab)
        {
            // Registering the same key a second time throws instead of replacing the prefab
            // already stored.
            if (m_prefabMap.ContainsKey(id))
            {
                throw new GameObjectFactoryException();
            }
            m_prefabMap.Add(id, prefab);
        }

        public GameObject Create(ID id, Vector3 position, Quaternion rotate)
        {
            if (!m_prefabMap.ContainsKey(id))
            {
                throw new GameObjectFactoryException();
            }
            // Each call instantiates a new copy; nothing is reused or tracked after it is
            // returned.
            return GameObject.Instantiate(m_prefabMap[id], position, rotate);
        }

        public GameObject Create(ID id, Vector3 position)
        {
            return Create(id, position, Quaternion.identity);
        }

        // 0, 0, 0に生成
        public GameObject Create(ID id)
        {
            return Create(id, Vector3.zero, Quaternion.identity);
        }
    }

    /// <summary>
    /// Fixed-size pool that cycles through its objects by index; it never grows and does not check
    /// whether an object is still in use.
    /// </summary>
    public class ObjectPool
    {
        public class OnInit : UnityEngine.Events.UnityEvent<GameObject> {}

        private List<GameObject> m_pool;
        /// <summary>
        /// Index of the slot that Get hands out next; Get resets it to 0 once it reaches
        /// m_maxCount.
        /// </summary>
        private int m_count;
        private int m_maxCount;
        /// <summary>
        /// Listeners receive each object after it has been positioned and activated, so per-use
        /// setup can be done there.
        /// </summary>
        public OnInit onInit = new OnInit();

        public ObjectPool(string poolName, Transform poolParent, GameObject prefab, int maxObject)
        {
            // A named container object groups all copies of this prefab under poolParent.
            GameObject poolObj = new GameObject(poolName);
            poolObj.transform.SetParent(poolParent, false);

            m_maxCount = maxObject;
            // プールを作成
            m_pool = new List<GameObject>(maxObject);
            for (int i = 0; i < maxObject; i++)
            {
                // 生成
                GameObject obj = GameObject.Instantiate(prefab,
                    new Vector3(10000.0f, 10000.0f, 10000.0f), Quaternion.identity);

                // PoolObjectを親に
                obj.transform.SetParent(poolObj.transform, false);
                // Copies start inactive and parked far from the scene until Get hands them out.
                obj.SetActive(false);

                m_pool.Add(obj);
            }
        }

        public GameObject Get(Vector3 pos, Quaternion rotate)
        {
            // Wraps the cursor. With maxObject 3, calls return slots 0, 1, 2, 0, 1, and so on, so
            // the fourth call reuses the first object even if it is still active.
            if (m_count >= m_maxCount)
            {
                m_count = 0;
            }

            var obj = m_pool[m_count];
            obj.transform.position = pos;
            obj.transform.rotation = rotate;

            // Activation happens before onInit, so listeners see an active object.
            obj.SetActive(true);
            onInit.Invoke(obj);
            m_count++;
            return obj;
        }
    }

    /// <summary>
    /// Keeps one ObjectPool per key, with all pools parented under a single root object named
    /// factoryName.
    /// </summary>
    public class GameObjectFactoryPool<ID>
    {
        private Transform poolParent;
        private Dictionary<ID, ObjectPool> m_prefabMap;

        public GameObjectFactoryPool(string factoryName)
        {
            var factoryObj = new GameObject(factoryName);
            this.poolParent = factoryObj.transform;
            m_prefabMap = new Dictionary<ID, ObjectPool>();
        }

        public ObjectPool RegistPool(ID id, GameObject prefab, int maxObject)
        {
            if (m_prefabMap.ContainsKey(id))
            {
                throw new GameObjectFactoryException();
            }
            // The key's ToString becomes the name of the pool's container object.
            var pool = new ObjectPool(id.ToString(), poolParent, prefab, maxObject);
            m_prefabMap.Add(id, pool);

            // The pool is returned so the caller can attach onInit listeners to it.
            return pool;
        }

        public ObjectPool GetPool(ID id)
        {
            if (!m_prefabMap.ContainsKey(id))
            {
                throw new GameObjectFactoryException();
            }
            return m_prefabMap[id];
        }

        public GameObject Create(ID id, Vector3 position, Quaternion rotate)
        {
            if (!m_prefabMap.ContainsKey(id))
            {
                throw new GameObjectFactoryException();
            }
            return m_prefabMap[id].Get(position, rotate);
        }

        public GameObject Create(ID id, Vector3 position)
        {
            return Create(id, position, Quaternion.identity);
        }

        // 0, 0, 0に生成
        public GameObject Create(ID id)
        {
            return Create(id, Vector3.zero, Quaternion.identity);
        }

        /// <summary>
        /// Deactivates the object and parks it at the same far position the pool uses. It does not
        /// move the pool cursor, so the object is handed out again only when its slot's turn comes
        /// round in Get.
        /// </summary>
        public void DestroyRecycle(GameObject obj)
        {
            obj.SetActive(false);
            obj.transform.position = new Vector3(10000.0f, 10000.0f, 10000.0f);
        }
    }

    /// <summary>
    /// Thrown with no message by both factory classes, for a duplicate key on registration or an
    /// unknown key on lookup.
    /// </summary>
    public class GameObjectFactoryException : Exception
    {
        public GameObjectFactoryException() { }
    }
}
