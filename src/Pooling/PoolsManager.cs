/*
 * Reuses GameObjects instead of creating and destroying them. PoolsManager, a single scene
 * instance, keeps one Pool per prefab keyed by the prefab's instance ID, with free objects parked
 * inactive under poolsContainer and handed-out ones tracked in a set; PooledObject stamps each
 * copy with its pool id and used flag and notifies every PooledObjectListener below it when taken
 * or given back. Callers go through the static InstantiatePrefab and ReleaseObject, which fall
 * back to plain Instantiate and Destroy when the prefab is not pooled, no manager exists, or the
 * object belongs to no pool.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TORVEVIK.UnityToolkit.Pooling
{
    /// <summary>
    /// poolId -1 means the object belongs to no pool; used starts true because a fresh copy is
    /// either handed out or, when preloading, released straight away.
    /// </summary>
    public class PooledObject : MonoBehaviour
    {
        private int poolId = -1;
        private bool used = true;

        public int PoolId
        {
            get
            {
                return poolId;
            }
        }

        public bool Used
        {
            get
            {
                return used;
            }
        }

        /// <summary>
        /// Marks the object as handed out and lets every PooledObjectListener below it reset
        /// itself.
        /// </summary>
        public void Use()
        {
            used = true;

            PooledObjectListener[] listeners = GetComponentsInChildren<PooledObjectListener>();
            foreach (var listener in listeners)
            {
                listener.OnReset();
            }
        }

        /// <summary>
        /// Counterpart of Use, called by the manager after the object has been parked.
        /// </summary>
        public void Release()
        {
            used = false;

            PooledObjectListener[] listeners = GetComponentsInChildren<PooledObjectListener>();
            foreach (var listener in listeners)
            {
                listener.OnRelease();
            }
        }

        public void AddToPool(int poolId)
        {
            this.poolId = poolId;
        }

        public void RemoveFromPool()
        {
            poolId = -1;
        }

        /// <summary>
        /// Destroying an object still tied to a pool only warns; Clear unsets the pool id first so
        /// its own destruction stays silent.
        /// </summary>
        private void OnDestroy()
        {
            if (PoolId != -1)
            {
                Debug.LogWarning("Pooled object " + name + "destroyed whereas not ready. You should not destroy a pooled , but use the PoolsManager");
            }
        }
    }

    /// <summary>
    /// preloadPrefabs sets how many copies of each prefab are made at startup; pools maps each
    /// prefab's instance ID to its Pool.
    /// </summary>
    public class PoolsManager : UniqueInstance<PoolsManager>
    {
        [SerializeField]
        private int poolsMinSize = 0;
        [SerializeField]
        private Transform poolsContainer;
        [SerializeField]
        private List<PreloadPrefab> preloadPrefabs;

        private Dictionary<int, Pool> pools;

        /// <summary>
        /// The pool is used only in play mode, for prefabs carrying a PooledObject, with a manager
        /// present; every other case makes a fresh copy. position and rotation are local to parent
        /// in both paths.
        /// </summary>
        public static T InstantiatePrefab<T>(T prefab, Transform parent, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), bool startActive = false) where T : Component
        {
            if (Application.isPlaying)
            {
                PooledObject pooledObject = prefab.GetComponent<PooledObject>();
                if (pooledObject != null)
                {
                    if (Instance != null)
                    {
                        pooledObject = Instance.GetObjectFromPrefab(pooledObject, parent, position, rotation, startActive);
                        return pooledObject.GetComponent<T>();
                    }
                    else
                    {
                        Debug.LogWarning("Trying to instantiate a pooled object whereas ther is no PoolsManager in the scene");
                    }
                }
            }

            // worldPositionStays is false, so the copy keeps its prefab-local transform under
            // parent before position and rotation are applied.
            var instance = Instantiate(prefab, parent, false);
            instance.transform.localPosition = position;
            instance.transform.localRotation = rotation;
            instance.gameObject.SetActive(startActive);
            return instance;
        }

        /// <summary>
        /// Objects with no pool id, or with no manager in the scene, are destroyed rather than
        /// pooled.
        /// </summary>
        public static void ReleasePooledObject(PooledObject pooledObject)
        {
            if (Instance != null && pooledObject.PoolId != -1)
            {
                Instance.ReleaseObject(pooledObject);
            }
            else
            {
                Destroy(pooledObject.gameObject);
            }
        }

        public static void ReleaseObject(GameObject obj)
        {
            var pooledObj = obj.GetComponent<PooledObject>();
            if (pooledObj && Instance != null && pooledObj.PoolId != -1)
            {
                Instance.ReleaseObject(pooledObj);
            }
            else
            {
                // Destroy cannot be used outside play mode, so DestroyImmediate is used there.
                if (Application.isPlaying)
                {
                    Destroy(obj);
                }
                else
                {
                    DestroyImmediate(obj);
                }
            }
        }

        /// <summary>
        /// A coroutine the caller must start; the delay is in scaled seconds.
        /// </summary>
        public static IEnumerator DelayReleaseObject(GameObject go, float delay)
        {
            yield return new WaitForSeconds(delay);
            ReleaseObject(go);
            yield return null;
        }

        public static void ReleaseAllPooledChildren(Transform parent)
        {
            // Includes inactive children, and only objects still marked Used are released, so
            // parked ones are not released again.
            PooledObject[] pooledObjets = parent.GetComponentsInChildren<PooledObject>(true);
            foreach (var pooledObject in pooledObjets)
            {
                if (pooledObject.Used)
                {
                    ReleasePooledObject(pooledObject);
                }
            }
        }

        /// <summary>
        /// freeObjects holds inactive copies ready for reuse, usedObjets the ones handed out, and
        /// totalObjectsCount counts every copy made and numbers their names.
        /// </summary>
        private class Pool
        {
            public PooledObject prefab;
            public int id = -1;

            public int totalObjectsCount;

            public List<PooledObject> freeObjects = new List<PooledObject>();
            public HashSet<PooledObject> usedObjets = new HashSet<PooledObject>();
        }

        [System.Serializable]
        public class PreloadPrefab
        {
            public PooledObject prefab;
            public int preloadCount;
        }

        /// <summary>
        /// Each preload entry's copies are created and released at once, so they start parked
        /// inactive under poolsContainer.
        /// </summary>
        protected override void AwakeInstance()
        {
            pools = new Dictionary<int, Pool>();

            foreach (var preload in preloadPrefabs)
            {
                Pool pool = GetPoolFromPrefab(preload.prefab);
                GrowPool(pool, preload.prefab, preload.preloadCount);
            }
        }

        private int GetPrefabPoolId(PooledObject prefab)
        {
            // Keying by the prefab's instance ID gives every prefab asset its own pool.
            return prefab.gameObject.GetInstanceID();
        }

        private Pool GetPoolFromPrefab(PooledObject prefab)
        {
            int prefabId = GetPrefabPoolId(prefab);
            Pool pool;
            if (!pools.TryGetValue(prefabId, out pool))
            {
                pool = new Pool();
                pool.prefab = prefab;
                pool.id = prefabId;
                pools[prefabId] = pool;
            }

            return pool;
        }

        private Pool GetPoolFromId(int poolId)
        {
            pools.TryGetValue(poolId, out var pool);
            return pool;
        }

        private PooledObject GetObjectFromPrefab(PooledObject prefab, Transform parent, Vector3 position = default(Vector3), Quaternion rotation = default(Quaternion), bool startActive = false)
        {
            var pool = GetPoolFromPrefab(prefab);
            PooledObject obj;
            // A free object is taken from the front of the list and reparented without keeping its
            // world position; otherwise a new copy is made, which already joins usedObjets.
            if (pool.freeObjects.Count > 0)
            {
                obj = pool.freeObjects[0];
                pool.freeObjects.RemoveAt(0);
                pool.usedObjets.Add(obj);
                obj.transform.SetParent(parent, false);
            }
            else
            {
                obj = InstantiateObjectForPool(pool, prefab, parent, startActive);
            }
            obj.transform.localPosition = position;
            obj.transform.localRotation = rotation;
            obj.gameObject.SetActive(startActive);
            // Both paths end here, so listeners get OnReset whether the object is new or reused.
            obj.Use();
            return obj;
        }

        private PooledObject InstantiateObjectForPool(Pool pool, PooledObject prefab, Transform parent, bool startActive = false)
        {
            // The prefab is briefly switched to startActive so the copy is born in that state, an
            // inactive copy not running Awake or OnEnable on creation; the prefab's own flag is
            // restored afterwards. With an active prefab and startActive false, the prefab is
            // deactivated, copied, then reactivated.
            bool wasActive = prefab.gameObject.activeSelf;
            if (startActive != wasActive)
            {
                prefab.gameObject.SetActive(startActive);
            }
            var obj = Instantiate(prefab, parent);
            if (startActive != wasActive)
            {
                prefab.gameObject.SetActive(wasActive);
            }
            obj.AddToPool(pool.id);
            // Names carry the running count: a prefab named Bullet gives Bullet_0, Bullet_1 and so
            // on.
            obj.name = prefab.name + "_" + pool.totalObjectsCount;
            pool.usedObjets.Add(obj);
            pool.totalObjectsCount++;
            return obj;
        }

        private void GrowPool(Pool pool, PooledObject prefab, int num)
        {
            for (int i = 0; i < num; i++)
            {
                // obj is a PooledObject, so this calls the private instance overload, not the
                // static GameObject one.
                var obj = InstantiateObjectForPool(pool, prefab, poolsContainer);
                ReleaseObject(obj);
            }
        }

        private void ReleaseObject(PooledObject pooledObject)
        {
            // An object that is already free only triggers a warning, so it is not added to
            // freeObjects a second time.
            if (pooledObject.Used)
            {
                var pool = GetPoolFromId(pooledObject.PoolId);
                if (pool != null)
                {
                    bool isUsed = pool.usedObjets.Contains(pooledObject);
                    if (isUsed)
                    {
                        pool.usedObjets.Remove(pooledObject);
                    }
                    // The object is queued as free even when the used set did not hold it.
                    pool.freeObjects.Add(pooledObject);
                    pooledObject.gameObject.SetActive(false);
                    // Parked objects are deactivated, moved under poolsContainer and only then
                    // notified.
                    pooledObject.transform.SetParent(poolsContainer, false);
                    pooledObject.Release();
                }
                else
                {
                    Debug.LogWarning("Releasing used object but no pool found", pooledObject.gameObject);
                }
            }
            else
            {
                Debug.LogWarning("Releasing a non used object", pooledObject.gameObject);
            }
        }

        private void OnApplicationQuit()
        {
            // Runs on both quit and destroy; a second call finds the lists already empty.
            Clear();
        }

        private void OnDestroy()
        {
            Clear();
        }

        [ContextMenu("Clear")]
        private void Clear()
        {
            // Every pooled copy, free or in use, is detached from its pool and destroyed; the
            // pools themselves stay in the dictionary with zero counts.
            foreach (KeyValuePair<int, Pool> kv in pools)
            {
                foreach (var poolObj in kv.Value.freeObjects)
                {
                    poolObj.RemoveFromPool();
                    Destroy(poolObj.gameObject);
                }
                foreach (var poolObj in kv.Value.usedObjets)
                {
                    poolObj.RemoveFromPool();
                    Destroy(poolObj.gameObject);
                }
                kv.Value.totalObjectsCount = 0;
                kv.Value.freeObjects.Clear();
                kv.Value.usedObjets.Clear();
            }
        }

        /// <summary>
        /// Replaces preloadPrefabs with each pool's current copy count, so the next startup
        /// preloads as many as this session made; called after Clear it records zeros.
        /// </summary>
        public void SaveCurrentToPreloading()
        {
            preloadPrefabs.Clear();
            foreach (KeyValuePair<int, Pool> kv in pools)
            {
                var pool = kv.Value;
                var preload = new PreloadPrefab();
                preload.prefab = pool.prefab;
                preload.preloadCount = pool.totalObjectsCount;
                preloadPrefabs.Add(preload);
            }
        }
    }
}
