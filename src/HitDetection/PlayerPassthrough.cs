/*
 * Marks a collider as a player passthrough and keeps it in InstanceTracker only while the
 * component is enabled, removing it on disable. When the serialized collider is unset, OnEnable
 * falls back to the collider on this object.
 */
using UnityEngine;
using Attribute = Utility.Attribute;

namespace HitDetection
{
    /// <summary>
    /// Overlap passthroughs are used to halt damage detection with objects while still counting them as collisions for blocking purposes
    /// </summary>
    [RequireComponent(typeof(Collider))]
    public class PlayerPassthrough : MonoBehaviour
    {
        [Attribute.GetComponent(Attribute.SearchMode.Self)]
        [SerializeField] private Collider myCollider;
        public Collider MyCollider => myCollider;

        private void OnEnable()
        {
	        if (myCollider == null)
	        {
		        myCollider = GetComponent<Collider>();
	        }
        	
	        InstanceTracker<PlayerPassthrough>.AddInstance(this);
        }

        private void OnDisable()
        {
	        InstanceTracker<PlayerPassthrough>.RemoveInstance(this);
        }

        /// <summary>
        /// Adds the component when it is missing, then sets its enabled state. Passing false on a
        /// collider without one still leaves a disabled component attached.
        /// </summary>
        public static void EnablePassthrough(Collider collider, bool enabled)
        {
	        if (!collider.TryGetComponent(out PlayerPassthrough hitPassthrough))
	        {
		        hitPassthrough = collider.gameObject.AddComponent<PlayerPassthrough>();
	        }

	        hitPassthrough.enabled = enabled;
        }
    }
}
