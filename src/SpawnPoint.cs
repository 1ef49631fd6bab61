/*
 * Caches the DynamicSpawn found on this object or its parents at Awake, for other code to read.
 */
using UnityEngine;

public class SpawnPoint : MonoBehaviour
{
    public DynamicSpawn DynamicSpawn { get; private set; }
    
    void Awake()
    {
        DynamicSpawn = GetComponentInParent<DynamicSpawn>();
    }
}
