/*
 * Fills the caller's list with the non-trigger colliders under the rigidbody's object, inactive
 * ones included, whose attachedRigidbody is this rigidbody.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RigidbodyExtensions
{
	public static void GetAttachedColliders(this Rigidbody rigidbody, List<Collider> colliders)
	{
		rigidbody.gameObject.GetComponentsInChildren(true, colliders);

		for (int i = colliders.Count - 1; i >= 0; i--)
		{
			Collider collider = colliders[i];
			// Each disabled collider is enabled for the check and then restored to its own
			// previous state.
			bool isEnabled = collider.enabled;
			if (isEnabled == false)
			{
				collider.enabled = true;
			}
			if (collider.isTrigger || collider.attachedRigidbody != rigidbody)
			{
				colliders.RemoveAt(i);
			}
			collider.enabled = isEnabled;
		}
	}
}
