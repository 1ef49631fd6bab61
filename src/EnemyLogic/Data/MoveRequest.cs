using UnityEngine;

namespace EnemyLogic.Data
{
    /// <summary>
    /// A movement asked for this frame; EnemyMovementController clears UpdatedThisFrame after
    /// each update.
    /// </summary>
    public struct MoveRequest
    {
        public bool UpdatedThisFrame;
        public bool MoveRequested;
        public bool Run;
        public bool UpdateRotation;
        public Vector3 Target;
    }
}
