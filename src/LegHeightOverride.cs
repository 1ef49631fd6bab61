/*
 * Pins a leg transform's local height every LateUpdate, after animation has run.
 */
using UnityEngine;

public class LegHeightOverride : MonoBehaviour
{
	public Transform LegTransform;

	public float LegYPos;

	private void LateUpdate()
	{
		var localPosition = LegTransform.localPosition;
		localPosition.y = LegYPos;
		LegTransform.localPosition = localPosition;
	}
}
