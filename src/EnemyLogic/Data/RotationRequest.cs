using UnityEngine;

namespace EnemyLogic.Data
{
    /// <summary>
    /// A turn asked for this frame; a BaseSpeed of 0 or less uses the movement-based speed.
    /// </summary>
    public struct RotationRequest
    {
        public bool UpdatedThisFrame;
        public bool RotationRequested;
        public Vector3 LookTarget;
        public float BaseSpeed;
    }
}
