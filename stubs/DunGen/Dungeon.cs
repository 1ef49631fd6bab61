// Stand-in for DunGen: the generated dungeon's component, holding its main-path and branch tiles.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace DunGen
{
    public class Dungeon : MonoBehaviour
    {
        private static readonly ReadOnlyCollection<Tile> NoTiles = new List<Tile>().AsReadOnly();

        public ReadOnlyCollection<Tile> AllTiles { get; private set; } = NoTiles;
        public ReadOnlyCollection<Tile> MainPathTiles { get; private set; } = NoTiles;
        public ReadOnlyCollection<Tile> BranchPathTiles { get; private set; } = NoTiles;

        /// <summary>Stand-in only (the generator's part): sets the tile lists.</summary>
        public void SetTiles(List<Tile> mainPathTiles, List<Tile> branchPathTiles)
        {
            MainPathTiles = new List<Tile>(mainPathTiles).AsReadOnly();
            BranchPathTiles = new List<Tile>(branchPathTiles).AsReadOnly();
            var all = new List<Tile>(mainPathTiles);
            all.AddRange(branchPathTiles);
            AllTiles = all.AsReadOnly();
        }
    }
}
