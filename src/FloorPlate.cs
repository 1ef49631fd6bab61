/*
 * A pressure plate that acts once when the player steps on it. It plays its animation and sound,
 * raises a static event with itself, stops glowing, hides its symbols and may show a jump scare.
 */
using System;
using UnityEngine;

public class FloorPlate : MonoBehaviour
{
	private Animator floorAnimator;
	private EmissionLerp emissionLerp;
	public GameObject NormalSymbol;
	public GameObject ObjectiveSymbol;
	public GameObject jumpScare;
	public static event Action<FloorPlate> FloorPlatePressedEvent = delegate { };

	public bool QuestObjective { get; private set; }
	public bool Triggered { get; private set; }
	private void Awake()
	{
		floorAnimator = GetComponent<Animator>();
		emissionLerp = GetComponent<EmissionLerp>();
	}
	private void Start()
	{
		emissionLerp.StartEmitting(false);
	}
	private void OnTriggerEnter(Collider other)
	{
		// The enabled animator doubles as the already-pressed flag. An objective plate also stays
		// inert while an arena is in progress.
		if (other.CompareTag("Player") && !(floorAnimator.enabled | (QuestObjective && GameSession.ArenaInProgress)))
		{
			floorAnimator.enabled = true;
			SoundBridge.Hooks.FloorPlateSfx.Play(transform.position);
			FloorPlatePressedEvent(this);
			emissionLerp.StopEmitting();
			Triggered = true;
			ObjectiveSymbol.SetActive(value: false);
			NormalSymbol.SetActive(value: false);
			// A jump scare needs the object to be assigned, plus either scares being ready with
			// the player stat below 5, or the test flag being on.
			if (!(jumpScare == null) && (ScareController.ScareReady && PlayerLogic.PlayerStats.OneToHundred < 5 || ScareController.TestScares))
			{
				jumpScare.SetActive(value: true);
			}
		}
	}
	public void MakeQuestObjective()
	{
		QuestObjective = true;
		ObjectiveSymbol.SetActive(value: true);
		NormalSymbol.SetActive(value: false);
	}
}
