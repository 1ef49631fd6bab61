/*
 * Moves this object smoothly toward a pivot's position and rotation each frame, optionally
 * detaching it from its parent so it moves on its own.
 */
using UnityEngine;

public class LazyFollow : MonoBehaviour
{
	[SerializeField]
	private float followSpeed = 5f;

	[SerializeField]
	private bool detachParent = true;
	[SerializeField]
	private Transform pivot;

	private void Awake()
	{
		if (detachParent)
		{
			transform.SetParent(null);
		}
	}

	private void Update()
	{
		var posAmount = followSpeed * Time.deltaTime;

		// Lerp clamps t, so with a speed of 5 at 0.02 s per frame the object closes 10% of the
		// remaining gap each frame.
		transform.position = Vector3.Lerp(transform.position, pivot.position, posAmount);

		var rotAmount = followSpeed * Time.deltaTime;
		transform.rotation = Quaternion.Slerp(transform.rotation, pivot.rotation, rotAmount);
	}
}
