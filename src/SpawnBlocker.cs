/*
 * Deactivates the referenced DynamicSpawn's GameObject as soon as this component wakes.
 */
using UnityEngine;

public class SpawnBlocker : MonoBehaviour
{
    public DynamicSpawn DynamicSpawn;

    public void Awake()
    {
        DynamicSpawn.gameObject.SetActive(false);
    }
}
