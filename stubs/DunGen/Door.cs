// Stand-in for DunGen: the door component it puts in a used doorway; holds the open state and the two sides.
using UnityEngine;

namespace DunGen
{
    public class Door : MonoBehaviour
    {
        public Dungeon Dungeon;
        public Doorway DoorwayA;
        public Doorway DoorwayB;
        public Tile TileA;
        public Tile TileB;

        public bool IsOpen { get; set; } = true;
    }
}
