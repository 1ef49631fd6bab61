/*
 * Grid cell with integer coordinates, a traversal flag and four neighbor slots, one per Direction
 * value.
 */
using DunGen;
using UnityEngine;

public class Cell
{
    public enum Direction { North, South, East, West };

    public IntVector2 Coordinates { get; }
    public bool Traversed;
    public Cell[] Neighbors;

    public Cell(int x, int y)
    {
        Coordinates = new IntVector2(x, y);
        Neighbors = new Cell[4];
    }
}
