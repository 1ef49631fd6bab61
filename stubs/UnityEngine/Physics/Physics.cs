// Stand-in for the Unity engine: physics queries against the world bounds of enabled colliders, and trigger messages from bounds overlap; no dynamics.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>
        /// This is stored and restored by ResetStatics only; nothing in this class reads it,
        /// whereas Unity applies gravity to each Rigidbody that uses it.
        /// </summary>
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers { get; set; } = true;

        private static readonly HashSet<Pair> ignoredPairs = new HashSet<Pair>();
        private static readonly uint[] ignoredLayers = new uint[32];
        private static HashSet<Pair> touching = new HashSet<Pair>();

        /// <summary>Forgets ignored pairs, layer settings and trigger contacts (Engine.Reset).</summary>
        internal static void ResetStatics()
        {
            ignoredPairs.Clear();
            System.Array.Clear(ignoredLayers, 0, ignoredLayers.Length);
            touching.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
        }

        // ---- collision filters -------------------------------------------------------------

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
        {
            var p = new Pair(collider1, collider2);
            if (ignore) ignoredPairs.Add(p);
            else ignoredPairs.Remove(p);
        }

        public static bool GetIgnoreCollision(Collider collider1, Collider collider2) =>
            ignoredPairs.Contains(new Pair(collider1, collider2));

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return;
            if (ignore)
            {
                ignoredLayers[layer1] |= 1u << layer2;
                ignoredLayers[layer2] |= 1u << layer1;
            }
            else
            {
                ignoredLayers[layer1] &= ~(1u << layer2);
                ignoredLayers[layer2] &= ~(1u << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) =>
            layer1 >= 0 && layer1 < 32 && layer2 >= 0 && layer2 < 32 && (ignoredLayers[layer1] & (1u << layer2)) != 0;

        // ---- the colliders a query sees -----------------------------------------------------

        private static List<Collider> Candidates(int layerMask, QueryTriggerInteraction qti)
        {
            bool hitTriggers = qti == QueryTriggerInteraction.Collide || (qti == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            var result = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsLive) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !hitTriggers) continue;
                result.Add(c);
            }
            return result;
        }

        /// <summary>
        /// Each cast tests the ray against the collider's world axis-aligned box, grown by radius
        /// on every axis, not against the shape as Unity does. So a sphere or rotated box is hit at
        /// its box's face or corner, hit points and distances can differ, and a sphere cast meets
        /// box corners sooner than a true sphere would.
        /// </summary>
        private static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, QueryTriggerInteraction qti)
        {
            var hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f) return hits;
            Vector3 dir = direction.normalized;
            if (float.IsNaN(maxDistance) || maxDistance < 0f) return hits;
            Vector3 pad = new Vector3(radius, radius, radius);
            foreach (Collider c in Candidates(layerMask, qti))
            {
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                if (radius > 0f && PhysicsMath.SphereBox(origin, radius, min, max)) continue;
                if (!PhysicsMath.RayBox(origin, dir, min - pad, max + pad, maxDistance, out float t, out Vector3 normal)) continue;
                Vector3 point = origin + dir * t - normal * radius;
                hits.Add(new RaycastHit(c, point, normal, t));
            }
            // Hits come back nearest first, so RaycastAll and RaycastNonAlloc follow distance
            // order, and RaycastNonAlloc keeps the nearest that fit in the array. Unity leaves the
            // order of those results undefined.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        private static bool First(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        private static int Fill<T>(List<T> found, T[] results)
        {
            if (results == null) return 0;
            int n = System.Math.Min(found.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = found[i];
            return n;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            First(CastAll(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(CastAll(origin, direction, 0f, maxDistance, layerMask, queryTriggerInteraction), results);

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            RaycastNonAlloc(ray.origin, ray.direction, results, maxDistance, layerMask, queryTriggerInteraction);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) =>
            CastAll(ray.origin, ray.direction, 0f, maxDistance, DefaultRaycastLayers, QueryTriggerInteraction.UseGlobal).ToArray();

        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out hitInfo, d.magnitude, layerMask, queryTriggerInteraction);
        }

        // ---- SphereCast / CapsuleCast -------------------------------------------------------

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            First(CastAll(origin, direction, radius, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);

        // ---- overlaps -----------------------------------------------------------------------

        private static List<Collider> OverlapSphereList(Vector3 position, float radius, int layerMask, QueryTriggerInteraction qti)
        {
            var found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, qti))
            {
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                // The sphere is tested against the collider's axis-aligned box rather than its
                // shape, unlike Unity.
                if (PhysicsMath.SphereBox(position, radius, min, max)) found.Add(c);
            }
            return found;
        }

        private static List<Collider> OverlapBoxList(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, QueryTriggerInteraction qti)
        {
            Vector3 ax = orientation * new Vector3(halfExtents.x, 0f, 0f);
            Vector3 ay = orientation * new Vector3(0f, halfExtents.y, 0f);
            Vector3 az = orientation * new Vector3(0f, 0f, halfExtents.z);
            Vector3 e = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            // The query box is widened to the axis-aligned box of the rotated box. With a rotation
            // it can report colliders near its corners that Unity's exact oriented test would
            // miss.
            Vector3 qmin = center - e, qmax = center + e;
            var found = new List<Collider>();
            foreach (Collider c in Candidates(layerMask, qti))
            {
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                if (PhysicsMath.BoxesOverlap(qmin, qmax, min, max)) found.Add(c);
            }
            return found;
        }

        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            Fill(OverlapSphereList(position, radius, layerMask, queryTriggerInteraction), results);

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal) =>
            OverlapBoxList(center, halfExtents, orientation, layerMask, queryTriggerInteraction).ToArray();

        // ---- triggers -----------------------------------------------------------------------

        /// <summary>
        /// Called by Engine after each FixedUpdate: for each pair of live colliders, at least one a
        /// trigger, whose bounds overlap, sends OnTriggerEnter on the first overlapping step,
        /// OnTriggerStay on later ones and OnTriggerExit once they part (or one is disabled,
        /// deactivated or destroyed), to both objects and to their attached Rigidbody's objects
        /// (those still active: scripts of an inactive object get no message).
        /// </summary>
        internal static void ProcessTriggers()
        {
            var live = new List<Collider>();
            var mins = new List<Vector3>();
            var maxs = new List<Vector3>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.IsLive) continue;
                c.GetWorldBox(out Vector3 min, out Vector3 max);
                live.Add(c);
                mins.Add(min);
                maxs.Add(max);
            }

            var now = new HashSet<Pair>();
            var entered = new List<Pair>();
            var stayed = new List<Pair>();
            // Unity sends trigger messages only when one of the two colliders has a Rigidbody, but
            // here any overlapping pair of a trigger and a collider gets them, even two static
            // ones. Overlap is again judged on axis-aligned boxes, not shapes.
            for (int i = 0; i < live.Count; i++)
            {
                Collider a = live[i];
                if (!a.isTrigger) continue;
                for (int j = 0; j < live.Count; j++)
                {
                    Collider b = live[j];
                    // Each trigger meets every other collider once; two triggers meet once.
                    if (j == i || (b.isTrigger && j < i)) continue;
                    if (ReferenceEquals(a.gameObject, b.gameObject)) continue;
                    if (!PhysicsMath.BoxesOverlap(mins[i], maxs[i], mins[j], maxs[j])) continue;
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
                    var p = new Pair(a, b);
                    if (ignoredPairs.Contains(p)) continue;
                    now.Add(p);
                    if (touching.Contains(p)) stayed.Add(p);
                    else entered.Add(p);
                }
            }

            var exited = new List<Pair>();
            foreach (Pair p in touching)
            {
                if (!now.Contains(p)) exited.Add(p);
            }
            touching = now;

            foreach (Pair p in exited) Send(p, "OnTriggerExit");
            foreach (Pair p in entered) Send(p, "OnTriggerEnter");
            foreach (Pair p in stayed) Send(p, "OnTriggerStay");
        }

        private static void Send(Pair p, string message)
        {
            SendTo(p.A, p.B, message);
            SendTo(p.B, p.A, message);
        }

        private static void SendTo(Collider self, Collider other, string message)
        {
            if (self == null) return;
            GameObject go = self.gameObject;
            if (go == null || !go.activeInHierarchy) return;
            go.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            Rigidbody body = self.GetComponentInParent<Rigidbody>();
            if (body != null && !ReferenceEquals(body.gameObject, go) && body.gameObject.activeInHierarchy)
            {
                body.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            }
        }

        /// <summary>An unordered pair of colliders, compared by reference.</summary>
        private readonly struct Pair : System.IEquatable<Pair>
        {
            public readonly Collider A;
            public readonly Collider B;

            public Pair(Collider a, Collider b)
            {
                A = a;
                B = b;
            }

            public bool Equals(Pair o) =>
                (ReferenceEquals(A, o.A) && ReferenceEquals(B, o.B)) || (ReferenceEquals(A, o.B) && ReferenceEquals(B, o.A));

            public override bool Equals(object obj) => obj is Pair o && Equals(o);

            public override int GetHashCode() => RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
        }
    }
}
