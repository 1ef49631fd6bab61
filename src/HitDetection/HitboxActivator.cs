using UnityEngine;
using System;
using System.Linq;

namespace HitDetection
{
    /// <summary>
    /// Controller for a <see cref="Hitbox"/> source of damage.
    /// Acts as the link between the damage dealer and the hit detection system.
    /// </summary>
    public class HitboxActivator : MonoBehaviour
    {
        //SFX when hitbox becomes active
        [SerializeField] private SfxGroup activationSfx = null;
        //SFX when hit receiver is hit
        [SerializeField] private SfxGroup hitSfx = null;

        //Mutiplier to hitbox size.
        [SerializeField] private float scaleMultiplier = 1f;

        //Array of hitboxes to be given the selected damage info
        [SerializeField] private Hitbox[] hitboxes = null;

        //Values for generating a hit result against receivers
        [SerializeField] private HitData hitData = HitData.Default;

        //Prevents the hit from being blocked or parried
        [SerializeField] private bool unblockable = false;

        //Damage multiplier for enemy attacks
        public float DamageMultiplier { get; set; } = 1f;

        //Event invoked when hitboxes activate
        public event Action<Hitbox, HitData> HitboxActivationEvent = (Hitbox _, HitData _) => { };

        //Event invoked when hitboxes collide
        public event Action<Collision, Hitbox, HitData> HitboxCollisionEvent = (Collision _, Hitbox _, HitData _) => { };

        /// <summary>
        /// Copy of the serialized hit values; changes made through it reach future activations,
        /// since OnEnable reads hitData afresh each time.
        /// </summary>
        public HitData HitData { get => hitData; set => hitData = value; }

        private void OnDrawGizmosSelected()
        {
            if (hitboxes == null)
            {
                return;
            }

            foreach (Hitbox hitbox in hitboxes)
            {
                if (hitbox && hitbox.MyColliders != null)
                {
                    // Disabled activators draw at half intensity so active and idle hitboxes can
                    // be told apart in the scene view.
                    Color gizmoColor = Color.red * (enabled ? 1.0f : 0.5f);
                    foreach (Collider collider in hitbox.MyColliders)
                    {
                        ColliderGizmoUtility.DrawColliderGizmo(collider, gizmoColor, scaleMultiplier);
                    }
                }
            }
        }

        private void OnValidate()
        {
            // Recomputes HealthRatioMinMax from Damage whenever the inspector changes, so the two
            // never drift apart.
            HitData.ValidateHealthRatio(ref hitData);
        }

        private void Awake()
        {
            // Awake assumes hitboxes is assigned; unlike the gizmo code it has no null check on
            // the array itself.
            foreach (Hitbox hitbox in hitboxes)
            {
                if (hitbox)
                {
                    hitbox.HitboxCollisionEvent += OnHitboxCollision;

                    foreach (Collider collider in hitbox.MyColliders)
                    {
                        // Scaling happens once here, so each Awake multiplies the collider scale
                        // again; the gizmo draws the same multiplier.
                        collider.transform.localScale *= scaleMultiplier;
                    }
                }
            }
        }

        private void OnDestroy()
        {
            foreach (Hitbox hitbox in hitboxes)
            {
                if (hitbox)
                {
                    hitbox.HitboxCollisionEvent -= OnHitboxCollision;
                }
            }
        }

        private void OnEnable()
        {
            Vector3 averageHitPosition = Vector3.zero;
            // Works on a copy so the damage multiplier never compounds into the serialized hitData
            // across activations.
            HitData tempHitData = hitData;
            bool anyHitboxActivated = false;

            foreach (Hitbox hitbox in hitboxes)
            {
                if (hitbox)
                {
                    // Each pass multiplies the base damage, so every hitbox gets the same value.
                    float damage = hitData.Damage;
                    damage *= DamageMultiplier;
                    tempHitData.Damage = Mathf.FloorToInt(damage);
                    tempHitData.Unblockable = unblockable;
                    // Only hitboxes that report a successful activation raise the event and count
                    // toward the sound position.
                    if (hitbox.Activate(tempHitData))
                    {
                        HitboxActivationEvent(hitbox, tempHitData);
                        averageHitPosition += hitbox.transform.position;
                        anyHitboxActivated = true;
                    }
                }
            }

            if (activationSfx && anyHitboxActivated)
            {
                // Divides by every slot in the array, including null or inactive ones, so the
                // sound position is pulled toward the origin when some hitboxes did not activate.
                activationSfx.Play(averageHitPosition / hitboxes.Length);
            }
        }

        private void OnDisable()
        {
            foreach (Hitbox hitbox in hitboxes)
            {
                if (hitbox)
                {
                    hitbox.Deactivate();
                }
            }
        }

        /// <summary>
        /// Sets the source of the hit to identify the character that triggered the hitbox.
        /// </summary>
        /// <param name="hitSource">The type of the source of the damage</param>
        /// <param name="sourceName">Optional field to identify the object that is the source of the hit</param>
        public void SetHitSource(HitSource hitSource, string sourceName)
        {
            // Written to the serialized struct, so it applies to the next OnEnable rather than to
            // hitboxes already active.
            hitData.Source = hitSource;
            hitData.SourceName = sourceName;
        }

        private void OnHitboxCollision(Collision collision, Hitbox hitbox, HitData hitData)
        {
            HitboxCollisionEvent(collision, hitbox, hitData);

            // Sound plays only for damaging hits with at least one contact point, since
            // GetContact(0) needs a contact.
            if ((bool)hitSfx && hitData.Damage > 0 && collision.contactCount > 0)
            {
                hitSfx.Play(collision.GetContact(0).point);
            }

        }
    }
}
