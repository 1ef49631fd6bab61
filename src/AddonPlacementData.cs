/*
 * Serializable, read-only record of one addon placement: a prefab, a position, a rotation kept as
 * a single float, and a spawn flag that defaults to true.
 */
using System;
using UnityEngine;

[Serializable]
public class AddonPlacementData
{
    #region Fields
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private Vector3 position;
    [SerializeField]
    private float rotation;
    [SerializeField]
    private bool spawns = true;
    #endregion
    #region Properties
    public GameObject Prefab => prefab;
    public Vector3 Position => position;
    public float Rotation => rotation;
    public bool Spawns => spawns;
    #endregion
}
