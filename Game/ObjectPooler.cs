/*
 * Keeps a fixed ring of prefab instances for each ID, so pooled effects are reused instead of
 * created while playing. Start fills each ring with inactive copies, and GetPooledObject hands out
 * the next copy in turn and restarts it.
 */
using UnityEngine;

public class ObjectPooler : MonoBehaviour
{
    public enum PooledObjectID
    {
        /// <summary>
        /// Nothing makes GetPooledObject return null without a lookup.
        /// </summary>
        Nothing,
        MinigunEmptyCase,
        Crit,
        SMGBulletHit,
        MinigunMuzzleFlash,
    }

    [System.Serializable]
    public class PooledObject
    {
        public PooledObjectID ID;
        public GameObject Prefab;
        /// <summary>
        /// Ring size. The instances are created in Start.
        /// </summary>
        public uint Count;

        [HideInInspector]
        public GameObject[] Objects;
        [HideInInspector]
        public uint CurrentObjectToSpawn;
    }

    public PooledObject[] PooledObjects;

    // Start is called before the first frame update
    void Start()
    {
        foreach (var pooledObject in PooledObjects)
        {
            pooledObject.Objects = new GameObject[pooledObject.Count];
            for (int i = 0; i < pooledObject.Count; i++)
            {
                pooledObject.Objects[i] = Instantiate(pooledObject.Prefab);
                // Instances become siblings of the pooler rather than its children.
                pooledObject.Objects[i].transform.parent = this.transform.parent;
                pooledObject.Objects[i].SetActive(false);
                pooledObject.CurrentObjectToSpawn = 0;
            }
        }
    }

    /// <summary>
    /// Searches linearly by ID: the first matching entry wins, and unknown IDs return null. With
    /// Count 3, successive calls return slots 0, 1, 2, 0, reusing the oldest copy even if it is
    /// still active.
    /// </summary>
    public GameObject GetPooledObject(PooledObjectID pooledObjectID)
    {
        if (pooledObjectID == PooledObjectID.Nothing)
        {
            return null;
        }

        foreach (var pooledObject in PooledObjects)
        {
            if (pooledObject.ID == pooledObjectID)
            {
                GameObject objectToSpawn = pooledObject.Objects[pooledObject.CurrentObjectToSpawn];
                // Toggling off and then on restarts an object that is still active, so its enable
                // logic runs again.
                objectToSpawn.SetActive(false);
                objectToSpawn.SetActive(true);
                pooledObject.CurrentObjectToSpawn++;
                if (pooledObject.CurrentObjectToSpawn >= pooledObject.Count)
                {
                    pooledObject.CurrentObjectToSpawn = 0;
                }
                return objectToSpawn;
            }
        }
        return null;
    }
}
