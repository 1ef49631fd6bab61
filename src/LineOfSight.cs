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

        for (int i = 0; i < hits; i++)
        {
            var raycastHit = raycastHits[i];
            
            // Hits on the origin's own hierarchy are skipped, and the first other hit decides:
            // line of sight only if it belongs to the target.
            if (!raycastHit.transform.IsChildOf(Origin))
                return hasLineOfSight = raycastHit.transform.IsChildOf(target);
        }

        return hasLineOfSight = false;
    }
}
