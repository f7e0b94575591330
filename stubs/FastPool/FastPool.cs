// Stand-in for the FastPool asset's FastPool and FastPoolManager (not its code): pools of reusable GameObjects by id or by prefab.
using System.Collections.Generic;
using UnityEngine;

public class FastPool
{
    readonly GameObject prefab;
    readonly Stack<GameObject> cache = new Stack<GameObject>();
    readonly HashSet<GameObject> cached = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);

    internal FastPool(GameObject prefab)
    {
        this.prefab = prefab;
    }

    // Reuses an inactive pooled object (or instantiates the prefab), puts it under parent and activates it.
    public GameObject FastInstantiate(Transform parent = null)
    {
        while (cache.Count > 0) {
            GameObject go = cache.Pop();
            cached.Remove(go);
            if (go == null || go.activeSelf) continue;   // destroyed, or taken back into use elsewhere
            go.transform.SetParent(parent, false);
            go.SetActive(true);
            return go;
        }
        if (prefab == null) return null;
        GameObject obj = parent != null ? Object.Instantiate(prefab, parent) : Object.Instantiate(prefab);
        obj.SetActive(true);
        return obj;
    }

    // Deactivates the object and keeps it, where it stands, for reuse.
    public void FastDestroy(GameObject obj)
    {
        if (obj == null) return;
        obj.SetActive(false);
        if (cached.Add(obj)) cache.Push(obj);
    }
}

public class FastPoolManager : MonoBehaviour
{
    static readonly Dictionary<int, FastPool> byId = new Dictionary<int, FastPool>();
    static readonly Dictionary<GameObject, FastPool> byPrefab = new Dictionary<GameObject, FastPool>(ReferenceEqualityComparer.Instance);

    static FastPoolManager()
    {
        Host.Unloading += () => { byId.Clear(); byPrefab.Clear(); };
    }

    // The pool with that id; made for prefab when missing and createIfNotExists, else null.
    public static FastPool GetPool(int id, GameObject prefab = null, bool createIfNotExists = true)
    {
        if (!byId.TryGetValue(id, out FastPool pool) && createIfNotExists && prefab != null) {
            pool = byId[id] = new FastPool(prefab);
        }
        return pool;
    }

    // The pool of that prefab; made when missing and createIfNotExists, else null.
    public static FastPool GetPool(GameObject prefab, bool createIfNotExists = true)
    {
        if (prefab == null) return null;
        if (!byPrefab.TryGetValue(prefab, out FastPool pool) && createIfNotExists) {
            pool = byPrefab[prefab] = new FastPool(prefab);
        }
        return pool;
    }
}
