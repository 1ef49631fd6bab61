/*
 * Base trigger volume that tracks which receivers of type T are inside and calls ApplyStatus on
 * each of them every frame. OnTriggerEnter registers a receiver with this GameObject as requester,
 * and OnTriggerExit unregisters it. Update also treats a receiver whose recorded collider got
 * disabled as having left. Disabling the component disables the collider and releases every
 * receiver through CleanUp, and subclasses hook in through DoOnTriggerEnter, DoOnTriggerExit and
 * DoOnCleanUp.
 */
using System.Collections.Generic;
using PlayerLogic;
using UnityEngine;
using Utility.Attribute;

namespace StatusLogic
{
    /// <summary>
    /// General purpose trigger that when entered, tries to apply a given status effect to StatusReceivers.
    /// Can target whole objects or specific child objects/hitboxes.
    /// </summary>
    public abstract class StatusTrigger<T> : MonoBehaviour where T : StatusReceiver
    {
        [SerializeField]
        [GetComponent(SearchMode.Self)]
        protected Collider TriggerCollider;

        protected HashSet<T> MyStatusReceivers = new HashSet<T>();
        
        private HashSet<Collider> invalidColliders = new HashSet<Collider>();

        public abstract void ApplyStatus(T statsReceiver);
        
        protected virtual void Awake()
        {
            // Awake runs before OnEnable, so the collider ends up enabled only while this
            // component is enabled.
            TriggerCollider.enabled = false;
        }

        private void OnEnable()
        {
            TriggerCollider.enabled = true;
        }

        private void OnDisable()
        {
            TriggerCollider.enabled = false;
            
            // just in case (e.g. enemy dies while still inside the status trigger)
            CleanUp();
        }
        
        protected virtual void Update()
        {
            // Disabled colliders are collected and exited after the loop, because removing from
            // MyStatusReceivers inside the foreach would throw InvalidOperationException.
            foreach (T statusReceiver in MyStatusReceivers)
            {
                // A receiver whose recorded collider was destroyed is skipped, not removed.
                if (!statusReceiver.MyCollider)
                {
                    continue;
                }

                if (statusReceiver.MyCollider.enabled)
                {
                    ApplyStatus(statusReceiver);
                }
                else
                {
                    invalidColliders.Add(statusReceiver.MyCollider);
                }
            }

            foreach (Collider invalidCollider in invalidColliders)
            {
                OnTriggerExit(invalidCollider);
            }

            invalidColliders.Clear();
        }

        private void OnTriggerEnter(Collider other)
        {
            T statusReceiver = GetReceiver(other);
            
            // A receiver with several colliders is registered only once; its further colliders
            // entering are ignored.
            if (!statusReceiver || MyStatusReceivers.Contains(statusReceiver))
            {
                return;
            }

            MyStatusReceivers.Add(statusReceiver);
            statusReceiver.AddReceiver(gameObject, other);
            
            DoOnTriggerEnter(other);
        }

        private void OnTriggerExit(Collider other)
        {
            T statusReceiver = GetReceiver(other);

            if (!statusReceiver || !MyStatusReceivers.Contains(statusReceiver))
            {
                return;
            }
            
            MyStatusReceivers.Remove(statusReceiver);
            statusReceiver.RemoveReceiver(gameObject);

            DoOnTriggerExit(other);
        }

        private static T GetReceiver(Component other)
        {
            // GetComponentInParent checks the collider's own GameObject first, then its ancestors.
            T statusReceiver = other.GetComponentInParent<T>();

            if (statusReceiver == null)
                return null;

            // limit to children if ReceiveFromChildren is set to false
            if (!statusReceiver.ReceiveFromChildren && statusReceiver.gameObject != other.gameObject)
                return null;

            return statusReceiver;
        }

        protected virtual void DoOnTriggerExit(Collider other){}
        protected virtual void DoOnTriggerEnter(Collider other){}
        
        protected virtual void DoOnCleanUp(){}
        /// <summary>
        /// Runs the subclass hook first, then removes this GameObject from every tracked receiver
        /// without calling DoOnTriggerExit.
        /// </summary>
        public void CleanUp()
        {
            DoOnCleanUp();

            // clean up to avoid invisible ghosts adding slow/poison etc
            foreach (T statusReceiver in MyStatusReceivers)
            {
                statusReceiver.RemoveReceiver(gameObject);
            }

            MyStatusReceivers.Clear();
        }
    }
}
