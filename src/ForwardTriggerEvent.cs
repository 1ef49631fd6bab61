/*
 * Relays trigger enter and exit to serialized UnityEvents, passing the collider, but only for
 * colliders whose object carries a Player component.
 */
using UnityEngine;
using UnityEngine.Events;

public class ForwardTriggerEvent : MonoBehaviour
{
	[SerializeField]
	private UnityEvent<Collider> triggerEnterEvent;
	[SerializeField]
	private UnityEvent<Collider> triggerExitEvent;
	private void OnTriggerEnter(Collider other)
	{
		if ((bool)other.GetComponent<PlayerLogic.Player>())
		{
			triggerEnterEvent.Invoke(other);
		}
	}
	private void OnTriggerExit(Collider other)
	{
		if ((bool)other.GetComponent<PlayerLogic.Player>())
		{
			triggerExitEvent.Invoke(other);
		}
	}
}
