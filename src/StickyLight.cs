/*
 * Each frame eases this object's local position toward a target between offsetLocalPos and
 * initialLocalPos, chosen by how far the nearest surface in front of or beside referenceTransform
 * is. A hit on an enemy in front takes priority; otherwise the nearer of a forward and a sideways
 * environment sphere cast is used. With no hit the light returns to initialLocalPos.
 */
using UnityEngine;

public class StickyLight : MonoBehaviour
{
    [SerializeField] Transform referenceTransform;
    [SerializeField] float sphereCastRadius = .1f;
    [SerializeField] float sphereCastDistance = 1;
    [SerializeField] LayerMask enemyLayerMask;
    [SerializeField] LayerMask environmentLayerMask;
    [SerializeField] Vector3 initialLocalPos;
    [SerializeField] Vector3 offsetLocalPos;
    [SerializeField] Vector2 distanceMinMax;

    [SerializeField] float followSpeed = 5;
    [SerializeField] float sphereCastZOffset;
    
    void Update()
    {
        // NOTE: Transporting this light above the player to shows it's position by sphere casting to the target front
        //       and left/right directions.

        Vector3? hitPosition = null;
        Vector3 sphereCastFrontPosition = referenceTransform.position + referenceTransform.forward * sphereCastZOffset;
        
        // The sideways cast direction is initialLocalPos turned by the reference rotation and
        // flattened to horizontal.
        Vector3 rotatedInitialLocalPosition = referenceTransform.rotation * initialLocalPos;
        rotatedInitialLocalPosition.y = 0;
        
        // The side cast starts at the same offset distance as the front cast, sphereCastZOffset,
        // but along the flattened side direction.
        Vector3 sphereCastSidePosition = referenceTransform.position + rotatedInitialLocalPosition.normalized * sphereCastZOffset;
        
        if (Physics.SphereCast(sphereCastFrontPosition, sphereCastRadius, referenceTransform.forward, out RaycastHit hitInfo, sphereCastDistance, enemyLayerMask, QueryTriggerInteraction.Ignore)
            && hitInfo.transform.GetComponentInParent<EnemyLogic.EnemyHitReceiver>()) {
            hitPosition = hitInfo.point;
        }
        else {
            // NOTE: To prevent weird transition we need to ensure that this transition happens between now widely separated hit positions.
            var isHitPositionFront = Physics.SphereCast(sphereCastFrontPosition, sphereCastRadius,  referenceTransform.forward, out RaycastHit frontHitInfo,
                sphereCastDistance, environmentLayerMask, QueryTriggerInteraction.Ignore);
            var isHitPositionSide = Physics.SphereCast(sphereCastSidePosition, sphereCastRadius, rotatedInitialLocalPosition, out RaycastHit sideHitInfo,
                sphereCastDistance, environmentLayerMask, QueryTriggerInteraction.Ignore);

            // Squared distances are enough here because they are only compared with each other; a
            // missed cast gets infinity so it never wins.
            float frontDistance = isHitPositionFront ? (frontHitInfo.point - referenceTransform.position).sqrMagnitude : float.PositiveInfinity;
            float sideDistance = isHitPositionSide ? (sideHitInfo.point - referenceTransform.position).sqrMagnitude : float.PositiveInfinity;
            
            if (isHitPositionFront || isHitPositionSide) {
                hitPosition = frontDistance < sideDistance ? frontHitInfo.point : sideHitInfo.point;
            }
        }
        
        // The blend factor is (distance - x) / y: with distanceMinMax (0.5, 2) and a hit 1.5 away,
        // t = 0.5, halfway between the two positions. Vector3.Lerp clamps t, so a hit at 0.5 or
        // closer gives offsetLocalPos and one at 2.5 or farther gives initialLocalPos.
        Vector3 targetLocalPos = hitPosition.HasValue
            ? Vector3.Lerp(offsetLocalPos, initialLocalPos, (Vector3.Distance(referenceTransform.position, hitPosition.Value) - distanceMinMax.x) / distanceMinMax.y)
            : initialLocalPos;
        
        // Moves a fixed fraction of the remaining gap each frame: at 60 fps with followSpeed 5
        // that is about 8%, and it snaps to the target once deltaTime × followSpeed reaches 1.
        Vector3 localPosition = Vector3.Lerp(transform.localPosition, targetLocalPos, Time.deltaTime * followSpeed);
        transform.localPosition = localPosition;
    }
}
