/*
 * Stores per-enemy animation speeds set in the inspector and writes them, or factors passed in by
 * callers, into Animator float parameters looked up by precomputed hashes.
 */
using System;
using UnityEngine;

namespace EnemyLogic.Data
{
    [Serializable]
    public class AnimSpeedMultipliers
    {
        [SerializeField] private float awake;
        [SerializeField] private float walk;
        [SerializeField] private float run;

        /// <summary>
        /// Each hash is computed once per type, so the Animator controller must declare float
        /// parameters with these exact names.
        /// </summary>
        private static readonly int AwakeSpeedHash = Animator.StringToHash("Awake Speed");

        private static readonly int WalkSpeedHash = Animator.StringToHash("Walk Speed");
        private static readonly int RunSpeedHash = Animator.StringToHash("Run Speed");

        private static readonly int HitSpeedHash = Animator.StringToHash("Hit Speed");

        private static readonly int AttackSpeedHash = Animator.StringToHash("Attack Speed");

        public void ApplyAwakeSpeed(Animator animator)
        {
            animator.SetFloat(AwakeSpeedHash, awake);
        }

        public void ApplyMoveSpeed(Animator animator, float multiplier)
        {
            // Both stored speeds are scaled by the caller's factor. For example, walk 1.2 with
            // multiplier 0.5 writes 0.6 to Walk Speed.
            animator.SetFloat(WalkSpeedHash, walk * multiplier);
            animator.SetFloat(RunSpeedHash, run * multiplier);
        }

        public void ApplyHitSpeed(Animator animator, float multiplier)
        {
            // Hit and attack speeds have no stored base value and take the caller's multiplier
            // unchanged.
            animator.SetFloat(HitSpeedHash, multiplier);
        }

        public void ApplyAttackSpeed(Animator animator, float multiplier)
        {
            animator.SetFloat(AttackSpeedHash, multiplier);
        }
    }
}
