// Stand-in for the Unity engine: box math (ray vs box slab test, sphere vs box) behind the physics queries.
namespace UnityEngine
{
    internal static class PhysicsMath
    {
        internal static Vector3 Clamp(Vector3 p, Vector3 min, Vector3 max) =>
            new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));

        internal static bool Inside(Vector3 p, Vector3 min, Vector3 max) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;

        internal static bool BoxesOverlap(Vector3 minA, Vector3 maxA, Vector3 minB, Vector3 maxB) =>
            minA.x <= maxB.x && maxA.x >= minB.x && minA.y <= maxB.y && maxA.y >= minB.y && minA.z <= maxB.z && maxA.z >= minB.z;

        internal static bool SphereBox(Vector3 c, float r, Vector3 min, Vector3 max)
        {
            Vector3 d = Clamp(c, min, max) - c;
            return d.sqrMagnitude <= r * r;
        }

        /// <summary>
        /// Ray (unit direction) against a box: the entry distance in [0, maxDistance] and the face
        /// normal there. A ray that starts inside the box does not hit it, as in Unity.
        /// </summary>
        internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, float maxDistance, out float t, out Vector3 normal)
        {
            t = 0f;
            normal = Vector3.zero;
            if (Inside(o, min, max)) return false;
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            int axis = -1;
            float sign = 0f;
            for (int i = 0; i < 3; i++)
            {
                float oi = i == 0 ? o.x : i == 1 ? o.y : o.z;
                float di = i == 0 ? d.x : i == 1 ? d.y : d.z;
                float mn = i == 0 ? min.x : i == 1 ? min.y : min.z;
                float mx = i == 0 ? max.x : i == 1 ? max.y : max.z;
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (oi < mn || oi > mx) return false;
                    continue;
                }
                float t1 = (mn - oi) / di, t2 = (mx - oi) / di;
                float s = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; s = 1f; }
                if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return false;
            }
            if (axis < 0 || tmin < 0f || tmin > maxDistance) return false;
            t = tmin;
            normal = axis == 0 ? new Vector3(sign, 0f, 0f) : axis == 1 ? new Vector3(0f, sign, 0f) : new Vector3(0f, 0f, sign);
            return true;
        }
    }
}
