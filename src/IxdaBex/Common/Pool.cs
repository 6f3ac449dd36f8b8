/*
 * Keeps reusable copies of one source Poolable so objects are reactivated instead of created and
 * destroyed. Instantiate hands out a parked copy when one exists and clones the source otherwise;
 * ReturnToPool deactivates a copy and parks it. A copy moves from the inactive list to the active
 * list when handed out and back when returned, and is reparented under an "Active" or "Inactive"
 * child to match. The pool object and those children are set up in Start and survive scene loads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace IxdaBex.Common
{
    public class Pool : MonoBehaviour
    {
        /// <summary>
        /// Parents for handed-out and parked copies, created in Start as children of the pool
        /// object.
        /// </summary>
        private Transform activeParent;
        private Transform inactiveParent;

        public int maxSize;

        /// <summary>
        /// Copies currently handed out and copies waiting for reuse; currentSize is their combined
        /// count.
        /// </summary>
        private readonly List<Poolable> activeInstances = new List<Poolable>();
        private readonly List<Poolable> inactiveInstances = new List<Poolable>();

        public int currentSize
        {
            get { return numInactive + numActive; }
        }

        public int numInactive
        {
            get { return inactiveInstances.Count; }
        }

        public int numActive
        {
            get { return activeInstances.Count; }
        }

        [SerializeField]
        public Poolable sourcePrefab
        {
            get;

            internal set;
        }

        private void Start()
        {
            // The pool survives scene loads together with its child parents and every copy parked
            // or placed under them.
            DontDestroyOnLoad(gameObject);

            inactiveParent = new GameObject("Inactive").transform;
            inactiveParent.parent = transform;
            activeParent = new GameObject("Active").transform;
            activeParent.parent = transform;
        }

        public GameObject Instantiate(Transform parent)
        {
            Poolable poolable = null;
            // Takes the most recently returned copy, discarding entries that compare equal to
            // null, as Unity reports for destroyed objects, until a live one is found or the list
            // runs out.
            while (poolable == null && inactiveInstances.Count > 0)
            {
                int index = inactiveInstances.Count - 1;
                poolable = inactiveInstances[index];
                inactiveInstances.RemoveAt(index);
            }

            if (!poolable)
            {
                // Nothing reusable, so the source prefab is cloned under the given parent, or
                // under Active when none is given, and the clone is bound to this pool.
                poolable = Instantiate(sourcePrefab, parent ? parent : activeParent);
                poolable.pool = this;
            }
            else
            {
                // Only the parent and local position of a reused copy are reset here.
                poolable.transform.parent = parent ? parent : activeParent;
                poolable.transform.localPosition = Vector3.zero;
            }
            activeInstances.Add(poolable);
            poolable.gameObject.SetActive(true);
            return poolable.gameObject;
        }

        public void ReturnToPool(Poolable poolable)
        {
            // Parked copies sit at the Inactive parent's origin and are deactivated, so their
            // scripts stop updating until they are handed out again.
            poolable.transform.parent = inactiveParent;
            poolable.transform.localPosition = Vector3.zero;
            activeInstances.Remove(poolable);
            inactiveInstances.Add(poolable);
            poolable.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
        }

        private void OnLevelLoaded(Scene scene, LoadSceneMode mode)
        {
            // Loops over a snapshot because Poolable.ReturnToPool removes each entry from
            // activeInstances while the loop runs.
            foreach (var poolable in activeInstances.ToArray())
            {
                if (poolable && poolable.gameObject)
                {
                    Poolable.ReturnToPool(poolable.gameObject);
                }
            }
            activeInstances.Clear();
        }
    }
}
