/*
 * Marks a prefab as poolable and links it to a Pool that hands out and takes back its copies. The
 * static RetreiveFromPool creates that Pool the first time a prefab is requested, storing the
 * prefab's own Poolable as the pool's source, and then goes through Instantiate. The static
 * ReturnToPool deactivates a pooled object at once or after a delay. Objects without a Poolable,
 * or whose pool field is unset, fall back to ordinary Instantiate and Destroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Poolable")]
    public class Poolable : MonoBehaviour
    {
        public Pool pool;

        public int maxPoolSize = 20;

        /// <summary>
        /// The master is the source Poolable the pool clones from; this and the following
        /// properties all read pool, so it must be set.
        /// </summary>
        public bool IsMaster
        {
            get
            {
                return pool.sourcePrefab == this;
            }
        }

        public bool IsClone
        {
            get
            {
                return pool.sourcePrefab != this;
            }
        }

        public Poolable Master
        {
            get
            {
                return pool.sourcePrefab;
            }
        }

        public GameObject MasterPrefab
        {
            get
            {
                return pool.sourcePrefab.gameObject;
            }
        }

        //
        // Static functions to help with pooling without requiring the programmer to understand
        // the Poolable / Pool mechanism
        //
        public static GameObject RetreiveFromPool(GameObject prefab, Transform parent = null)
        {
            // Prefabs without a Poolable skip pooling and are cloned directly at the end.
            Poolable poolable = prefab.GetComponent<Poolable>();
            if (poolable)
            {
                // Only the first request for a prefab builds its pool; later requests reuse the
                // pool stored on the prefab's component.
                if (!poolable.pool)
                {
                    DontDestroyOnLoad(prefab);

                    // A new object named after the prefab with a Pool component attached; its
                    // Start later creates the Active and Inactive parents.
                    GameObject poolObject = new GameObject(prefab.name + " Pool", typeof(Pool));
                    poolable.pool = poolObject.GetComponent<Pool>();
                    poolable.pool.sourcePrefab = poolable;
                    // The pool's maxSize comes from the prefab's maxPoolSize, 20 unless changed.
                    poolable.pool.maxSize = poolable.maxPoolSize;
                }
                return poolable.Instantiate(parent);
            }
            return Instantiate(prefab, parent);
        }

        public static void ReturnToPool(GameObject pooledObject, float timeSeconds = 0f)
        {
            // Objects without a Poolable are destroyed instead, after the same delay.
            Poolable poolable = pooledObject.GetComponent<Poolable>();
            if (poolable)
            {
                poolable.ReturnToPool(timeSeconds);
            }
            else
            {
                Destroy(pooledObject, timeSeconds);
            }
        }

        private void Start()
        {
            // Pool.Instantiate sets pool right after cloning, before Start runs, so only copies
            // made some other way log this.
            if (!pool)
            {
                Debug.Log("Warning! Pooled object (" + gameObject.name + ") instantiated outside of pool", gameObject);
            }
        }

        private void Awake()
        {
            // Only root objects can be kept across scene loads, so copies created under a parent
            // are left to their scene.
            if (!transform.parent)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        public GameObject Instantiate(Transform parent)
        {
            // Without a pool this clones its own object directly.
            if (!pool)
            {
                Debug.Log("No pool?");
                return Instantiate(gameObject, parent);
            }
            else
            {
                return pool.Instantiate(parent);
            }
        }

        public void ReturnToPool(float timeSeconds)
        {
            if (pool)
            {
                // A delay of zero returns the object at once; any other delay waits in a coroutine
                // run by this object, then returns it.
                if (timeSeconds == 0f)
                {
                    pool.ReturnToPool(this);
                }
                else
                {
                    StartCoroutine(ReturnToPoolLater(timeSeconds));
                }
            }
            else
            {
                Destroy(gameObject, timeSeconds);
            }
        }

        /// <summary>
        /// WaitForSeconds counts scaled game time, so a paused time scale holds the return back.
        /// </summary>
        IEnumerator ReturnToPoolLater(float timeSeconds)
        {
            yield return new WaitForSeconds(timeSeconds);
            pool.ReturnToPool(this);
        }
    }
}
