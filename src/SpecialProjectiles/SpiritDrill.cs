/*
 * A drill projectile that fires all its hitboxes on a fixed cooldown in Update while enabled and
 * consumes durability once per firing. Activate enables the object; on its first call it makes the
 * drill ignore the origin's colliders, sizes capsule colliders along local z to the range and
 * stores the durability stats. Deactivate, also called from OnDisable, turns it off. Collisions
 * play an optional effect and sound, throttled by the same 0.25 s as the hits but with their own
 * timestamp.
 */
using HitDetection;
using PlayerLogic;
using UnityEngine;

namespace SpecialProjectiles
{
    public class SpiritDrill : ProjectileBase
    {
        /// <summary>
        /// Each hitbox is subscribed in Awake and unsubscribed in OnDestroy, so the array must be
        /// filled before Awake and stay unchanged afterwards.
        /// </summary>
        public Hitbox[] DrillHitboxes;
        public EffectsPlayer EffectsPlayer;
        public SfxGroup HitSfx;

        private float DamageMultiplier { get; set; }

        private const float HitCooldown = 0.25f;

        private bool initialized;
        /// <summary>
        /// Captured only on the first Activate; durability stats passed to later calls are not
        /// used.
        /// </summary>
        private DurabilityStats weaponDurabilityStats;
        private float hitCooldownTimestamp;
        private float effectCooldownTimestamp;

        private void Awake()
        {
            foreach (Hitbox hitbox in DrillHitboxes)
            {
                hitbox.HitboxCollisionEvent += OnDrillHitboxCollision;
            }
        }

        private void OnDestroy()
        {
            foreach (Hitbox hitbox in DrillHitboxes)
            {
                hitbox.HitboxCollisionEvent -= OnDrillHitboxCollision;
            }
        }

        private void OnDisable()
        {
            Deactivate();
        }

        /// <summary>
        /// Hitboxes fire every 0.25 s while enabled, each time consuming durability.
        /// DamageMultiplier is scaled by the crit-modified localDamgeMult before being passed on.
        /// </summary>
        private void Update()
        {
            // Activate does not reset the timestamp, so after a pause longer than 0.25 s the drill
            // fires on its first Update.
            if (Time.time - hitCooldownTimestamp > HitCooldown)
            {
                // don't handle these inside ProjectileBase for now (while the rest of the hitbox out is handled inside the base class)
                // handling original on proj bg pickup/equip level as well as player level modification is best done in per projectile classes for now
                float localDamgeMult = 1f;
                // Starting from 1 leaves localDamgeMult holding only the crit factor, which is
                // then multiplied onto DamageMultiplier; one roll is shared by all hitboxes of
                // this tick.
                bool isCritical = PlayerStats.RollAndProcessCrit(ref localDamgeMult);
                
                foreach (Hitbox hitbox in DrillHitboxes)
                {
                    ActivateHitboxWithPlayerModifiers(hitbox, DamageMultiplier * localDamgeMult, isCritical);
                }

                // Durability drops once per tick whether or not anything was hit.
                ConsumeDurability(weaponDurabilityStats);

                hitCooldownTimestamp = Time.time;
            }
        }

        private void OnDrillHitboxCollision(Collision collision, Hitbox hitbox, HitData hitData)
        {
            if (collision.contactCount < 1 || Time.time - effectCooldownTimestamp < HitCooldown)
                return;
            
            Vector3 hitPosition = collision.GetContact(0).point;

            if (EffectsPlayer)
                EffectsPlayer.PlayEffect(hitPosition);
            if (HitSfx)
                HitSfx.Play(transform.position);
            
            effectCooldownTimestamp = Time.time;
        }

        public override void Activate(Transform originTransform, float range, float damageMultiplier, DurabilityStats durabilityStats)
        {
            // The object is switched on first, since Deactivate turns the whole GameObject off.
            gameObject.SetActive(true);
            
            if (!initialized)
            {
                foreach (Collider col in originTransform.GetComponentsInChildren<Collider>())
                {
                    foreach (Hitbox hitbox in DrillHitboxes)
                    {
                        foreach (Collider drillCol in hitbox.MyColliders)
                        {
                            Physics.IgnoreCollision(col, drillCol);
                        }
                    }
                }

                foreach (Hitbox hitbox in DrillHitboxes)
                {
                    foreach (Collider col in hitbox.MyColliders)
                    {
                        if (col is CapsuleCollider capsuleCol)
                        {
                            // Example: range 2 gives center z 1 and height 2, so each capsule
                            // covers local z 0 to 2.
                            capsuleCol.center = new Vector3(0f, 0f, range * 0.5f);
                            capsuleCol.height = range;
                        }
                    }
                }

                weaponDurabilityStats = durabilityStats;
                
                initialized = true;
            }

            // Updated on every activation, unlike the sizing and durability stats above.
            DamageMultiplier = damageMultiplier;
            enabled = true;
        }

        public override void Deactivate()
        {
            gameObject.SetActive(false);
            enabled = false;
        }
    }
}
