/*
 * Tags an object with spawn cases as bit flags; a value of 3 sets both.
 */
using System;
using UnityEngine;

public class DynamicSpawnObserver : MonoBehaviour
{
    [SerializeField] private ObserverType observerType;
    public ObserverType MyType => observerType;
    
    [Flags]
    public enum ObserverType
    {
        DisableOnFloorSpawn = 1 << 0,
        DisableOnWallSpawn = 1 << 1
    }
}
