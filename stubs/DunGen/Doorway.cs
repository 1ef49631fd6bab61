// Stand-in for DunGen: a doorway of a tile; generation joins it to the facing doorway of the neighbouring tile.
using UnityEngine;

namespace DunGen
{
    public class Doorway : MonoBehaviour
    {
        public Tile Tile { get; set; }
        public Doorway ConnectedDoorway { get; set; }
    }
}
