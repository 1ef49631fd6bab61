/*
 * A projectile made of several hitboxes whose box colliders are sized to the weapon range on first
 * activation, after which all hitboxes fire at once with one shared crit roll. Each activation
 * consumes durability and plays a pickup sound; hits play an optional sound at the first contact
 * point. If duration is positive, Update destroys the object once that many seconds have passed.
 */
using System.Collections.Generic;
using HitDetection;
using UnityEngine;

namespace SpecialProjectiles
{
    public class BloodCross : ProjectileBase
    {
        [SerializeField] 
        private Hitbox[] hitboxes;
        [SerializeField] 
        private float duration;
        [SerializeField] 
        private SfxGroup hitSfx;
        
        private bool initialized;

        private float timeElapsed;
        private float DamageMultiplier { get; set; } = 1f;

        private void Update()
        {
            // A zero or negative duration means the cross never expires by itself and must be
            // removed through DestroyBloodCross.
            if (duration <= 0)
                return;
            
            timeElapsed += Time.deltaTime;

            if (timeElapsed > duration)
                DestroyBloodCross();
        }

        public override void Activate(Transform originTransform, float range, float damageMultiplier, DurabilityStats durabilityStats)
        {
            transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            
            // Range sizing and event subscription run once; later activations keep the first range
            // and add no duplicate handlers.
            if (!initialized)
            {
                foreach (Hitbox hitbox in hitboxes)
                {
                    SetRange(hitbox.MyColliders, range);
                    hitbox.HitboxCollisionEvent += OnHitboxCollision;
                }

                initialized = true;
            }

            DamageMultiplier = damageMultiplier;
            ActivateHitboxes();
            
            ConsumeDurability(durabilityStats); // durability is consumed with the activation, in HitboxCollision doing it with damage no longer happened since then the animation is stuck
            
            SoundBridge.Hooks.OrbPickUpSfx.Play(transform.position);
        }

        private void OnHitboxCollision(Collision collision, Hitbox hitbox, HitData hitData)
        {
            if (hitSfx && collision.contactCount > 0)
                hitSfx.Play(collision.GetContact(0).point);
        }

        public void ActivateHitboxes()
        {
            // The crit roll works on a local copy, so DamageMultiplier keeps its base value
            // between activations and every hitbox gets the same crit result.
            float localDamgeMult = DamageMultiplier;
            bool isCritical = PlayerLogic.PlayerStats.RollAndProcessCrit(ref localDamgeMult);
            
            foreach (Hitbox hitbox in hitboxes)
            {
                ActivateHitboxWithPlayerModifiers(hitbox, localDamgeMult, isCritical);
            }
        }
        
        private void SetRange(IEnumerable<Collider> colliders, float range)
        {
            foreach (Collider col in colliders)
            {
                // Only box colliders are resized; other collider types keep their authored shape.
                if (col is BoxCollider carCol)
                {
                    // Example: range 4 gives center y 1.9 and size y 4, so the box spans local y
                    // -0.1 to 3.9.
                    float localY = range * 0.5f;

                    // shorten by 2x the small gap so that we can collide with the ground. Important for using the car!
                    localY -= 0.1f;
                    
                    Vector3 localPosition = carCol.center;
                    localPosition.y = localY;
                    carCol.center = localPosition;
                    
                    // Calculate the new size.
                    Vector3 newSize = carCol.size;
                    newSize.y = range;
                    carCol.size = newSize;
                }
            }
        }

        public void DestroyBloodCross()
        {
            Destroy(gameObject);
        }
    }
}
