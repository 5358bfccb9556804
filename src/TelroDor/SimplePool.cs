using System.Collections.Generic;
using UnityEngine;

namespace TelroDor
{
    /// <summary>
    /// Registry of object pools keyed by prefab name. Pooled copies carry the prefab's exact name,
    /// so a copy finds its own pool again with GetPool(gameObject.name).
    /// </summary>
    public class SimplePool
    {
        private static SimplePool _instance;

        public static SimplePool Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new SimplePool();
                }

                return _instance;
            }
        }

        private Dictionary<string, SPool> _pools = new Dictionary<string, SPool>();

        private SimplePool()
        {
        }

        /// <summary>
        /// Returns the existing pool for the prefab's name if there is one (its settings stay as
        /// first created), otherwise makes a pool that keeps initCount copies ready. With limit
        /// set, at most maxCount idle copies are kept and further recycled copies are destroyed;
        /// without it every copy is kept for reuse.
        /// </summary>
        public SPool CreatePool(GameObject prefab, int initCount, int maxCount, Transform parent, bool limit = true)
        {
            SPool pool;
            if (_pools.TryGetValue(prefab.name, out pool))
            {
                return pool;
            }

            pool = new SPool(prefab, initCount, maxCount, parent, limit);
            _pools.Add(prefab.name, pool);
            return pool;
        }

        /// <summary>
        /// Null when no pool was created for that name.
        /// </summary>
        public SPool GetPool(string name)
        {
            SPool pool;
            _pools.TryGetValue(name, out pool);
            return pool;
        }

        /// <summary>
        /// Destroys every pool's copies and forgets the pools, so the next CreatePool starts fresh.
        /// </summary>
        public void ClearAllPool()
        {
            foreach (var kv in _pools)
            {
                kv.Value.Destroy();
            }
            _pools.Clear();
        }
    }

    /// <summary>
    /// Copies of one prefab. Spawn hands out an active copy under the pool's parent; Recycle hides
    /// a copy and keeps it for the next Spawn.
    /// </summary>
    public class SPool
    {
        private GameObject _prefab;
        private Transform _parent;
        private int _maxCount;
        private bool _limit;
        private Stack<GameObject> _idle = new Stack<GameObject>();
        private List<GameObject> _all = new List<GameObject>();

        public SPool(GameObject prefab, int initCount, int maxCount, Transform parent, bool limit)
        {
            _prefab = prefab;
            _parent = parent;
            _maxCount = maxCount;
            _limit = limit;
            for (int i = 0; i < initCount; i++)
            {
                GameObject go = CreateCopy();
                go.SetActive(false);
                _idle.Push(go);
            }
        }

        private GameObject CreateCopy()
        {
            GameObject go = Object.Instantiate(_prefab, _parent);
            go.name = _prefab.name;
            _all.Add(go);
            return go;
        }

        public GameObject Spawn()
        {
            GameObject go = null;
            // Copies destroyed from outside (for example with their scene) are skipped.
            while (_idle.Count > 0 && go == null)
            {
                go = _idle.Pop();
            }

            if (go == null)
            {
                go = CreateCopy();
            }
            else
            {
                go.transform.SetParent(_parent);
            }
            go.SetActive(true);
            return go;
        }

        /// <summary>
        /// Recycling a copy that is already idle does nothing, so a copy recycled twice is still
        /// handed out only once.
        /// </summary>
        public void Recycle(GameObject go)
        {
            if (go == null || _idle.Contains(go))
            {
                return;
            }

            if (_limit && _idle.Count >= _maxCount)
            {
                _all.Remove(go);
                Object.Destroy(go);
                return;
            }

            go.SetActive(false);
            go.transform.SetParent(_parent);
            _idle.Push(go);
        }

        /// <summary>
        /// Destroys every copy this pool made, in use or idle; safe to call more than once.
        /// </summary>
        public void Destroy()
        {
            foreach (GameObject go in _all)
            {
                if (go != null)
                {
                    Object.Destroy(go);
                }
            }
            _all.Clear();
            _idle.Clear();
        }
    }
}
