/*
 * Awake schedules three actions: after 0.5 s the object moves to the active temporary container,
 * after 3 s its particles stop, and 3 s after that it is destroyed. Destruction cancels every
 * pending action owned by this component.
 */
using UnityEngine;

public class RemoveFromParent : MonoBehaviour
{
	[SerializeField] private ParticleSystem particles;

	private void Awake()
	{
		DelayedActionController.StartAction(UnParent, 0.5f, this);
		DelayedActionController.StartAction(StopEffect, 3f, this);
	}

	private void OnDestroy()
	{
		DelayedActionController.StopOwnerActions(this);
	}

	private void UnParent()
	{
		if (transform != null)
		{
			TempObjects.ParentToActiveContainer(transform);
		}
	}

	private void StopEffect()
	{
		if (particles != null)
		{
			particles.Stop();
		}
		
		DelayedActionController.StartAction(Destroy, 3f, this);
	}

	private void Destroy()
	{
		DelayedActionController.StopOwnerActions(this);
		
		if (this != null)
		{
			Destroy(gameObject);
		}
	}
}
