/*
 * Chases the enemy's target. On each LateUpdate while running, it computes a point at attack range
 * from the target, sometimes offset sideways to strafe, and requests movement there, falling back
 * to the target itself. OnUpdate decides when to attack and switches between running and walking
 * on random intervals. It fails when the target is gone, Vanish is active, no path has been found
 * for PathCheckThreshold seconds, or pursuit has been impossible for MinPursueTime. The path
 * method and OnUpdate share hasPath, targetMoveDirection and pathCheckTimestamp.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using PlayerLogic;

namespace EnemyLogic.Tasks.Actions
{
    [TaskCategory("Enemy")]
    public class Pursue : Action
    {
        /// <summary>
        /// Number of seconds without a found path, with pursuit not maintained, before OnUpdate
        /// fails.
        /// </summary>
        private const float PathCheckThreshold = 0.5f;

        public SharedFloat MinPursueTime = 5f;

        public SharedVector2 WalkInterval = new Vector2(2f, 5f);
        public SharedVector2 RunInterval = new Vector2(2f, 5f);
        public SharedFloat StrafeDistance = 1f;
        public SharedFloat StrafeDelay = 0.25f;

        private bool hasPath;

        private bool run;

        private float sfxTimer;
        private float pursueTimer;
        private float runWalkTimer;
        private float runWalkInterval;
        private float pathCheckTimestamp;
        private float setLastTargetPosTimestamp;

        private Transform Target => enemyBehaviour.Target;

        private Vector3 lastTargetPos;
        private Vector3 targetMoveDirection;

        private TaskStatus taskStatus;

        private EnemyBehaviour enemyBehaviour;

        /// <summary>
        /// Each of these states keeps pursuit alive: it refreshes the path timestamp and resets
        /// pursueTimer even when no path exists.
        /// </summary>
        private bool MaintainPursuit => run || enemyBehaviour.Stunned || enemyBehaviour.InKnockback || enemyBehaviour.InAttackState();

        public override void OnAwake()
        {
            enemyBehaviour = GetComponent<EnemyBehaviour>();

            // Chance to start running: 50% in hard mode or after two or more areas, 25% after one
            // area, and none before that.
            int areasCompleted = GameSession.AreasCompleted;

            if (Global.HardMode || areasCompleted > 1)
            {
                run = Random.value < 0.5f;
            }
            else
            {
                run = Random.value < (areasCompleted > 0 ? 0.25f : 0f);
            }
            
            // Run state and interval are set only here, so they carry over between task restarts.
            SetRunWalkInterval();
        }

        public override void OnStart()
        {
            // If the enemy cannot pursue, no initial path is requested and SetInPursuit is not
            // called.
            if (!enemyBehaviour.CanPursue())
                return;

            FindAndTraversePath();

            enemyBehaviour.SetInPursuit(true);
            sfxTimer = 0f;
        }

        public override void OnEnd()
        {
            enemyBehaviour.SetInPursuit(false);
            enemyBehaviour.RequestAttack(false);
        }

        public override void OnLateUpdate()
        {
            // The path is recomputed only while the last OnUpdate returned Running, so a failing
            // frame does not request movement again after stopping.
            if (taskStatus == TaskStatus.Running)
                FindAndTraversePath();
        }

        public override TaskStatus OnUpdate()
        {
            // For example, if the last path was found at t=3.0, the task fails from t=3.5 onward.
            if (Target == null || (Time.time - pathCheckTimestamp > PathCheckThreshold) || Player.SpecialAbility.IsActive<SpecialAbilities.Vanish>())
            {
                enemyBehaviour.RequestMovement(null);
                return taskStatus = TaskStatus.Failure;
            }

            // One-shot sound timer: it counts up from 0 and plays once after 0.1 s. It then sits
            // at -1 until OnStart resets it.
            if (sfxTimer > 0.1f)
            {
                enemyBehaviour.PlayAlertSfx();
                sfxTimer = -1f;
            }
            if (sfxTimer > -1f)
                sfxTimer += Time.deltaTime;

            bool sufficientSpeed = enemyBehaviour.GetMoveSpeed() >= enemyBehaviour.GetBaseSpeed();
            // True when the target is moving away from the enemy along its sampled move direction.
            bool fleeing = Vector3.Dot(Target.position - transform.position, targetMoveDirection) > 0f;
            float attackRangeMultiplier;
            // Attack range is stretched to 1.5×, or 2× when running, only if all of these hold:
            // the enemy moves at least at base speed, the target is not moving away, a path
            // exists, line of sight is clear and the enemy has no stationary attack.
            if (!sufficientSpeed || fleeing || !hasPath || !enemyBehaviour.HasLineOfSight() || enemyBehaviour.HasStationaryAttack())
                attackRangeMultiplier = 1f;
            else
                attackRangeMultiplier = run ? 2f : 1.5f;

            if (enemyBehaviour.InAttackRange(attackRangeMultiplier) && enemyBehaviour.HasLineOfSight())
            {
                enemyBehaviour.RequestAttack(true);
                enemyBehaviour.RequestRotation(Target.position, -1f);
            }
            else
                enemyBehaviour.RequestAttack(false);

            if (runWalkTimer > runWalkInterval)
            {
                run = !run;
                SetRunWalkInterval();
            }

            runWalkTimer += Time.deltaTime;

            // pursueTimer grows only while pursuit is impossible and not maintained. For example,
            // with MinPursueTime 5, the task fails after 5 continuous seconds.
            if (enemyBehaviour.CanPursue() || MaintainPursuit)
                pursueTimer = 0f;
            else
                pursueTimer += Time.deltaTime;

            taskStatus = pursueTimer > MinPursueTime.Value ? TaskStatus.Failure : TaskStatus.Running;

            if (taskStatus == TaskStatus.Failure)
                enemyBehaviour.RequestMovement(null);

            return taskStatus;
        }

        /// <summary>
        /// Uses the current value of run, so it must be called after toggling. For example, with a
        /// level multiplier of 2, the run range (2,5) becomes (4,10) and the walk range becomes
        /// (1,2.5).
        /// </summary>
        private void SetRunWalkInterval()
        {
            runWalkTimer = 0f;

            float levelMultiplier = MathFormulas.StandardLevelMultiplier(GameSession.AreasCompleted);
            float speedMultiplier = 1f / levelMultiplier;
           
            float min = run ? RunInterval.Value.x * levelMultiplier : WalkInterval.Value.x * speedMultiplier;
            float max = run ? RunInterval.Value.y * levelMultiplier : WalkInterval.Value.y * speedMultiplier;

            runWalkInterval = Random.Range(min, max);
        }
        
        private void FindAndTraversePath()
        {
            if (Target == null || Player.SpecialAbility.IsActive<SpecialAbilities.Vanish>())
                return;

            Vector3 targetPos = Target.position;
            Vector3 toAgentDir = transform.position - targetPos;
            float attackRange = enemyBehaviour.GetAttackRange(0.99f);

            Vector3 toAgentNormal = toAgentDir.normalized;
            float distToAgent = toAgentDir.magnitude;

            // Horizontal direction perpendicular to the target-to-enemy line.
            Vector3 strafeDir = Vector3.Cross(toAgentNormal, Vector3.up).normalized;

            Vector3 lastToTarget = targetPos - lastTargetPos;
            // targetMoveDirection is the target's displacement since the last call, sampled at
            // most every StrafeDelay seconds. The dot check below keeps pushing the next sample
            // back while the target keeps moving the same way.
            if (Time.time - setLastTargetPosTimestamp > StrafeDelay.Value)
            {
                targetMoveDirection = lastToTarget;
                setLastTargetPosTimestamp = Time.time;
            }

            Vector3 lastToTargetLocal = transform.InverseTransformDirection(lastToTarget);
            Vector3 moveDirLocal = transform.InverseTransformDirection(targetMoveDirection);

            if (Vector3.Dot(lastToTargetLocal, moveDirLocal) > 0.001f)
                setLastTargetPosTimestamp = Time.time;

            // The strafe side follows the target's sideways motion in the enemy's local frame.
            float strafeDistance = moveDirLocal.x > 0f ? StrafeDistance.Value : -StrafeDistance.Value;
            float outerClampDistance = attackRange * 1.1f;
            float aggroRadius = enemyBehaviour.GetAggroRadius(1f);

            // Computed before the clamp, so the test uses the full 1.1 × attack range.
            bool targetIsClosest = distToAgent < outerClampDistance;
            outerClampDistance = Mathf.Clamp(outerClampDistance, 0f, aggroRadius);
            
            // No strafe when any of these holds: the target is still, the enemy is running or
            // attacking or has requested an attack, it is already within 1.1 × range, or the
            // target moves more forward or back than sideways.
            if (targetMoveDirection == Vector3.zero || run || enemyBehaviour.AttackRequested || enemyBehaviour.InAttackState() || targetIsClosest || Mathf.Abs(moveDirLocal.z) > Mathf.Abs(moveDirLocal.x))
            {
                strafeDistance = 0f;
            }
            else
            {
                // The strafe fades with distance, full at outerClampDistance and zero at
                // aggroRadius. For example, with a clamp of 2, a radius of 6 and a distance of 4,
                // t is 0.5 and the strafe is halved.
                float t = MathFormulas.Remap(distToAgent, outerClampDistance, aggroRadius, 0f, 1f);
                strafeDistance *= 1f - Mathf.Lerp(0f, 1f, t);
            }

            // The goal sits on the target-to-enemy line at attack range, shifted sideways by the
            // strafe offset.
            Vector3 pathPos = targetPos + (toAgentNormal * attackRange) + (strafeDir * strafeDistance);

            bool rotationStop;
            // The enemy is told to face the target while walking or when close. Running from
            // further away passes rotationStop as true instead.
            if (!run || targetIsClosest)
            {
                enemyBehaviour.RequestRotation(targetPos, -1f);
                rotationStop = false;
            }
            else
            {
                rotationStop = true;
            }

            // When running beyond range, it tries the goal first and then the target itself.
            // Otherwise, if the goal fails, it tries a point 0.1 units further from the target
            // when inside range, and the target when outside.
            if (run && distToAgent > attackRange)
            {
                hasPath = enemyBehaviour.RequestMovement(pathPos, true, rotationStop);

                if (!hasPath)
                    hasPath = enemyBehaviour.RequestMovement(targetPos, true, rotationStop);
            }
            else
            {
                hasPath = enemyBehaviour.RequestMovement(pathPos, false, rotationStop);

                if (!hasPath)
                {
                    if (distToAgent < attackRange)
                    {
                        Vector3 agentClampDir = transform.position + toAgentNormal * 0.1f;
                        hasPath = enemyBehaviour.RequestMovement(agentClampDir, false, rotationStop);
                    }
                    else
                    {
                        hasPath = enemyBehaviour.RequestMovement(targetPos, false, rotationStop);
                    }
                }
            }

            if (hasPath || MaintainPursuit)
                pathCheckTimestamp = Time.time;

            // Stored after use, so the next call measures displacement since this call.
            lastTargetPos = targetPos;
        }
    }
}
