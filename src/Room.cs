/*
 * Component, required next to a DunGen Tile, that holds a room's grid size, cell size, floor and
 * wall spawn pools, addon placements and NavMesh data. Only CellSize is exposed.
 */
using System.Collections.Generic;
using DunGen;
using DunGen.Graph;
using Unity.AI.Navigation;
using UnityEngine;
using Utility.Attribute;

[RequireComponent(typeof(Tile))]
public class Room : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Vector2Int roomSize;
    [SerializeField]
    private float cellSize = 1;
    [SerializeField]
    private Spawnable[] floors;
    [SerializeField]
    private Spawnable[] walls;
    [SerializeField]
    private AddonPlacementData[] addons;
    [GetComponent(SearchMode.Self)]
    [SerializeField]
    private Tile tile;
    [SerializeField]
    [HideInInspector]
    private string navMeshFilePath;
    [SerializeField]
    [HideInInspector]
    private NavMeshSurface navMeshSurface;
    /// <summary>
    /// Unserialized grid state: the cells, a stack of cells to traverse, and per-key spawn counts
    /// of the kind Spawnable.GetRandomSpawnable reads and increments.
    /// </summary>
    private Cell[,] cells;
    private Stack<Cell> cellsToTraverse = new();
    private Dictionary<string, int> spawnablesSpawned = new();
    #endregion

    public float CellSize => cellSize;
}
