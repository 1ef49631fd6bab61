// Stand-in for the Unity engine: small holders with nothing to do here (TerrainLayer, StaticBatchingUtility), and the reset of this area's statics.
namespace UnityEngine
{
    public sealed class TerrainLayer : Object
    {
        public Vector2 tileOffset { get; set; }
    }

    public sealed class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }
}
