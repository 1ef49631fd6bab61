/*
 * Each time the event fires, sets a random local Euler angle on every axis flagged in axis, drawn
 * from that axis's bounds. Axes that are not flagged keep their current angle.
 */
using UnityEngine;

public class RandomRotation : EventBehaviour
{
	/// <summary>
	/// The values are flags, so X | Z randomizes both of those axes while Y keeps its value.
	/// </summary>
	[System.Flags]
	public enum RotationAxis
	{
		X = 1 << 0,
		Y = 1 << 1,
		Z = 1 << 2
	}

	[SerializeField]
	private RotationAxis axis = RotationAxis.Y;
	[SerializeField]
	private Vector2 xBounds;
	[SerializeField]
	private Vector2 yBounds = new Vector2(0f, 360f);
	[SerializeField]
	private Vector2 zBounds;

	protected override void TriggerEvent()
	{
		var localEulerAngles = transform.localEulerAngles;
		
		float x = axis.HasFlag(RotationAxis.X) ? Random.Range(xBounds.x, xBounds.y) : localEulerAngles.x;
		float y = axis.HasFlag(RotationAxis.Y) ? Random.Range(yBounds.x, yBounds.y) : localEulerAngles.y;
		float z = axis.HasFlag(RotationAxis.Z) ? Random.Range(zBounds.x, zBounds.y) : localEulerAngles.z;
		
		transform.localEulerAngles = new Vector3(x, y, z);
	}
}
