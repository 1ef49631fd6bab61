/*
 * Tracks the modifiers of the current strike (heavy strike, thrust, rapid fire) and turns them
 * into the force and damage multipliers that derived controllers apply to their hit data.
 * ActivateAttack stores the flags, so it must run before the multipliers are read. The class also
 * fires heavy-strike perk spells and periodically re-arms hitboxes during rapid fire.
 */
using UnityEngine;

namespace PlayerLogic
{
    public class PlayerAttackController<T> : ProtectedSingletonBehavior<T> where T : PlayerAttackController<T>
    {
        public const float RapidFireMultiplier = 0.33f;
        public const float HeavyStrikeMultiplier = 2f;

        protected bool HeavyStrike { get; set; }
        protected bool Thrust { get; set; }
        protected bool RapidFire { get; set; }

        /// <summary>
        /// Rapid fire and heavy strike stack multiplicatively; with both set the result is 0.33 * 2
        /// = 0.66.
        /// </summary>
        protected virtual float GetBaseForceMultiplier()
        {
            float multiplier = 1;

            if (RapidFire)
            {
                multiplier *= RapidFireMultiplier;
            }
            if (HeavyStrike)
            {
                multiplier *= HeavyStrikeMultiplier;
            }

            return multiplier;
        }

        protected virtual float GetBaseDamageMultiplier()
        {
            float multiplier = 1;

            if (HeavyStrike)
            {
                // The challenge buff and permanent perk values below are used directly as factors,
                // so a value of 1 leaves damage unchanged.
                float channelBoost = Player.GetChallengeBuffPercent(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.PowerStrikeDamageBoost);
                float juggernautBoost = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Juggernaut).PercentValue;

                multiplier *= HeavyStrikeMultiplier * channelBoost * juggernautBoost;
            }
            // The thrust bonus needs both a thrust and the FocusedStrike perk.
            if (Thrust && Player.HasPerkType(PerkDataEquip.EquipPerkType.FocusedStrike))
            {
                multiplier *= 1.25f;
            }
            if (RapidFire)
            {
                multiplier *= RapidFireMultiplier;
            }

            // The global player multiplier is applied last, on top of every strike modifier.
            return multiplier * PlayerStats.GlobalDamageMultiplier();
        }

        protected virtual void ActivateAttack(bool activate, bool rightHand, bool heavyStrike = false, bool thrust = false, bool rapidFire = false)
        {
            // Only the flags are kept; the multiplier getters and collision handlers read them
            // until the next activation.
            HeavyStrike = heavyStrike;
            Thrust = thrust;
            RapidFire = rapidFire;
        }

        protected void ProcHeavyStrikeSpell(bool rightHand)
        {
            Transform hitTransform = Player.PlayerCam.transform;
            // Spells appear one unit in front of the camera along its view direction.
            Vector3 procPosition = hitTransform.position + hitTransform.forward;

            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.SoulCleave))
            {
                ProcController.SoulCleaveProc(procPosition);
            }
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Waveblade))
            {
                // The right hand uses its rig's right vector and the left hand uses its rig's
                // negated right vector.
                Vector3 direction = rightHand ? Player.RightHandRigTransform.right : -Player.LeftHandRigTransform.right;

                ProcController.WaveBladeProc(procPosition, direction);
            }
        }

        protected virtual void UpdateRapidFire(ref float timestamp, float interval, HitDetection.Hitbox leftHitbox, HitDetection.Hitbox rightHitbox)
        {
            // If interval is 0.2 and the last reset was at 1.0, a call at 1.25 resets while a call
            // at 1.15 does not. The caller's timestamp moves forward even when RapidFire is off.
            bool reset = Time.time - timestamp > interval;

            void ProcessCollider(HitDetection.Hitbox hitbox)
            {
                // Clearing collision tracking lets the same targets be hit again on the next
                // rapid-fire tick. A missing hitbox is skipped.
                if (hitbox && RapidFire && reset)
                {
                    hitbox.ResetCollisionTracking();
                }
            }

            if (reset)
            {
                timestamp = Time.time;
            }

            ProcessCollider(leftHitbox);
            ProcessCollider(rightHitbox);
        }
    }
}
