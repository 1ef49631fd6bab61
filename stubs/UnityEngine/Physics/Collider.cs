// Stand-in for the Unity engine: colliders as shapes whose world bounds the physics queries and trigger messages test; no contacts.
namespace UnityEngine
{
    public class Collider : Component
    {
        private bool enabledValue = true;

        public bool enabled
        {
            get => enabledValue;
            set => enabledValue = value;
        }

        public bool isTrigger { get; set; }

        /// <summary>The Rigidbody on this object or its nearest parent; null while disabled, as in Unity.</summary>
        public Rigidbody attachedRigidbody => enabledValue ? GetComponentInParent<Rigidbody>() : null;

        public Bounds bounds
        {
            get
            {
                GetWorldBox(out Vector3 min, out Vector3 max);
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        /// <summary>World axis-aligned box of the shape (min, max); overridden by each shape.</summary>
        internal virtual void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            // A collider class without its own override gets a zero-size box at its transform's
            // position here, where Unity uses the real shape.
            min = max = transform.position;
        }

        internal bool IsLive => this != null && enabledValue && gameObject != null && gameObject.activeInHierarchy;

        /// <summary>
        /// This clamps to the collider's world axis-aligned box, while Unity finds the nearest
        /// point on the shape itself. For a sphere, capsule or rotated box the result can lie
        /// outside the shape, and a point inside the box but outside a sphere comes back unchanged.
        /// </summary>
        public Vector3 ClosestPoint(Vector3 position) => ClosestPointOnBounds(position);

        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            GetWorldBox(out Vector3 min, out Vector3 max);
            return PhysicsMath.Clamp(position, min, max);
        }

        /// <summary>World AABB of a local box (center, size) under this collider's transform.</summary>
        internal void LocalBoxToWorld(Vector3 center, Vector3 halfSize, out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            Vector3 c = t.TransformPoint(center);
            Vector3 s = t.lossyScale;
            Vector3 h = new Vector3(Mathf.Abs(halfSize.x * s.x), Mathf.Abs(halfSize.y * s.y), Mathf.Abs(halfSize.z * s.z));
            Quaternion r = t.rotation;
            Vector3 ax = r * new Vector3(h.x, 0f, 0f);
            Vector3 ay = r * new Vector3(0f, h.y, 0f);
            Vector3 az = r * new Vector3(0f, 0f, h.z);
            Vector3 e = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            min = c - e;
            max = c + e;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public Vector3 size { get; set; } = Vector3.one;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max) =>
            LocalBoxToWorld(center, size * 0.5f, out min, out max);
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float r = Mathf.Abs(radius) * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            Vector3 c = transform.TransformPoint(center);
            Vector3 e = new Vector3(r, r, r);
            min = c - e;
            max = c + e;
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; } = Vector3.zero;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        internal override void GetWorldBox(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.lossyScale;
            float ax = Mathf.Abs(s.x), ay = Mathf.Abs(s.y), az = Mathf.Abs(s.z);
            float along, across;
            Vector3 axis;
            if (direction == 0) { along = ax; across = Mathf.Max(ay, az); axis = Vector3.right; }
            else if (direction == 2) { along = az; across = Mathf.Max(ax, ay); axis = Vector3.forward; }
            else { along = ay; across = Mathf.Max(ax, az); axis = Vector3.up; }
            float r = Mathf.Abs(radius) * across;
            float half = Mathf.Max(Mathf.Abs(height) * along * 0.5f - r, 0f);
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = (transform.rotation * axis) * half;
            Vector3 e = new Vector3(Mathf.Abs(d.x) + r, Mathf.Abs(d.y) + r, Mathf.Abs(d.z) + r);
            min = c - e;
            max = c + e;
        }
    }
}
