using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps copies of a prefab for reuse, so the world map moves its sea tiles around instead of
/// creating and destroying them. Pooled copies wait inactive under the pool's parent.
/// </summary>
public class ObjectPool
{
    private static ObjectPool instance;

    public static ObjectPool Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ObjectPool();
            }
            return instance;
        }
    }

    private Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    // The prefab each copy came from; copies get renamed (a tile is named "x,y"), so names cannot say.
    private Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// Makes count inactive copies of prefab under parent, ready to be popped.
    /// </summary>
    public void AddToPool(GameObject prefab, int count, Transform parent)
    {
        for (int i = 0; i < count; i++)
        {
            GameObject obj = NewCopy(prefab);
            obj.SetActive(false);
            obj.transform.SetParent(parent, false);
            Pool(prefab).Push(obj);
        }
    }

    /// <summary>
    /// Takes a copy of prefab from the pool, or makes one when the pool is empty or forceNew is
    /// set, puts it under parent, sets it active or not, and hands extraData to its IPoolObject.
    /// </summary>
    public GameObject PopFromPool(GameObject prefab, bool forceNew, bool active, Transform parent, string extraData)
    {
        GameObject obj = null;
        Stack<GameObject> pool = Pool(prefab);
        while (!forceNew && obj == null && pool.Count > 0)
        {
            obj = pool.Pop();
        }
        if (obj == null)
        {
            obj = NewCopy(prefab);
        }
        obj.transform.SetParent(parent, false);
        obj.SetActive(active);
        IPoolObject item = obj.GetComponent<IPoolObject>();
        if (item != null && extraData != null)
        {
            item.Init(extraData);
        }
        return obj;
    }

    /// <summary>
    /// Returns obj to its pool under parent, inactive if deactivate is set, and clears the caller's
    /// reference to it.
    /// </summary>
    public void PushToPool(ref GameObject obj, bool deactivate, Transform parent)
    {
        GameObject prefab;
        if (obj != null && prefabOf.TryGetValue(obj, out prefab))
        {
            if (deactivate)
            {
                obj.SetActive(false);
            }
            obj.transform.SetParent(parent, false);
            Pool(prefab).Push(obj);
        }
        obj = null;
    }

    /// <summary>
    /// Destroys every copy the pool made and forgets them.
    /// </summary>
    public void ReleasePool()
    {
        foreach (GameObject obj in prefabOf.Keys)
        {
            if (obj != null)
            {
                Object.Destroy(obj);
            }
        }
        prefabOf.Clear();
        pools.Clear();
    }

    private GameObject NewCopy(GameObject prefab)
    {
        GameObject obj = Object.Instantiate(prefab);
        prefabOf.Add(obj, prefab);
        return obj;
    }

    private Stack<GameObject> Pool(GameObject prefab)
    {
        Stack<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new Stack<GameObject>();
            pools.Add(prefab, pool);
        }
        return pool;
    }
}
