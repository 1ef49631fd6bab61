/*
 * Each time the event fires, moves every local scale component to a random value between its
 * current size and MaxScale. OnValidate sets MaxScale to the current scale while it is zero.
 */
using UnityEngine;

public class RandomScale : EventBehaviour
{
	public Vector3 MaxScale;

	private void OnValidate()
	{
		if (MaxScale == Vector3.zero)
		{
			MaxScale = transform.localScale;
		}
	}

	protected override void TriggerEvent()
	{
		var scale = transform.localScale;
		scale.x = UnityEngine.Random.Range(scale.x, MaxScale.x);
		scale.y = UnityEngine.Random.Range(scale.y, MaxScale.y);
		scale.z = UnityEngine.Random.Range(scale.z, MaxScale.z);
		transform.localScale = scale;
	}
}
