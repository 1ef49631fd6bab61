// Stand-in for DunGen: the flow asset, reduced to the tile prefabs a generator places in order (main path, its line tiles repeated to length, then branches).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DunGen.Graph
{
    public class DungeonFlow : ScriptableObject
    {
        /// <summary>A run of tiles hung off one main-path tile.</summary>
        [Serializable]
        public class Branch
        {
            /// <summary>Index of the main-path tile the branch starts from (clamped to the path).</summary>
            public int MainPathIndex;
            public List<GameObject> Tiles = new List<GameObject>();
        }

        /// <summary>Tile prefabs of the main path, start first and goal last, each placed once unless it is a line tile.</summary>
        public List<GameObject> MainPathTiles = new List<GameObject>();

        /// <summary>The main-path tiles of the line segments between the flow's nodes: the generator's LengthMultiplier repeats only these.</summary>
        public List<GameObject> LineTiles = new List<GameObject>();

        public List<Branch> Branches = new List<Branch>();
    }
}
