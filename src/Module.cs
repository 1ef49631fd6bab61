/*
 * Component for a floor or wall module inside a Room, exposing cached spawnables, addon
 * placements, module type and a spawn permission that defaults to true. All of these are
 * serialized but hidden from the inspector.
 */
using DunGen;
using UnityEngine;

public class Module : MonoBehaviour
{
    public enum ModuleType
    {
        Floor = 0,
        Wall = 1,
    }

    #region Fields
    [SerializeField]
    [HideInInspector]
    private Room cachedRoom;
    [HideInInspector]
    [SerializeField]
    private Spawnable[] cachedSpawnables;
    [SerializeField]
    [HideInInspector]
    private AddonPlacementData[] cachedAddons;
    [SerializeField]
    [HideInInspector]
    private ModuleType cachedModuleType;
    [HideInInspector]
    [SerializeField]
    private bool cachedAllowSpawns = true;
    #endregion
    #region Properties
    private Room MyRoom
    {
        get
        {
            // Searched for only while the cache is null, which by Unity's equality also covers a
            // destroyed Room.
            if (cachedRoom == null) cachedRoom = GetComponentInParent<Room>();
            return cachedRoom;
        }
    }
    public Spawnable[] Spawnables => cachedSpawnables;
    public AddonPlacementData[] Addons => cachedAddons;
    public ModuleType MyType => cachedModuleType;
    public bool AllowSpawns => cachedAllowSpawns;
    #endregion
}
