// Stand-in for the Unity engine: LODGroup and LOD as holders of the level list; no level switching is done.
namespace UnityEngine
{
    public struct LOD
    {
        public Renderer[] renderers;
    }

    public class LODGroup : Component
    {
        private LOD[] lods = new LOD[0];

        public bool enabled { get; set; } = true;

        public LOD[] GetLODs() => (LOD[])lods.Clone();
    }
}
