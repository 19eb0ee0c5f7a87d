// Stand-in for the PoolBoss pooling class: spawns items by name, reusing despawned (inactive) instances.
using System.Collections.Generic;
using UnityEngine;

public static class PoolBoss
{
    // Item templates registered from pool objects, by name.
    static readonly Dictionary<string, GameObject> items = new Dictionary<string, GameObject>();
    // Every instance made so far, by item name.
    static readonly Dictionary<string, List<GameObject>> instances = new Dictionary<string, List<GameObject>>();

    /// <summary>Registers each child of the pool object as an item named like the child.</summary>
    public static void AddPool(GameObject pool)
    {
        for (int i = 0; i < pool.transform.childCount; i++)
        {
            GameObject child = pool.transform.GetChild(i).gameObject;
            items[child.name] = child;
        }
    }

    /// <summary>
    /// An active instance of the item: a despawned one if there is one, else a new copy of the
    /// registered item, or of Resources.Load&lt;GameObject&gt;(itemName). Null if there is no such item.
    /// </summary>
    public static Transform Spawn(string itemName, Vector3 position, Quaternion rotation)
    {
        List<GameObject> list;
        if (!instances.TryGetValue(itemName, out list))
        {
            list = new List<GameObject>();
            instances[itemName] = list;
        }
        list.RemoveAll(go => go == null);
        GameObject instance = list.Find(go => !go.activeSelf);
        if (instance == null)
        {
            GameObject template;
            if (!items.TryGetValue(itemName, out template) || template == null)
            {
                template = Resources.Load<GameObject>(itemName);
            }
            if (template == null)
            {
                Debug.LogError("PoolBoss: no item named " + itemName);
                return null;
            }
            instance = Object.Instantiate(template);
            instance.name = itemName;
            list.Add(instance);
        }
        instance.transform.position = position;
        instance.transform.localRotation = rotation;
        instance.SetActive(true);
        return instance.transform;
    }

    /// <summary>Deactivates the instance and moves it to the top of the hierarchy, ready for reuse.</summary>
    public static void Despawn(Transform instance)
    {
        instance.gameObject.SetActive(false);
        instance.SetParent(null, false);
    }

    /// <summary>Despawns every active instance.</summary>
    public static void DespawnAll()
    {
        foreach (List<GameObject> list in instances.Values)
        {
            foreach (GameObject go in list)
            {
                if (go != null && go.activeSelf)
                {
                    Despawn(go.transform);
                }
            }
        }
    }

    /// <summary>True while the object is spawned (active).</summary>
    public static bool IsActive(GameObject go)
    {
        return go != null && go.activeSelf;
    }
}
