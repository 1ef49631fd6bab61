/*
 * Controls a headless, non-berserk enemy, or any enemy while the player's smoke bomb is active. It
 * requests attacks on a random cooldown, turns alternately left and right with pauses, and walks
 * toward random nearby points. All timers advance by Time.deltaTime inside OnUpdate. The task
 * returns Running until its entry condition fails.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;
using PlayerLogic;

namespace EnemyLogic.Tasks.Actions
{
    [TaskCategory("Enemy")]
    public class Flail : Action
    {
        public SharedVector2 MinMaxAttackCooldown = new() { Value = new Vector2(0.5f, 1f) };

        public SharedVector2 MinMaxMovementDirectionDuration = new() { Value = new Vector2(2f, 5f) };
        public SharedVector2 MinMaxRotationDuration = new() { Value = new Vector2(2f, 5f) };

        private bool stopRotation = true;

        private float rotationDirection = 1f;

        private EnemyBehaviour enemyBehaviour;

        private float activeMoveStopTimer;
        private float activeRotationTimer;
        private float attackCooldownTimer;
        private float stopRotationTimer;

        private float activeMoveStopDuration;
        private float activeRotationDuration;
        private float attackCooldownDuration;
        private float stopRotationDuration;

        private Vector3 wanderDirection;

        public override void OnAwake()
        {
            enemyBehaviour = GetComponent<EnemyBehaviour>();
        }

        public override void OnStart()
        {
            ResetDirectionRotationTimer();
            ResetStopRotationTimer();
        }

        public override TaskStatus OnUpdate()
        {
            bool smokeBombed = Player.SpecialAbility.IsActive<SpecialAbilities.SmokeBomb>();
            // Without a smoke bomb the task runs only if the enemy is headless and has no berserk.
            if(!smokeBombed) 
                if(!enemyBehaviour.Headless || enemyBehaviour.HasBerserk)
                    return TaskStatus.Failure;

            // The cooldown restarts after every completed attack and is held at zero while the
            // smoke bomb is active. With a positive minimum cooldown, no attack is requested
            // during the smoke bomb.
            if (enemyBehaviour.AttackCompleted() || smokeBombed)
            {
                attackCooldownTimer = 0f;
                attackCooldownDuration = Random.Range(MinMaxAttackCooldown.Value.x, MinMaxAttackCooldown.Value.y);
            }
            else
            {
                attackCooldownTimer += Time.deltaTime;
            }

            // The cooldown duration starts at zero, so the first frame with a positive deltaTime
            // already requests an attack.
            enemyBehaviour.RequestAttack(attackCooldownTimer > attackCooldownDuration);

            // Every expiry flips stopRotation, so turning and pausing alternate, each for a random
            // time from MinMaxRotationDuration. stopRotation starts true and OnStart flips it, so
            // each run begins by turning.
            if (stopRotationTimer > stopRotationDuration)
            {
                ResetStopRotationTimer();
            }
            else
            {
                stopRotationTimer += Time.deltaTime;
            }

            if (!stopRotation)
            {
                // The rotation target is one unit to the enemy's local right or left, depending on
                // rotationDirection.
                Vector3 rotationDir = transform.rotation * (Vector3.right * rotationDirection);
                Vector3 localRotationPos = transform.position + rotationDir;
                enemyBehaviour.RequestRotation(localRotationPos, 5f);
            }

            if (activeRotationTimer > activeRotationDuration)
            {
                // Every expiry flips rotationDirection. The call in OnStart turns the initial 1
                // into -1, so the first turn is to the left.
                ResetDirectionRotationTimer();
            }
            else
            {
                activeRotationTimer += Time.deltaTime;
            }

            // Random.insideUnitSphere gives a point up to one unit away, possibly with a vertical
            // component. A failed request picks a new point at once.
            Vector3 localPos = transform.position + wanderDirection;
            if (!enemyBehaviour.RequestMovement(localPos, false, false))
            {
                SetWanderDirection();
            }

            // This timer is not reset in OnStart, so its values carry over between runs of the
            // task.
            if (activeMoveStopTimer > activeMoveStopDuration)
            {
                SetWanderDirection();
                ResetMoveStopTimer();
            }
            else
            {
                activeMoveStopTimer += Time.deltaTime;
            }

            return TaskStatus.Running;
        }

        private void SetWanderDirection()
        {
            wanderDirection = Random.insideUnitSphere;
        }

        private void ResetMoveStopTimer()
        {
            activeMoveStopTimer = 0f;
            activeMoveStopDuration = Random.Range(MinMaxMovementDirectionDuration.Value.x, MinMaxMovementDirectionDuration.Value.y);
        }

        private void ResetDirectionRotationTimer()
        {
            activeRotationTimer = 0f;
            activeRotationDuration = Random.Range(MinMaxRotationDuration.Value.x, MinMaxRotationDuration.Value.y);
            rotationDirection *= -1f;
        }

        private void ResetStopRotationTimer()
        {
            stopRotationTimer = 0f;
            stopRotationDuration = Random.Range(MinMaxRotationDuration.Value.x, MinMaxRotationDuration.Value.y);
            stopRotation = !stopRotation;
        }
    }
}
