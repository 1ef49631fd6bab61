using System;
using HitDetection;
using UnityEngine;

namespace EnemyLogic.Data
{
    /// <summary>
    /// An enemy's guard. While the enemy can block and is not vulnerable, its guard is up and
    /// every blockable hit is blocked; a block keeps it in its blocking state for blockDuration.
    /// </summary>
    [Serializable]
    public class GuardData
    {
        /// <summary>
        /// Share of the damage a blocked hit still deals; 0 makes the raised guard invulnerable.
        /// </summary>
        [SerializeField] private float damageRatio;
        [SerializeField] private float blockDuration = 0.5f;

        private Func<bool> isVulnerable;
        private Func<bool> canBlock;
        private float blockTimestamp = float.MinValue;

        public float DamageRatio => damageRatio;
        public bool IsBlocking => Time.time - blockTimestamp < blockDuration;

        /// <summary>
        /// isVulnerable lowers the guard while it returns true; without canBlock the enemy can
        /// always block.
        /// </summary>
        public void Initialize(Func<bool> isVulnerable, Func<bool> canBlock = null)
        {
            this.isVulnerable = isVulnerable;
            this.canBlock = canBlock;
        }

        private bool GuardRaised()
        {
            bool able = canBlock == null || canBlock();
            bool vulnerable = isVulnerable != null && isVulnerable();
            return able && !vulnerable;
        }

        public bool IsInvulnerable()
        {
            return damageRatio <= 0f && GuardRaised();
        }

        public bool Block(HitData hitData)
        {
            if (hitData.Unblockable || !GuardRaised())
            {
                return false;
            }

            blockTimestamp = Time.time;
            return true;
        }
    }
}
