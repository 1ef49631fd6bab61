/*
 * Implements the kick. Triggering subscribes to the kick hitbox's collision event, records a combo
 * step, applies perk side effects, sizes the hitbox capsule and plays the animation. When the
 * active frames begin, damage is built from the base hit data, perks, equipment and stats, and the
 * hitbox is armed. When they end the hitbox is disarmed, and ProcessCancel unsubscribes. Each
 * hitbox collision plays impact sounds and, for enemies, may fire the perfect-parry explosion and
 * wear down equipped boots.
 */
using ChallengeOrbs;
using EnemyLogic;
using HitDetection;
using PlayerLogic;
using SideWeaponLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionKick : PlayerActionBase
    {
        private Hitbox kickHitbox;
        private HitData kickHitData;
        private SfxGroup kickHitSfx;

        /// <summary>
        /// Passed to PlayerStats.GetAttackBonus to scale the stat-based attack bonus added to kick
        /// damage.
        /// </summary>
        private const float AttackCoefficient = 0.65f;
    
        public override string[] AnimationNames => new[]
        {
            "Kick",
        };

        public PlayerActionKick(Animator animator, InputActionReference inputActionReference, Hitbox hitbox, HitData hitData, SfxGroup hitSfx) : base(animator, inputActionReference)
        {
            kickHitbox = hitbox;
            kickHitData = hitData;
            kickHitSfx = hitSfx;
        }

        public override bool IgnoreWeaponSpeed => true;
        public override bool HideWeapon => Player.HasPerkType(PerkDataEquip.EquipPerkType.RoundhouseKick);

        /// <summary>
        /// Besides the base rule, a kick may also cut short a guard flinch or a guard break.
        /// </summary>
        public override bool AllowCancelFromAction(PlayerActionBase action) => base.AllowCancelFromAction(action) 
                                                                               || action is PlayerActionGuardFlinch or PlayerActionGuardBreak;

        protected override void ProcessTrigger()
        {
            kickHitbox.HitboxCollisionEvent += OnKickHitboxCollision;
            
            PlayerCombos.AddComboAction(new ComboAction
            {
                BaseAction = ComboAction.BaseActionType.Kick
            });
            
            if (SecretRoom.Instance)
            {
                PlayerMovementController.Jump();
            }
            
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.InnerFire))
            {
                var cameraTransform = Player.PlayerCam.transform;
                ProcController.FireballProc(cameraTransform.position + cameraTransform.forward);
            }
            
            foreach (Collider col in kickHitbox.MyColliders)
            {
                if (col is CapsuleCollider capsule)
                {
                    // The RoundhouseKick perk lengthens the capsule from 1.3 to 2.
                    capsule.height = Player.HasPerkType(PerkDataEquip.EquipPerkType.RoundhouseKick) ? 2 : 1.3f;
                }
            }
            
            Animator.Play("Kick");
        }

        protected override void ProcessCancel()
        {
            kickHitbox.HitboxCollisionEvent -= OnKickHitboxCollision;
        }
        
        /// <summary>
        /// Damage is built in this order: base 10, RoundhouseKick ×2.5 gives 25, leg weapon +25
        /// gives 50, an attack bonus of 5 gives 55, and a challenge buff of 1.2 gives 66.
        /// LightFoot, the global multiplier and the crit roll then scale it, and the result is
        /// floored, so 66.9 becomes 66.
        /// </summary>
        protected override void ProcessBeginActiveFrames(string eventName)
        {
            float damageAmount = kickHitData.Damage;
            
            float kickDamageModifier = Player.HasPerkType(PerkDataEquip.EquipPerkType.RoundhouseKick) ? damageAmount * 2.5f : damageAmount;

            if (SubWeaponController<LegWeaponController>.Equipped)
            {
                kickDamageModifier += 25;
            }
            
            kickDamageModifier += PlayerStats.GetAttackBonus(AttackCoefficient);
            kickDamageModifier *= Player.GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.KickDamageBoost);
            
            if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.LightFoot))
            {
                float mod = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.LightFoot).PercentValue;
                kickDamageModifier *= mod;
                
                if (!SecretRoom.Instance)
                {
                    PlayerMovementController.Dash(mod * 0.75f);
                }
            }

            // Source and Unblockable are set on every kick, whatever the inspector value.
            HitData hitData = kickHitData;
            
            hitData.Source = HitSource.Player;
            hitData.Unblockable = true;
            
            kickDamageModifier *= PlayerStats.GlobalDamageMultiplier();
            
            // The crit roll receives the running damage by ref and may change it before it is
            // floored.
            hitData.Crit = PlayerStats.RollAndProcessCrit(ref kickDamageModifier);
            hitData.Damage = Mathf.FloorToInt(kickDamageModifier);

            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.RoundhouseKick))
            {
                hitData.Knockback *= 1.5f;
            }
            
            // Activate clears the hitbox's memory of struck hurtboxes, so each active window can
            // strike targets hit by earlier kicks.
            kickHitbox.Activate(hitData);
            LegWeaponController.EnableLegExtensionCollider(true);
            
            SoundBridge.Hooks.PunchSfx.Play(kickHitbox.transform.position);
        }
        
        protected override void ProcessEndActiveFrames(string eventName)
        {
            kickHitbox.Deactivate();
            LegWeaponController.EnableLegExtensionCollider(false);
        }

        /// <summary>
        /// Hitbox raises this before it calls the hurtbox's ConfirmHit for the same collision.
        /// Sounds need positive processed damage and at least one contact point, because
        /// GetContact(0) reads the first one.
        /// </summary>
        private void OnKickHitboxCollision(Collision collision, Hitbox hitbox, HitData hitData)
        {
            if (hitData.Damage > 0 && collision.contactCount > 0)
            {
                Vector3 other = collision.transform.position;
                
                kickHitSfx.Play(collision.GetContact(0).point);

                if (SubWeaponController<LegWeaponController>.Equipped)
                {
                    SubWeaponController<LegWeaponController>.PlayHitSfx(other);
                }
            }

            // The parry explosion and the 0.2 boot durability loss apply only when an enemy
            // receiver is found on the object or its parents and it has not already been hit by
            // this hitbox.
            var enemyReceiver = collision.gameObject.GetComponentInParent<EnemyHitReceiver>();
            
            if (enemyReceiver && !enemyReceiver.AlreadyHit(hitbox))
            {
                ProcController.TryPerfectParryExplosion();

                if (SubWeaponController<LegWeaponController>.Equipped)
                {
                    Equipment equipment = Player.PlayerInventory.GetEquippedItemOfType(Equipment.EquipmentType.Boots);

                    if (equipment)
                    {
                        equipment.DurabilityStats.TakeDamageUse(0.2f);
                    }
                }
            }
        }
    }
}
