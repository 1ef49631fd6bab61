/*
 * Links a collider to the Hurtbox in its parents and keeps any Rigidbody on the same object
 * kinematic and free of gravity, so physics never moves it. DetachRigidbody destroys that
 * Rigidbody.
 */
using UnityEngine;
using Attribute = Utility.Attribute;

namespace HitDetection
{
    /// <summary>
    /// Part of <see cref="Hurtbox"/> that corresponds to a collider in the hit detection
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class HitReceiver : MonoBehaviour
    {
        [SerializeField, Attribute.GetComponent(Attribute.SearchMode.Parent)]
        private Hurtbox hurtbox = null;
        public Hurtbox Hurtbox => hurtbox;


        [SerializeField, Attribute.GetComponent(Attribute.SearchMode.Self)]
        private Rigidbody myRigidbody = null;

        [SerializeField, Attribute.GetComponent(Attribute.SearchMode.Self)]
		private Collider myCollider = null;
		public Collider MyCollider => myCollider;

		/// <summary>
		/// Runs in the editor on load and on value changes. Hurtbox.AddHitReceiver skips duplicates
		/// and a missing list, so repeated validation does not add the receiver twice.
		/// </summary>
		public void OnValidate()
        {
            if (hurtbox)
            {
                hurtbox.AddHitReceiver(this);
            }

            if (!myRigidbody)
            {
                return;
            }

            myRigidbody.useGravity  = false;
            myRigidbody.isKinematic = true;
        }

        public void DetachRigidbody()
        {
            Destroy(myRigidbody);
        }
    }
}
