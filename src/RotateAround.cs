/*
 * Each frame, spins the object at rotationSpeed degrees per second about its local right axis when
 * rotateX is set. Otherwise it spins about local forward or up, depending on rotateZ.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{
	[SerializeField] private float rotationSpeed = 50f;
	[SerializeField] private bool rotateZ;
	[SerializeField] private bool rotateX;

	private void Update()
	{
		if (rotateX)
		{
			transform.rotation *= Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, Vector3.right);
		}
		else
		{
			transform.rotation *= Quaternion.AngleAxis(rotationSpeed * Time.deltaTime, rotateZ ? Vector3.forward : Vector3.up);
		}
	}
}
