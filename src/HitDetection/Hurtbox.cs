using System;
using System.Collections.Generic;
using UnityEngine;

namespace HitDetection
{
    /// <summary>
    /// Top level parent of individual <see cref="HitReceiver"/>s, indicates when a valid hit comes into contact.
    /// </summary>
    public class Hurtbox : MonoBehaviour
    {
        [SerializeField] private List<HitReceiver> hitReceivers;

        //List of colliders of all the hit receivers in the object (no need to check for null values)
        private List<Collider> myColliders = new List<Collider>();
        public List<Collider> MyColliders
        {
            get
            {
                // Rebuilds only when fewer colliders are cached than receivers exist; the cache is
                // reused otherwise.
                if (hitReceivers == null || myColliders == null || myColliders.Count >= hitReceivers.Count)
                {
                    return myColliders;
                }

                //Check for removed / destroyed colliders
                myColliders.Clear();
                foreach (HitReceiver hitReceiver in hitReceivers)
                {
                    if (hitReceiver)
                    {
                        // Adds the receiver's collider without a null check, so a receiver missing
                        // its collider leaves a null entry.
                        myColliders.Add(hitReceiver.MyCollider);
                    }
                }

                return myColliders;
            }
        }

        [ContextMenu("Refresh Hit Receivers")]
        private void RefreshHitReceivers()
        {
            foreach (HitReceiver hitReceiver in hitReceivers)
            {
                if (hitReceiver)
                {
                    hitReceiver.name = "HitReceiver_" + transform.name;
                }
            }
        }

        [ContextMenu("Add Player Passthroughs")]
        private void AddPlayerPassthroughs()
        {
            foreach (HitReceiver hitReceiver in hitReceivers)
            {
                if (hitReceiver)
                {
                    PlayerPassthrough.EnablePassthrough(hitReceiver.MyCollider, true);
                }
            }
        }

        [ContextMenu("Remove Player Passthroughs")]
        private void RemovePlayerPassthroughs()
        {
            foreach (HitReceiver hitReceiver in hitReceivers)
            {
                if (!hitReceiver)
                {
                    // Stops at the first missing receiver, so receivers after it keep their
                    // passthroughs.
                    break;
                }

                foreach (PlayerPassthrough passthrough in hitReceiver.GetComponents<PlayerPassthrough>())
                {
                    DestroyImmediate(passthrough);
                }
            }
        }


        //Delegate for process hit event
        public event Action<ProcessHitDataEventArgs> ProcessHitDataEvent = (ProcessHitDataEventArgs _) => { };

        //Delegate for confirm hit event
        public event Action<Collision, Hitbox, HitData> ConfirmHitEvent = (Collision _, Hitbox _, HitData _) => { };

        private void OnDrawGizmosSelected()
        {
            foreach (Collider collider in MyColliders)
            {
                ColliderGizmoUtility.DrawColliderGizmo(collider, Color.yellow, 0.9f);
            }
        }


        //Registers a hit receiver with this hurtbox
        public void AddHitReceiver(HitReceiver hitReceiver)
        {
            // A null list is left untouched, so nothing registers until the serialized list
            // exists.
            if (hitReceivers != null && !hitReceivers.Contains(hitReceiver))
            {
                hitReceivers.Add(hitReceiver);
            }
        }

        //Unique event instance to avoid allocation
        private ProcessHitDataEventArgs processHitDataEventArgs = new ProcessHitDataEventArgs();

        //Broadcasts the hit data relevant to the incoming Hitbox and sends out a ProcessHitDataEvent
        public ProcessHitDataEventArgs ProcessHitData(Hitbox hitbox, HitData hitData)
        {
            processHitDataEventArgs.Hurtbox = this;
            processHitDataEventArgs.Hitbox = hitbox;
            processHitDataEventArgs.HitData = hitData;

            // Handlers may change the shared args, and the caller reads the result from the
            // returned object.
            ProcessHitDataEvent(processHitDataEventArgs);

            return processHitDataEventArgs;
        }

        public void ConfirmHit(Collision hitboxCollision, Hitbox hitbox, HitData hitData)
        {
            ConfirmHitEvent(hitboxCollision, hitbox, hitData);
        }
        public void DetachRigidbodies()
        {
            foreach (HitReceiver hitReceiver in hitReceivers)
            {
                // No null check here, unlike the other loops; a destroyed receiver would throw.
                hitReceiver.DetachRigidbody();
            }
        }
    }
}
