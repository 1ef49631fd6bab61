/*
 * Moves and turns an enemy along NavMesh paths by warping its agent step by step instead of
 * letting the agent steer. Move and Rotate build request structs and apply them at once, marking
 * them as already updated. Update then re-applies stored requests on frames where they were not
 * refreshed, and clears the marks. UpdatePosition also manages agent radius, obstacle avoidance
 * and knockback velocity. CanReachPlayer throttles path checks to the player and shares the same
 * path object with Move.
 */
using EnemyLogic.Data;
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;
using UnityEngine.AI;

namespace EnemyLogic
{
    public class EnemyMovementController
    {
        private EnemyBehaviour EnemyBehaviour { get; }
        private NavMeshAgent NavMeshAgent { get; }
        /// <summary>
        /// Shared by Move, UpdatePosition and CanReachPlayer; CanReachPlayer overwrites it with the
        /// path to the player.
        /// </summary>
        private NavMeshPath navMeshPath;
        /// <summary>
        /// Holds up to 10 path corners; GetCornersNonAlloc fills no more than the array length.
        /// </summary>
        private readonly Vector3[] corners = new Vector3[10];
        private Transform transform;
        private float initialRadius;
        private float checkPathTimestamp = -1f;
        private float hasPathTimestamp = -1f;
        /// <summary>
        /// Last time avoidance was switched off; avoidance is restored once
        /// DisableAvoidanceDuration has passed since then.
        /// </summary>
        private float disableAvoidanceTimestamp;

        private const float CheckPathInterval = 1f;
        private const float NoPathTimeLimit = 4f;
        private const float MinRadius = 0.05f;
        private const float DisableAvoidanceDuration = 0.5f;
        public bool IsMoving { get; private set; }

        public EnemyMovementController(EnemyBehaviour enemyBehaviour, NavMeshAgent navMeshAgent)
        {
            EnemyBehaviour = enemyBehaviour;
            NavMeshAgent = navMeshAgent;
            transform = enemyBehaviour.transform;
            initialRadius = navMeshAgent.radius;
            navMeshPath = new NavMeshPath();
            // The agent neither rotates nor, with the tiny MinRadius, pushes much at first;
            // UpdateRotation turns the enemy and UpdatePosition grows the radius back.
            navMeshAgent.updateRotation = false;
            NavMeshAgent.radius = MinRadius;
            // Set exactly DisableAvoidanceDuration in the past, so the strict greater-than check
            // turns high-quality avoidance on from the first later frame.
            disableAvoidanceTimestamp = Time.time - DisableAvoidanceDuration;
        }

        /// <summary>
        /// A request that Move or Rotate already applied this frame is not applied a second time.
        /// Clearing the flags makes the stored request apply again on each later frame until it is
        /// replaced.
        /// </summary>
        public void Update(ref MoveRequest moveRequest, ref RotationRequest rotationRequest)
        {
            if (!moveRequest.UpdatedThisFrame) UpdatePosition(moveRequest);
            if (!rotationRequest.UpdatedThisFrame) UpdateRotation(rotationRequest);
            
            moveRequest.UpdatedThisFrame = false;
            rotationRequest.UpdatedThisFrame = false;
        }

        public RotationRequest Rotate(Vector3? lookTarget, float baseRotationSpeed = -1f)
        {
            RotationRequest rotationRequest = new RotationRequest();
            if (!lookTarget.HasValue)
            {
                return rotationRequest;
            }
            rotationRequest.RotationRequested = true;
            rotationRequest.LookTarget = lookTarget.Value;
            rotationRequest.BaseSpeed = baseRotationSpeed;
            UpdateRotation(rotationRequest);
            rotationRequest.UpdatedThisFrame = true;

            return rotationRequest;
        }

        /// <summary>
        /// Returns a request with MoveRequested false when there is no target, and also during
        /// knockback, in an immobile state, when the agent is off the NavMesh, or when the path is
        /// not complete. UpdatePosition treats such a request as a stop. A valid path is left in
        /// navMeshPath for UpdatePosition to follow.
        /// </summary>
        public MoveRequest Move(Vector3? target, bool run = false, bool updateRotation = false)
        {
            MoveRequest moveRequest = new MoveRequest();
            
            if (!target.HasValue || 
                EnemyBehaviour.InKnockback || 
                EnemyBehaviour.InImmobileState() ||
                !NavMeshAgent.isOnNavMesh || 
                !NavMeshAgent.CalculatePath(target.Value, navMeshPath) ||
                navMeshPath.status != NavMeshPathStatus.PathComplete)
            {
                return moveRequest;
            }
            
            moveRequest.Target = target.Value;
            moveRequest.UpdateRotation = updateRotation;
            moveRequest.MoveRequested = true;
            moveRequest.Run = run;
            UpdatePosition(moveRequest);
            moveRequest.UpdatedThisFrame = true;
            
            return moveRequest;
        }

