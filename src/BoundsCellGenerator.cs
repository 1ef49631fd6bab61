/*
 * Serialized settings only: a BoundsCell prefab, a cell offset and a cell size defaulting to one
 * unit.
 */
using DunGen;
using UnityEngine;

public class BoundsCellGenerator : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private BoundsCell boundsCellPrefab;
    [SerializeField]
    private Vector3 cellOffset;
    [SerializeField]
    private Vector3 cellSize = Vector3.one;
    #endregion
}
