/*
 * Alternates between walking toward random nearby points and standing still, each phase lasting a
 * random time from MinMaxDuration. It never finishes on its own.
 */
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace EnemyLogic.Tasks.Actions
{
    [TaskCategory("Enemy")]
    public class Wander : Action
    {
        public SharedVector2 MinMaxDuration = new() {Value = new Vector2(2f, 5f)};

        private EnemyBehaviour enemyBehaviour;

        private float activeTimer;
        private float activeDuration;

        private bool stopped;

        private Vector3 wanderDirection;

        public override void OnAwake()
        {
            enemyBehaviour = GetComponent<EnemyBehaviour>();
        }

        public override void OnStart()
        {
            // ResetTimer flips stopped from false to true, so every run begins with a pause.
            stopped = false;
            ResetTimer();
        }

        public override TaskStatus OnUpdate()
        {
            // When a phase ends, a new direction is picked and stopped flips. Entering a pause
            // clears the movement request.
            if (activeTimer > activeDuration)
            {
                SetWanderDirection();
                ResetTimer();

                if (stopped)
                    enemyBehaviour.RequestMovement(null);
            }
            else
            {
                activeTimer += Time.deltaTime;

                if (stopped)
                    return TaskStatus.Running;

                Vector3 localPos = transform.position + wanderDirection;
                // A failed request picks a new direction, which is used on the next frame.
                if (!enemyBehaviour.RequestMovement(localPos, false, true))
                {
                    SetWanderDirection();
                }
            }

            return TaskStatus.Running;
        }

        private void SetWanderDirection()
        {
            // A point up to one unit away, possibly with a vertical component.
            wanderDirection = Random.insideUnitSphere;
        }

        private void ResetTimer()
        {
            activeTimer = 0f;
            activeDuration = Random.Range(MinMaxDuration.Value.x, MinMaxDuration.Value.y);

            stopped = !stopped;
        }
    }
}
