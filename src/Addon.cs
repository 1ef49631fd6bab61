/*
 * Component whose Addons property exposes a serialized array of addon placements, and which
 * reports the cell size of the nearest parent Room, or 0 when no Room is found.
 */
using DunGen;
using UnityEngine;

public class Addon : MonoBehaviour
{
    #region Fields
    [HideInInspector]
    [SerializeField]
    private Room cachedRoom;
    [HideInInspector]
    [SerializeField]
    private AddonPlacementData[] cachedAddons;
    #endregion
    #region Properties
    public AddonPlacementData[] Addons => cachedAddons;
    private Room MyRoom
    {
        get
        {
            // The lookup runs only while the cache is null, so a missing Room is searched for
            // again on every call.
            if (cachedRoom == null) cachedRoom = GetComponentInParent<Room>();
            return cachedRoom;
        }
    }
    #endregion

    public float GetCellSize()
    {
        if (!MyRoom) return 0;

        return MyRoom.CellSize;
    }
}
