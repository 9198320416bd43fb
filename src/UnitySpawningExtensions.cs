using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled spawning: Spawn reuses a despawned instance of the same prefab, Despawn parks a spawned
/// instance for reuse and destroys anything else.
/// </summary>
public static class UnitySpawningExtensions
{
    // Despawned instances waiting for reuse, per prefab.
    private static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();

    // Every live instance made by Spawn, with the prefab it came from.
    private static Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();

    // Instances currently sitting in a pool, so a second Despawn does not park them twice.
    private static HashSet<GameObject> despawned = new HashSet<GameObject>();

    public static GameObject Spawn(this GameObject prefab, Vector3 position, Quaternion rotation)
    {
        GameObject instance = TakeFromPool(prefab);
        if (instance != null)
        {
            instance.transform.SetParent(null);
            instance.transform.position = position;
            instance.transform.rotation = rotation;
            instance.SetActive(true);
            return instance;
        }

        ForgetDestroyedInstances();
        instance = Object.Instantiate(prefab, position, rotation);
        prefabOfInstance.Add(instance, prefab);
        return instance;
    }

    public static void Despawn(this GameObject go)
    {
        // Already destroyed (Unity-null): only the bookkeeping is left to drop.
        if (go == null)
        {
            if ((object)go != null)
                Forget(go);
            return;
        }

        GameObject prefab;
        if (prefabOfInstance.TryGetValue(go, out prefab))
        {
            // Already parked (even if someone reactivated it since): just make sure it is off.
            if (despawned.Contains(go))
            {
                go.SetActive(false);
                return;
            }

            go.SetActive(false);
            despawned.Add(go);

            Stack<GameObject> pool;
            if (!pools.TryGetValue(prefab, out pool))
            {
                pool = new Stack<GameObject>();
                pools.Add(prefab, pool);
            }
            pool.Push(go);
        }
        else
        {
            Object.Destroy(go);
        }
    }

    private static GameObject TakeFromPool(GameObject prefab)
    {
        Stack<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
            return null;

        while (pool.Count > 0)
        {
            GameObject candidate = pool.Pop();
            despawned.Remove(candidate);

            // Destroyed with a former parent: drop it.
            if (candidate == null)
            {
                Forget(candidate);
                continue;
            }

            // Reactivated by someone else: it is in use, not free.
            if (candidate.activeSelf)
                continue;

            return candidate;
        }

        return null;
    }

    private static void Forget(GameObject instance)
    {
        prefabOfInstance.Remove(instance);
        despawned.Remove(instance);
    }

    private static void ForgetDestroyedInstances()
    {
        List<GameObject> destroyed = null;
        foreach (GameObject instance in prefabOfInstance.Keys)
        {
            if (instance == null)
            {
                if (destroyed == null)
                    destroyed = new List<GameObject>();
                destroyed.Add(instance);
            }
        }

        if (destroyed == null)
            return;

        foreach (GameObject instance in destroyed)
            Forget(instance);
    }
}
