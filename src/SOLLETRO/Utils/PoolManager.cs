using System.Collections.Generic;
using UnityEngine;

namespace SOLLETRO.Utils
{
    /// <summary>
    /// Named pools of reusable GameObjects. Not a scene behaviour: its one instance always exists.
    /// </summary>
    public class PoolManager
    {
        public static readonly PoolManager instance = new PoolManager();

        private Dictionary<string, Pool> m_pools = new Dictionary<string, Pool>();

        /// <summary>
        /// Makes an empty pool, meant for numberOfCopies copies of the prefabs in folderPath
        /// (engine assets, which are not shipped here); objects enter it with AddObjectInPool.
        /// </summary>
        public Pool RegisterPool(string poolName, string folderPath, int numberOfCopies)
        {
            Pool pool = new Pool(poolName, folderPath, numberOfCopies);
            m_pools[poolName] = pool;
            return pool;
        }

        /// <summary>
        /// A pooled object, active again, or null when the pool has none. Every pool of the game
        /// holds a single kind of object, so objectType does not choose among them.
        /// </summary>
        public GameObject TakeOutFrom(string poolName, int objectType)
        {
            return m_pools[poolName].TakeOut();
        }

        /// <summary>
        /// Deactivates the object and keeps it for a later TakeOutFrom.
        /// </summary>
        public void AddObjectInPool(string poolName, GameObject poolObj)
        {
            m_pools[poolName].Add(poolObj);
        }
    }

    public class Pool
    {
        public readonly string m_name;

        public readonly string m_folderPath;

        public readonly int m_numberOfCopies;

        private List<GameObject> m_objects = new List<GameObject>();

        public Pool(string name, string folderPath, int numberOfCopies)
        {
            m_name = name;
            m_folderPath = folderPath;
            m_numberOfCopies = numberOfCopies;
        }

        internal GameObject TakeOut()
        {
            if (m_objects.Count == 0)
            {
                return null;
            }
            GameObject poolObj = m_objects[0];
            m_objects.RemoveAt(0);
            poolObj.SetActive(true);
            return poolObj;
        }

        internal void Add(GameObject poolObj)
        {
            poolObj.SetActive(false);
            m_objects.Add(poolObj);
        }
    }
}
