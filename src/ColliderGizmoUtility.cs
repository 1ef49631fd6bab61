/*
 * Draws a wireframe outline of a box, sphere or capsule collider, scaled by scaleFactor. The gizmo
 * matrix carries the collider's world position, rotation and lossy scale, so each shape is drawn
 * from the collider's local center and size. Other collider types draw nothing, but they still
 * change Gizmos.color and Gizmos.matrix, and neither is restored afterwards.
 */
using UnityEngine;

public static class ColliderGizmoUtility
{
    public static void DrawColliderGizmo(Collider collider, Color gizmoColor, float scaleFactor = 1f)
    {
        if (collider == null)
        {
            return;
        }
        
        Gizmos.color = gizmoColor;

        var colliderTransform = collider.transform;
        Gizmos.matrix = Matrix4x4.TRS(colliderTransform.position, colliderTransform.rotation, colliderTransform.lossyScale);

        // Draw different shapes based on the actual collider type

        // Draw a wire cube for BoxColliders
        if (collider is BoxCollider boxCollider)
        {
            Gizmos.DrawWireCube(boxCollider.center, boxCollider.size * scaleFactor);
            return;
        }

        // Draw a wire sphere for SphereColliders
        if (collider is SphereCollider sphereCollider)
        {
            Gizmos.DrawWireSphere(sphereCollider.center, sphereCollider.radius * scaleFactor);
            return;
        }

        if (collider is CapsuleCollider capsuleCollider)
        {
            // Adjust height and radius
            var height = capsuleCollider.height * scaleFactor;
            var radius = capsuleCollider.radius * scaleFactor;

            // Unity's capsule direction is 0 for X, 1 for Y and 2 for Z; the Y case keeps the
            // default axes.
            var direction = capsuleCollider.direction;
            var up = Vector3.up;
            var forward = Vector3.forward;
            var right = Vector3.right;

            // Check which is the Forward axis and change the vectors accordingly
            if (direction == 0) // X-Axis
            {
                right = Vector3.up;
                up = Vector3.right;
            }
            else if (direction == 2) // Z-Axis
            {
                forward = Vector3.up;
                up = Vector3.forward;
            }


            var headLocation = capsuleCollider.center;
            // This is the offset from the center to each end-cap sphere center; with height 2 and
            // radius 0.5 the caps sit 0.5 either side of the center.
            var offset = up * (height / 2 - radius);
            Gizmos.DrawWireSphere(headLocation + offset, radius);
            Gizmos.DrawWireSphere(headLocation - offset, radius);

            // The four lines join the two cap spheres along the axes perpendicular to the capsule,
            // forming its sides.
            Gizmos.DrawLine(headLocation + offset + right * radius, headLocation - offset + right * radius);
            Gizmos.DrawLine(headLocation + offset - right * radius, headLocation - offset - right * radius);
            Gizmos.DrawLine(headLocation + offset + forward * radius, headLocation - offset + forward * radius);
            Gizmos.DrawLine(headLocation + offset - forward * radius, headLocation - offset - forward * radius);
        }
    }
}
