// Stand-in for the Unity engine: LODGroup and LOD as holders of the level list; no level switching is done.
namespace UnityEngine
{
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            this.renderers = renderers;
            fadeTransitionWidth = 0f;
        }
    }

    public enum LODFadeMode
    {
        None = 0,
        CrossFade = 1,
        SpeedTree = 2
    }

    public class LODGroup : Component
    {
        private LOD[] lods = new LOD[0];

        public bool enabled { get; set; } = true;
        public Vector3 localReferencePoint { get; set; }
        public float size { get; set; } = 1f;
        public int lodCount => lods.Length;
        public LODFadeMode fadeMode { get; set; }
        public bool animateCrossFading { get; set; }

        /// <summary>Stand-in only: the level ForceLOD chose (-1: none).</summary>
        public int forcedLevel { get; private set; } = -1;

        public LOD[] GetLODs() => (LOD[])lods.Clone();
        public void SetLODs(LOD[] lods) => this.lods = lods != null ? (LOD[])lods.Clone() : new LOD[0];
        public void ForceLOD(int index) => forcedLevel = index;

        public void RecalculateBounds()
        {
            Bounds b = default;
            bool any = false;
            foreach (LOD lod in lods)
            {
                if (lod.renderers == null) continue;
                foreach (Renderer r in lod.renderers)
                {
                    if (r == null) continue;
                    if (!any) { b = r.bounds; any = true; }
                    else b.Encapsulate(r.bounds);
                }
            }
            if (!any) return;
            localReferencePoint = transform.InverseTransformPoint(b.center);
            size = Mathf.Max(b.size.x, Mathf.Max(b.size.y, b.size.z));
        }
    }
}
