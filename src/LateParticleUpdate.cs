/*
 * Holds a particle system at a fixed offset from its parent but one frame behind: LateUpdate
 * records the target, and the next Update applies it.
 */
using UnityEngine;
using UnityEngine.Serialization;

[RequireComponent(typeof(ParticleSystem))]
public class LateParticleUpdate : MonoBehaviour
{
	private Vector3 lastFramePos;
	private Vector3 initialOffset;

	private void Awake()
	{
		initialOffset = transform.position - transform.parent.position;
	}

	private void Update()
	{
		transform.position = lastFramePos;
	}

	private void LateUpdate()
	{
		lastFramePos = transform.parent.position + initialOffset;
	}
}
