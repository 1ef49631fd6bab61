using UnityEngine;

public class RotateAroundAxis : MonoBehaviour
{
	[SerializeField] private float speed = -500f;
	[SerializeField] private bool lockAxis;
	[SerializeField] private bool localSpace;

	private void Update()
	{
		transform.Rotate(Vector3.up, Time.deltaTime * speed, localSpace ? Space.Self : Space.World);
		if (lockAxis)
		{
			// The local X and Z angles are zeroed after each turn, so only Y is kept.
			transform.localEulerAngles = new Vector3(0f, transform.localEulerAngles.y, 0f);
		}
	}
}