        private void UpdateRotation(RotationRequest rotationRequest)
        {
            if (!rotationRequest.RotationRequested) return;
            
            // Height is dropped so the enemy only yaws; a target directly above or below gives a
            // zero vector and no turn.
            Vector3 flatLookDirection = rotationRequest.LookTarget - transform.position;

            flatLookDirection.y = 0f;

            if (flatLookDirection == Vector3.zero) return;
            
            Quaternion rotation = Quaternion.LookRotation(flatLookDirection, Vector3.up);
            float moveSpeed = EnemyBehaviour.GetMoveSpeed();

            if (moveSpeed <= 0f) return;
            
            float rotationSpeed;
            
            // A positive BaseSpeed scales with move speed and is not clamped. Otherwise the speed
            // is moveSpeed*5, doubled while attacking, then clamped to 5–100: move speed 3 while
            // attacking gives 30, and 0.5 at rest gives 2.5, raised to 5.
            if (rotationRequest.BaseSpeed > 0f)
            {
                rotationSpeed = moveSpeed * rotationRequest.BaseSpeed;
            }
            else
            {
                float attackMultiplier = EnemyBehaviour.InAttackState() ? 2f : 1f;
                rotationSpeed = moveSpeed * 5f * attackMultiplier;
                
                // Clamp the rotation speed to a reasonable range
                rotationSpeed = Mathf.Clamp(rotationSpeed, 5f, 100f);
            }

            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * rotationSpeed);
        }

        private void UpdatePosition(MoveRequest moveRequest)
        {
            // Radii scale with the enemy's scale factor; the normal radius is regained at 0.1
            // units per second.
            float minRadiusWithScale = MinRadius * EnemyBehaviour.GetScaleFactor();
            float initialRadiusWithScale = initialRadius * EnemyBehaviour.GetScaleFactor();
            float deltaTimeRadiusMultiplier = Time.deltaTime * 0.1f;

            // A stunned or nearly stationary enemy shrinks to the minimum radius and drops
            // avoidance, and it restarts the 0.5-second avoidance timer.
            if (EnemyBehaviour.Stunned || EnemyBehaviour.GetMoveSpeed() < 0.01f)
            {
                NavMeshAgent.radius = minRadiusWithScale;
                NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.NoObstacleAvoidance;
                disableAvoidanceTimestamp = Time.time;
            }
            else if (EnemyBehaviour.Headless || EnemyBehaviour.InKnockback)
            {
                NavMeshAgent.radius = minRadiusWithScale;
            }
            else
            {
                NavMeshAgent.radius = Mathf.MoveTowards(NavMeshAgent.radius, initialRadiusWithScale, deltaTimeRadiusMultiplier);
            }
            
            if (Time.time - disableAvoidanceTimestamp > DisableAvoidanceDuration)
            {
                NavMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.HighQualityObstacleAvoidance;
            }

            if (EnemyBehaviour.InKnockback)
            {
                // With the Vortex perk during a whirlwind, knockback becomes a unit-speed pull
                // toward the player until the target distance is 0.25 or less.
                if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Vortex) &&
                    PlayerActionController.InWhirlwind && 
                    EnemyBehaviour.GetDistanceToTarget() > 0.25f)
                {
                    Vector3 vortexKnockbackVector = (Player.Transform.position - transform.position).normalized;
                    NavMeshAgent.velocity = vortexKnockbackVector;
                }
                else
                {
                    NavMeshAgent.velocity = EnemyBehaviour.KnockbackVector;
                }
                IsMoving = true;
                return;
            }
            
            // Outside knockback the agent's own velocity is zeroed, because position comes only
            // from the Warp below.
            NavMeshAgent.velocity = Vector3.zero;
            
            if (!moveRequest.MoveRequested)
            {
                navMeshPath.ClearCorners();
                IsMoving = false;
                return;
            }
            
            IsMoving = false;
            Vector3 lookTarget = moveRequest.Target;
            
            int cornerCount = navMeshPath.GetCornersNonAlloc(corners);

            // Skips corners that equal the current position, such as the path start. It then steps
            // toward the first other corner by moveSpeed*deltaTime and aims the rotation request
            // at that corner.
            for (int i = 0; i < cornerCount; ++i)
            {
                Vector3 corner = corners[i];
                if (corner == transform.position)
                {
                    continue;
                }

                Vector3 currentPosition = transform.position;
                float deltaMove = Time.deltaTime * EnemyBehaviour.GetMoveSpeed();
                Vector3 nextPosition = Vector3.MoveTowards(currentPosition, corner, deltaMove);

                IsMoving = currentPosition != nextPosition;
                NavMeshAgent.Warp(nextPosition);
                lookTarget = corner;
                break;
            }

            if (moveRequest.UpdateRotation)
            {
                EnemyBehaviour.RequestRotation(lookTarget);
            }
        }

        /// <summary>
        /// Between checks, which are spaced 0.75 to 1.25 seconds apart at random, this reports
        /// true. A failed check still reports true if a complete path was found within the last 4
        /// seconds. Because hasPathTimestamp starts at -1, failed checks report true until
        /// Time.time reaches 3.
        /// </summary>
        public bool CanReachPlayer()
        {
            float randomCheckPathInterval = UnityEngine.Random.Range(CheckPathInterval - 0.25f, CheckPathInterval + 0.25f);
            if (Time.time - checkPathTimestamp < randomCheckPathInterval)
            {
                return true;
            }
            
            checkPathTimestamp = Time.time;
            
            NavMesh.CalculatePath(transform.position, Player.Transform.position, NavMeshAgent.areaMask, navMeshPath);

            if (navMeshPath.status != NavMeshPathStatus.PathComplete)
            {
                return Time.time - hasPathTimestamp < NoPathTimeLimit;
            }
            
            hasPathTimestamp = Time.time;
            return true;
        }
    }
}
