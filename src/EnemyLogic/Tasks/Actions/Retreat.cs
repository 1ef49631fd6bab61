/*
 * Backs the enemy away from its target between attack cooldowns. It moves along the away
 * direction, rotated by angleOffset degrees about the vertical axis. When the far retreat point
 * has no path it tries a nearer one, swinging the angle in a direction that flips on a random
 * cooldown. It fails when an attack cooldown runs out and attacks exist, when the enemy is found
 * mid-attack, or after one second without a path.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using PlayerLogic;

namespace EnemyLogic.Tasks.Actions
{
    [TaskCategory("Enemy")]
    public class Retreat : Action
    {
        public SharedFloat MinTargetDistance = 0.25f;
        public SharedFloat AngleOffsetSpeed = 1f;
        public SharedFloat AngleStraightenSpeed = 1f;

        public SharedVector2 RetreatDistance = new() { Value = new Vector2(0.1f, 0.2f) };
        public SharedVector2 MinMaxAttackCooldown = new() { Value = new Vector2(0.5f, 1f) };
        public SharedVector2 MinMaxChangeDirectionCooldown = new() { Value = new Vector2(2f, 3f) };

        private float direction = 1f;

        private EnemyBehaviour enemyBehaviour;

        private float attackCooldownTimer;
        private float changeDirectionTimer;
        private float noPathTimer;
        private float angleOffset;

        private float attackCooldownDuration;
        private float changeDirectionCooldown;

        private Transform Target => enemyBehaviour.Target;

        public override void OnAwake()
        {
            enemyBehaviour = GetComponent<EnemyBehaviour>();
        }

        public override void OnStart()
        {
            angleOffset = 0f;
        }

        public override TaskStatus OnUpdate()
        {
            if (Target == null)
                return TaskStatus.Failure;

            // Every completed attack restarts the cooldown with a new random length. While the
            // enemy is attacking, the timer is held at zero and the task fails.
            if (enemyBehaviour.AttackCompleted())
            {
                attackCooldownTimer = 0f;
                attackCooldownDuration = Random.Range(MinMaxAttackCooldown.Value.x, MinMaxAttackCooldown.Value.y);
            }
            else
            {
                if (enemyBehaviour.InAttackState())
                {
                    attackCooldownTimer = 0f;
                    return TaskStatus.Failure;
                }
            
                attackCooldownTimer += Time.deltaTime;
            }

            // Before any attack has completed the duration is zero, so the task fails as soon as
            // time has passed if the enemy has attack options.
            if (attackCooldownTimer > attackCooldownDuration && enemyBehaviour.HasAnyAttackOption())
                return TaskStatus.Failure;

            // When too close to the target, the angle is straightened and the swing direction
            // flipped.
            if (Vector3.Distance(transform.position, Target.position) < MinTargetDistance.Value)
            {
                angleOffset = 0f;
                ChangeDirection();
            }
            else if (changeDirectionTimer > changeDirectionCooldown)
            {
                ChangeDirection();
            }
            else
            {
                changeDirectionTimer += Time.deltaTime;
            }

            Vector3 localPos = transform.position - Target.position;
            localPos = Quaternion.Euler(0f, angleOffset, 0f) * localPos.normalized;
            Vector3 maxPos = transform.position + localPos * RetreatDistance.Value.y;
            float moveSpeed = enemyBehaviour.GetMoveSpeed();
            
            // On success the angle eases toward 0 at AngleStraightenSpeed × move speed degrees per
            // second. For example, 1 × 3 gives 3°/s.
            if (enemyBehaviour.RequestMovement(maxPos, true, true))
            {
                noPathTimer = 0f;
                float offsetRate = Time.deltaTime * AngleStraightenSpeed.Value * moveSpeed;
                angleOffset = Mathf.MoveTowardsAngle(angleOffset, 0f, offsetRate);

                return TaskStatus.Running;
            }

            // When the far point fails, the angle swings by delta whether or not the near point
            // succeeds, searching for an open direction.
            float delta = Time.deltaTime * AngleOffsetSpeed.Value * moveSpeed * direction;
            Vector3 minPos = transform.position + localPos * RetreatDistance.Value.x;

            if (enemyBehaviour.RequestMovement(minPos, true, true))
            {
                angleOffset += delta;
                noPathTimer = 0f;

                return TaskStatus.Running;
            }

            angleOffset += delta;

            // Any successful move resets this timer, so failure needs one continuous second with
            // no path.
            noPathTimer += Time.deltaTime;
            if (noPathTimer > 1f)
                return TaskStatus.Failure;

            return TaskStatus.Running;
        }

        private void ChangeDirection()
        {
            direction *= -1f;

            changeDirectionTimer = 0f;
            changeDirectionCooldown = Random.Range(MinMaxChangeDirectionCooldown.Value.x, MinMaxChangeDirectionCooldown.Value.y);
        }
    }
}
