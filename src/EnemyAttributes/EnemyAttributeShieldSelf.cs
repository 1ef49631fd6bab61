using EnemyLogic.Attributes;
using UnityEngine;

namespace EnemyAttributes
{
    /// <summary>
    /// Once the enemy has lost DamageRatioThreshold of its health since the last shield, a
    /// shield comes up for ShieldDuration; while it is Active the enemy can block.
    /// </summary>
    public class EnemyAttributeShieldSelf : EnemyAttribute
    {
        public float DamageRatioThreshold = 0.25f;
        public float ShieldDuration = 3f;
        /// <summary>
        /// A child shown while the shield is up; may be null.
        /// </summary>
        public GameObject ShieldEffect;

        private float shieldTimestamp = float.MinValue;

        public bool Active => Time.time - shieldTimestamp < ShieldDuration;

        private void Update()
        {
            if (ShieldEffect && ShieldEffect.activeSelf != Active)
            {
                ShieldEffect.SetActive(Active);
            }
        }

        /// <summary>
        /// healthRatio is the share of health the last hit took; it is already in DamageRatio.
        /// </summary>
        public void TryActivateShield(float healthRatio)
        {
            if (Active || healthRatio <= 0f || DamageRatio < DamageRatioThreshold)
            {
                return;
            }

            DamageRatio = 0f;
            shieldTimestamp = Time.time;
        }

        public override void CleanUp()
        {
            shieldTimestamp = float.MinValue;
            if (ShieldEffect)
            {
                ShieldEffect.SetActive(false);
            }
        }
    }
}
