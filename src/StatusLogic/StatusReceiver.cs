using System.Collections.Generic;
using UnityEngine;

namespace StatusLogic
{
    /// <summary>
    /// Reacts to StatusTrigger by triggering some kind of logic (e.g. apply slow or stun).
    /// Base class for other stat receivers.
    /// Attached to the GameObject that is affected by StatusTriggers (e.g. player or enemy).
    /// Can restrict reception to colliders of the same GameObject or include (unrestricted) children.
    /// </summary>
    public abstract class StatusReceiver : MonoBehaviour
    {
        public Collider MyCollider { get; private set; }
        public bool ReceiveFromChildren { get; set; }
        
        protected HashSet<GameObject> Requesters = new HashSet<GameObject>();

        /// <summary>
        /// Requesters is a set, so a repeat add from the same trigger is ignored but OnAddReceiver
        /// still runs. The receiver collider is overwritten on each add, so it holds the collider
        /// from the most recent entry.
        /// </summary>
        public void AddReceiver(GameObject requester, Collider receiverCollider)
        {
            Requesters.Add(requester);
            OnAddReceiver(requester);

            MyCollider = receiverCollider;
        }

        /// <summary>
        /// OnRemoveReceiver runs even if the requester was never in the set.
        /// </summary>
        public void RemoveReceiver(GameObject requester)
        {
            Requesters.Remove(requester);
            OnRemoveReceiver(requester);
        }

        protected virtual void OnAddReceiver(GameObject requester) {}
        protected virtual void OnRemoveReceiver(GameObject requester) {}
    }
}
