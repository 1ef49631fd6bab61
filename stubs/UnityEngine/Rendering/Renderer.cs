// Stand-in for the Unity engine: renderers as holders of their materials, property block and draw settings; nothing is drawn.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] shared = new Material[0];
        private readonly MaterialPropertyBlock block = new MaterialPropertyBlock();
        private Bounds? localBoundsOverride;

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        /// <summary>A unit box at the transform, scaled by it, unless localBounds was set.</summary>
        public Bounds localBounds
        {
            get => localBoundsOverride ?? new Bounds(Vector3.zero, Vector3.one);
            set => localBoundsOverride = value;
        }

        /// <summary>
        /// Comes from localBounds (a unit box unless set), not from a mesh as in Unity: the
        /// transformed center plus the axis-aligned box around the scaled, rotated extents, so
        /// scale (2, 1, 1) without rotation gives size (2, 1, 1).
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Bounds lb = localBounds;
                Transform t = transform;
                Vector3 c = t.TransformPoint(lb.center);
                Vector3 s = t.lossyScale;
                Vector3 h = new Vector3(Mathf.Abs(lb.extents.x * s.x), Mathf.Abs(lb.extents.y * s.y), Mathf.Abs(lb.extents.z * s.z));
                Quaternion r = t.rotation;
                Vector3 ax = r * new Vector3(h.x, 0f, 0f), ay = r * new Vector3(0f, h.y, 0f), az = r * new Vector3(0f, 0f, h.z);
                Vector3 e = new Vector3(
                    Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                    Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                    Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(c, e * 2f);
            }
            // Keeps the world size as the local size, so under scale or rotation bounds reads back
            // a different box, unlike Unity, which returns the assigned bounds.
            set => localBoundsOverride = new Bounds(transform.InverseTransformPoint(value.center), value.size);
        }

        public Material sharedMaterial
        {
            get => shared.Length > 0 ? shared[0] : null;
            set
            {
                if (shared.Length == 0) shared = new Material[1];
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])shared.Clone();
            set
            {
                shared = value != null ? (Material[])value.Clone() : new Material[0];
            }
        }

        /// <summary>The renderer's own copy of its first material, made on first use, as in Unity.</summary>
        public Material material
        {
            get => Instance(0);
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                var list = new Material[shared.Length];
                for (int i = 0; i < shared.Length; i++) list[i] = Instance(i);
                return list;
            }
            set => sharedMaterials = value;
        }

        private Material Instance(int i)
        {
            if (shared.Length <= i) return null;
            if (shared[i] != null && !ReferenceEquals(shared[i].instanceOwner, this))
            {
                Material copy = new Material(shared[i]);
                copy.name = shared[i].name.EndsWith(" (Instance)") ? shared[i].name : shared[i].name + " (Instance)";
                copy.instanceOwner = this;
                shared[i] = copy;
            }
            return shared[i];
        }

        public void GetPropertyBlock(MaterialPropertyBlock properties) => properties.values.CopyFrom(block.values);

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            if (properties == null) block.Clear();
            else block.values.CopyFrom(properties.values);
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] points = new Vector3[2];

        public int positionCount
        {
            get => points.Length;
            set
            {
                if (value < 0) value = 0;
                var resized = new Vector3[value];
                System.Array.Copy(points, resized, System.Math.Min(points.Length, value));
                points = resized;
            }
        }
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void SetPositions(Vector3[] positions)
        {
            int n = System.Math.Min(positions.Length, points.Length);
            System.Array.Copy(positions, points, n);
        }
    }
}
