/*
 * Turns a set of kinematic colliders into an attack volume that reports hits on hurtboxes. A
 * caller arms it with Activate, which clears the hit memory, stores the hit data and enables the
 * colliders, and disarms it with Deactivate. While armed, OnCollisionEnter looks up the struck
 * object's HitReceiver and its Hurtbox. It lets the hurtbox reshape the hit data, raises
 * HitboxCollisionEvent and confirms the hit. It then tells the physics engine to ignore every
 * collider of that hurtbox until ResetCollisionTracking runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HitDetection
{
    [RequireComponent(typeof(Rigidbody))]
    public class Hitbox : MonoBehaviour
    {
        [SerializeField] private Rigidbody myRigidbody;
        [SerializeField] private List<Collider> myColliders;

        private HitData myHitData;

        /// <summary>
        /// Colliders of hurtboxes already struck since the last reset; OnCollisionEnter checks it
        /// before dealing a hit, and IsIgnoringCollider exposes it.
        /// </summary>
        private HashSet<Collider> ignoredColliders = new HashSet<Collider>();

        /// <summary>
        /// Starts with an empty handler, so Invoke can be called without a null check even when
        /// nobody has subscribed.
        /// </summary>
        public event Action<Collision, Hitbox, HitData> HitboxCollisionEvent = (_, _, _) => { };

        /// <summary>
        /// Only Deactivate(true) sets this; once it is true, Activate refuses to arm the hitbox.
        /// </summary>
        private bool Inactive { get; set; }

        public List<Collider> MyColliders => myColliders;

        /// <summary>
        /// Editor-time setup. It fills the rigidbody reference only when it is empty, and makes the
        /// body kinematic without gravity so it follows its transform. It auto-collects colliders
        /// only when the list is empty, so a hand-picked list is kept.
        /// </summary>
        private void OnValidate()
        {
            if (!myRigidbody)
            {
                myRigidbody = GetComponent<Rigidbody>();

                if (myRigidbody)
                {
                    myRigidbody.useGravity = false;
                    myRigidbody.isKinematic = true;

                    if (myColliders == null)
                    {
                        myColliders = new List<Collider>();
                    }

                    if (myColliders.Count < 1)
                    {
                        RigidbodyExtensions.GetAttachedColliders(myRigidbody, myColliders);
                    }
                }
            }

            // Outside play mode the colliders are switched off, so the hitbox starts disarmed
            // until Activate enables them.
            if (!Application.isPlaying)
            {
                Deactivate();
            }
        }

        /// <summary>
        /// Inspector menu command that re-collects the attached colliders and renames each one to
        /// HitboxCollider_ plus this object's name.
        /// </summary>
        [ContextMenu("Refresh Colliders")]
        private void RefreshColliders()
        {
            RigidbodyExtensions.GetAttachedColliders(myRigidbody, myColliders);

            foreach (Collider col in myColliders)
            {
                if (col)
                {
                    col.name = "HitboxCollider_" + transform.name;
                }
            }
        }

        private void OnDrawGizmosSelected()
        {
            if (myColliders == null)
            {
                return;
            }

            foreach (Collider col in myColliders)
            {
                ColliderGizmoUtility.DrawColliderGizmo(col, Color.red, 1.1f);
            }
        }

        private void Awake()
        {
            foreach (Collider col in myColliders)
            {
                PlayerPassthrough.EnablePassthrough(col, true);
            }
        }

        private void OnCollisionEnter(Collision collision)
        {
            HitReceiver receiver = collision.gameObject.GetComponent<HitReceiver>();

            if (!receiver)
            {
                return;
            }

            Hurtbox hurtbox = receiver.Hurtbox;

            if (!hurtbox)
            {
                return;
            }

            // A hit is dealt only when the struck collider is not already remembered. Subscribers
            // and ConfirmHit receive the result of the hurtbox's ProcessHitData, not the stored
            // data.
            if (!ignoredColliders.Contains(collision.collider))
            {
                // Horizontal direction from hitbox to target: hitbox at (0,1,0) and target at
                // (3,2,4) give (3,1,4), flattened to (3,0,4) and normalized to (0.6,0,0.8).
                myHitData.HitDirection = collision.transform.position - transform.position;
                myHitData.HitDirection.y = 0;
                myHitData.HitDirection.Normalize();

                HitData processedHitData = hurtbox.ProcessHitData(this, myHitData).HitData;

                HitboxCollisionEvent.Invoke(collision, this, processedHitData);
                hurtbox.ConfirmHit(collision, this, processedHitData);
            }

            // This runs even when the hit was skipped, so every collider of the hurtbox is
            // remembered and physically ignored by all of this hitbox's colliders.
            foreach (Collider col in hurtbox.MyColliders)
            {
                ignoredColliders.Add(col);
            }

            IgnoreCollisions(true);
        }

        private void IgnoreCollisions(bool ignore)
        {
            IgnoreCollisions(ignoredColliders, ignore);
        }

        /// <summary>
        /// Applies Physics.IgnoreCollision to every pairing of this hitbox's colliders with each
        /// non-null collider in the set; passing false restores those collisions.
        /// </summary>
        public void IgnoreCollisions(ICollection<Collider> collidersToIgnore, bool ignore)
        {
            foreach (Collider col in myColliders)
            {
                foreach (Collider other in collidersToIgnore)
                {
                    if (other != null)
                    {
                        Physics.IgnoreCollision(col, other, ignore);
                    }
                }
            }
        }

        /// <summary>
        /// Undoes the physics ignores before emptying the set; clearing first would leave those
        /// pairs ignored with no record left to restore them.
        /// </summary>
        public void ResetCollisionTracking()
        {
            IgnoreCollisions(false);
            ignoredColliders.Clear();
        }

        /// <summary>
        /// Returns false without arming when the hitbox was made inactive. Otherwise it resets the
        /// hit memory, so a new swing can strike targets that the previous one hit.
        /// </summary>
        public bool Activate(HitData hitData)
        {
            if (Inactive)
            {
                return false;
            }

            ResetCollisionTracking();
            myHitData = hitData;

            foreach (Collider col in myColliders)
            {
                col.enabled = true;
            }

            return true;
        }

        /// <summary>
        /// Returns early on a null list and skips destroyed entries; passing true also blocks any
        /// later Activate.
        /// </summary>
        public void Deactivate(bool makeInactive = false)
        {
            if (myColliders == null)
            {
                return;
            }

            foreach (Collider col in myColliders)
            {
                if (col)
                {
                    col.enabled = false;
                }
            }

            if (makeInactive)
            {
                Inactive = true;
            }
        }

        public bool IsIgnoringCollider(Collider colliderToCheck)
        {
            return ignoredColliders.Contains(colliderToCheck);
        }
    }
}
