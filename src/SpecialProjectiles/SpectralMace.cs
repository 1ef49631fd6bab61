/*
 * A melee projectile whose capsule hitbox is sized along local x to the weapon range on first
 * activation. Each Activate enables the hitbox with one crit roll, consumes durability and starts
 * the trail; Deactivate, also run from OnDisable, switches the hitbox off and stops emitting. Hits
 * play an effect and a thunder sound at the first contact point, at most once every 0.1 s.
 */
using HitDetection;
using Ara;
using PlayerLogic;
using UnityEngine;

namespace SpecialProjectiles
{
    public class SpectralMace : ProjectileBase
    {
        public Ara.AraTrail MaceWeaponTrail;
        public EffectsPlayer EffectsPlayer;

        private const float EffectCooldown = 0.1f;
        
        private bool initialized;
        private float effectCooldownTimestamp;

        private void Awake()
        {
            Hitbox.HitboxCollisionEvent += OnMaceHit;
        }

        private void OnDestroy()
        {
            Hitbox.HitboxCollisionEvent -= OnMaceHit;
        }

        private void OnDisable()
        {
            MaceWeaponTrail.Clear();
            Deactivate();
        }

        private void OnMaceHit(Collision hitboxCollision, Hitbox hitbox, HitData hitData)
        {
            // effectCooldownTimestamp starts at 0, so effects can play once Time.time has passed
            // 0.1 s.
            if (hitboxCollision.contactCount < 1 || Time.time - effectCooldownTimestamp < EffectCooldown)
                return;

            Vector3 hitPosition = hitboxCollision.GetContact(0).point;
            EffectsPlayer.PlayEffect(hitPosition);
            SoundBridge.Hooks.ThunderSfx.Play(hitPosition);
            effectCooldownTimestamp = Time.time;
        }

        public override void Activate(Transform originTransform, float range, float damageMultiplier, DurabilityStats durabilityStats)
        {
            if (!initialized)
            {
                // Done once: every collider under the origin ignores every mace collider, so the
                // mace does not collide with the object it is launched from.
                foreach (Collider col in originTransform.GetComponentsInChildren<Collider>())
                {
                    foreach (Collider maceCol in Hitbox.MyColliders)
                    {
                        Physics.IgnoreCollision(col, maceCol);
                    }
                }

                // The trail is drawn in the player camera's space.
                MaceWeaponTrail.customSpace = PlayerLogic.Player.PlayerCam.transform;

                // foreach casts each collider, so every collider in MyColliders must be a
                // CapsuleCollider or this throws InvalidCastException. Example: range 3 gives
                // center x 1.5 and height 3, covering local x 0 to 3.
                foreach (CapsuleCollider capsuleCol in Hitbox.MyColliders)
                {
                    capsuleCol.center = new Vector3(range * 0.5f, 0f, 0f);
                    capsuleCol.height = range;
                }
                
                initialized = true;
            }
            
            Hitbox.gameObject.SetActive(true);
            
            // don't handle these inside ProjectileBase for now
            // handling original on proj bg pickup/equip level as well as player level modification is best done in per projectile classes for now
            bool isCritical = PlayerStats.RollAndProcessCrit(ref damageMultiplier);
            ActivateHitboxWithPlayerModifiers(damageMultiplier, isCritical, true);

            ConsumeDurability(durabilityStats);

            MaceWeaponTrail.enabled = true;
            MaceWeaponTrail.emit = true;
            enabled = true;
        }

        public override void Deactivate()
        {
            Hitbox.gameObject.SetActive(false);
            MaceWeaponTrail.emit = false;
            enabled = false;
        }
    }
}
