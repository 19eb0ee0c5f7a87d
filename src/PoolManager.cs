using UnityEngine;

/// <summary>
/// The game's pooling front door. Pools are registered with Init; items are spawned by name and
/// returned with Despawn, and DespawnAll returns every spawned item when a board is torn down.
/// </summary>
public static class PoolManager
{
    /// <summary>
    /// Registers the items of a pool object (its children, by name). A null pool, such as a
    /// missing Resources prefab, is skipped; items with no pool still spawn from Resources by name.
    /// </summary>
    public static void Init(GameObject poolPrefab)
    {
        if (poolPrefab != null)
        {
            PoolBoss.AddPool(poolPrefab);
        }
    }

    /// <summary>
    /// Returns an active instance of the named item, or null when no such item exists.
    /// </summary>
    public static Transform Spawn(string name, Vector3 position, Quaternion rotation)
    {
        return PoolBoss.Spawn(name, position, rotation);
    }

    public static void Despawn(Transform t)
    {
        PoolBoss.Despawn(t);
    }

    public static void DespawnAll()
    {
        PoolBoss.DespawnAll();
    }
}
