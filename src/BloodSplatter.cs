/*
 * Spawns a short burst of blood decals after a hit. Initialize picks one to three splatters and
 * four jittered directions from the contact. Update then tries one splatter every SplatterInterval
 * seconds, casting short rays along those directions and projecting a decal on the first surface
 * without a rigidbody. It disables itself once the count is used up.
 */
using System.Linq;
using ch.sycoforge.Decal;
using UnityEngine;

[StartDisabled]
public class BloodSplatter : MonoBehaviour
{
    [SerializeField]
    private GameObject bloodSplatter;

    private int splatters;
    private int maxSplatters;
    private readonly Vector3[] directions = new Vector3[4];
    private readonly RaycastHit[] raycastHits = new RaycastHit[4];
    private float splatterTime;
    private const float SplatterInterval = 0.1f;

    private void Update()
    {
        splatterTime += Time.deltaTime;
        if (splatterTime < SplatterInterval || splatters >= maxSplatters)
            return;

        int layerMask = (int)LayerUtility.DefaultLayerMask | (int)LayerUtility.FloorLayerMask | (int)LayerUtility.WallLayerMask;
        directions.Shuffle();
        for (int i = 0; i < directions.Length; i++)
        {
            Vector3 direction = directions[i];
            if (direction == Vector3.zero)
                continue;

            // Rays reach 0.75 units, and the four-slot buffer caps how many hits per ray are
            // looked at.
            int hitCount = Physics.RaycastNonAlloc(transform.position, direction, raycastHits, 0.75f, layerMask);
            bool foundBloodHit = false;
            for (int j = 0; j < hitCount; j++)
            {
                RaycastHit hit = raycastHits[j];
                // Hits on rigidbodies are skipped, so blood lands only on colliders that have
                // none.
                if (!hit.rigidbody)
                {
                    SpawnBlood(hit);
                    foundBloodHit = true;
                    break;
                }
            }

            if (!foundBloodHit)
                continue;

            // Zeroing the used direction makes the check above skip it later, so each direction
            // gives at most one splatter.
            directions[i] = Vector3.zero;
            break;
        }

        splatterTime = 0f;
        // The count rises even when no ray hit anything, so a miss still uses up one of
        // maxSplatters.
        splatters++;

        if (splatters >= maxSplatters)
            enabled = false;
    }

    public void Initialize(ContactPoint contactPoint)
    {
        // Integer Random.Range excludes its upper bound, so this gives 1 to 3.
        maxSplatters = Random.Range(1, 4);

        directions[0] = GetAngleVarianceVector(contactPoint.normal);
        directions[1] = GetAngleVarianceVector(-contactPoint.normal);
        // ReSharper disable once Unity.InefficientPropertyAccess
        Vector3 position = contactPoint.thisCollider.transform.position;
        Vector3 otherPosition = (contactPoint.otherCollider.transform.position - position).normalized;
        directions[2] = GetAngleVarianceVector(otherPosition);
        directions[3] = GetAngleVarianceVector(-otherPosition);
        // Starting the timer at the interval lets the first splatter happen on the next Update.
        splatterTime = SplatterInterval;

        enabled = true;
    }

    private Vector3 GetAngleVarianceVector(Vector3 direction)
    {
        // Tilts the direction by a whole-degree angle from -30 to 29 about a random axis.
        int angle = Random.Range(-30, 30);
        Vector3 axis = Random.onUnitSphere;
        Vector3 test = Quaternion.AngleAxis(angle, axis) * direction;
        return test;
    }

    private void SpawnBlood(RaycastHit hit)
    {
        if (!hit.collider || !bloodSplatter)
            return;

        // Generate new decal
        EasyDecal easyDecal = EasyDecal.ProjectAt(bloodSplatter, hit.collider.gameObject, hit.point, hit.normal);

        if (easyDecal)
            easyDecal.transform.localScale *= Random.Range(0.5f, 1.0f);
    }
}
