using UnityEngine;

public class LineOfSight
{
    private const int MaxHits = 5;
    private bool hasLineOfSight;
    private float lineOfSightCheckTimestamp;
    private float lineOfSightCheckInterval;
    
    // reused to avoid allocations
    private readonly RaycastHit[] raycastHits = new RaycastHit[MaxHits];
    private Transform Origin { get; }
    
    public LineOfSight(Transform origin)
    {
        Origin = origin;
    }

    public bool HasLineOfSight(Transform target)
    {
        // A missing origin or target also clears the cached result, so a later cached read returns
        // false.
        if (Origin == null || target == null) return hasLineOfSight = false;

        if (Time.time - lineOfSightCheckTimestamp < lineOfSightCheckInterval)
            return hasLineOfSight;

        lineOfSightCheckTimestamp = Time.time;
        // A random 0.1 to 0.2 second interval spreads checks from many callers across frames; the
        // result in between is cached.
        lineOfSightCheckInterval = UnityEngine.Random.Range(0.1f, 0.2f);

        // Planes and terrain sometimes have high convexity and cause problems and determining if player is behind corner or can be hit.
        Vector3 castAdjust = Vector3.up * 0.1f;
        var castFrom = Origin.position + castAdjust;
        var castTo = target.position + castAdjust;
        var heading = castTo - castFrom;

        float distance = Vector3.Distance(castFrom, castTo);
        // Only MaxHits (5) hits are kept; RaycastNonAlloc returns them in no set order.
        int hits = Physics.RaycastNonAlloc(new Ray(castFrom, heading), raycastHits, distance);
        var results = raycastHits;
        // A full buffer may have dropped nearer hits; collect all of them in that case.
        if (hits == MaxHits)
        {
            results = Physics.RaycastAll(new Ray(castFrom, heading), distance);
            hits = results.Length;
        }

        Transform closest = null;
        float closestDistance = float.MaxValue;
        for (int i = 0; i < hits; i++)
        {
            var raycastHit = results[i];
            
            // Hits on the origin's own hierarchy are skipped, and the nearest other hit decides:
            // line of sight only if it belongs to the target.
            if (!raycastHit.transform.IsChildOf(Origin) && raycastHit.distance < closestDistance)
            {
                closest = raycastHit.transform;
                closestDistance = raycastHit.distance;
            }
        }

        return hasLineOfSight = closest != null && closest.IsChildOf(target);
    }
}
