using UnityEngine;

namespace IxdaBex.Common
{
    /// <summary>
    /// Lets objects and components be taken from and given back to their pool directly; each call
    /// hands on to Poolable's statics.
    /// </summary>
    public static class PoolableExtensions
    {
        public static GameObject RetreiveFromPool(this GameObject prefab, Transform parent = null)
        {
            return Poolable.RetreiveFromPool(prefab, parent);
        }

        public static GameObject RetreiveFromPool(this Component prefab, Transform parent = null)
        {
            return Poolable.RetreiveFromPool(prefab.gameObject, parent);
        }

        public static void ReturnToPool(this GameObject pooledObject, float timeSeconds = 0f)
        {
            Poolable.ReturnToPool(pooledObject, timeSeconds);
        }
    }
}
