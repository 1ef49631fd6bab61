/*
 * Each time the event fires, sets this object's AudioSource pitch to a random value between
 * PitchMinMax.x and PitchMinMax.y.
 */
using UnityEngine;
using Utility.Attribute;

public class RandomPitch : EventBehaviour
{
	[SerializeField] [GetComponent(SearchMode.Self)]
	private AudioSource audioSource;
	[SerializeField] private Vector2 PitchMinMax = new Vector2(0.9f, 1.1f);

	protected override void TriggerEvent()
	{
		audioSource.pitch = Random.Range(PitchMinMax.x, PitchMinMax.y);
	}
}
