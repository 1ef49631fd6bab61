/*
 * Lets an animation event call one of several UnityEvents by index; out-of-range indices are
 * ignored.
 */
using UnityEngine;
using UnityEngine.Events;

public class ForwardAnimEvent : MonoBehaviour
{
	public UnityEvent[] UnityEvents;
	public void TriggerEvent(int index)
	{
		if (index > -1 && index < UnityEvents.Length)
		{
			UnityEvents[index].Invoke();
		}
	}
}
