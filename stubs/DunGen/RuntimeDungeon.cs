// Stand-in for DunGen: the scene component that owns a generator and builds its flow under a root object on request.
using UnityEngine;

namespace DunGen
{
    public class RuntimeDungeon : MonoBehaviour
    {
        public DungeonGenerator Generator = new DungeonGenerator();

        /// <summary>The object the dungeon is built under; made as a child of this object when unset or destroyed.</summary>
        public GameObject Root;

        public void Generate()
        {
            if (Root == null)
            {
                Root = new GameObject("Dungeon Root");
                Root.transform.SetParent(transform, false);
            }

            Generator.Root = Root;
            Generator.Generate();
        }
    }
}
