// Stand-in for the Unity engine: Ray and RaycastHit, the plain results of the physics queries.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 dir;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            dir = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction
        {
            get => dir;
            set => dir = value.normalized;
        }

        public Vector3 GetPoint(float distance) => origin + dir * distance;

        public override string ToString() => $"Origin: {origin}, Dir: {dir}";
    }

    public struct RaycastHit
    {
        private Collider hitCollider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            hitCollider = collider;
            this.point = point;
            this.normal = normal;
            this.distance = distance;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider => hitCollider;
        /// <summary>
        /// Collider's transform even with a Rigidbody; Unity gives the Rigidbody's transform then.
        /// </summary>
        public Transform transform => hitCollider != null ? hitCollider.transform : null;
        public Rigidbody rigidbody => hitCollider != null ? hitCollider.attachedRigidbody : null;
    }
}
