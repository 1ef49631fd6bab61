/*
 * Moves a door open or shut, either through an animator bool or by easing its local Y toward a
 * target each frame. Open sets the target and plays a sound; Update applies it, keeps the DunGen
 * door state in step and, for downward doors, hides the children and the nav obstacle once fully
 * open.
 */
using System;
using PlayerLogic;
using UnityEngine;
using UnityEngine.AI;

public class Door : MonoBehaviour
{
	private static readonly int OpenAnimatorHash = Animator.StringToHash("Open");
	
	[SerializeField] private float doorLerpSpeed = 5f;
	[SerializeField] private float maxYDistance  = 2f;
	[SerializeField] private Collider closeImmediateBlocker;
	[SerializeField] private bool startOpen;
	[SerializeField] private bool enableOpen;
	[SerializeField] private bool openDownwards;
	[SerializeField] private bool isStone;
	[SerializeField] private Animator animator;
	private float targetYPos;
	private float lastTargetY = -1f;
	
	private NavMeshObstacle navMeshObstacle;
	public bool IsOpen { get; private set; }

	private DunGen.Door dunGenDoor;
	private DunGen.Dungeon dungeon;
	private DunGen.Doorway doorway;


	private void Awake()
	{
		// Reparenting to the door's parent keeps the blocker in place while the door itself
		// slides.
		if(closeImmediateBlocker != null)
			closeImmediateBlocker.transform.SetParent(transform.parent);

		navMeshObstacle = GetComponentInChildren<NavMeshObstacle>();

		dungeon = GetComponentInParent<DunGen.Dungeon>();
		doorway = GetComponentInParent<DunGen.Doorway>();
	}

	private void Start()
	{
		if (startOpen)
		{
			InitOpenDoor();
		}

		if (dungeon && doorway)
		{
			DunGen.DungeonUtil.AddAndSetupDoorComponent(dungeon, doorway.gameObject, doorway);
			dunGenDoor = doorway.GetComponent<DunGen.Door>();
		}
	}

	private void OnEnable()
	{
		if (enableOpen)
		{
			InitOpenDoor();
		}
	}

	/// <summary>
	/// Opens without sound and snaps straight to the target height instead of easing there.
	/// </summary>
	public void InitOpenDoor()
	{
		Open(true, true);

		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(pos.x, targetYPos, pos.z);
	}

	public void Open(bool open = true, bool mute = false)
	{
		if (animator != null)
		{
			if (!mute)
				PlaySound();

			animator.SetBool(OpenAnimatorHash, open);
		}
		else
		{
			float direction;
			if (!open)
			{
				direction = -1f;
			}
			else
			{
				direction = 1f;
			}
			// Targets are 0 or plus or minus maxYDistance: with maxYDistance 2 an upward door
			// opens to 2 and closes at 0, a downward door opens to -2 and closes at 0.
			float yPos = maxYDistance * direction * (openDownwards ? -1 : 1);

			yPos = openDownwards
				       ? Mathf.Clamp(yPos, -maxYDistance, 0)
				       : Mathf.Clamp(yPos, 0, maxYDistance);

			targetYPos = yPos;
			// Without an animator, asking for the current target again returns here, so neither
			// the sound nor the blocker change repeats.
			if (Math.Abs(lastTargetY - targetYPos) < 0.01f)
			{
				return;
			}
			IsOpen = open;

			if (closeImmediateBlocker != null)
				closeImmediateBlocker.enabled = !IsOpen;

			if (!mute)
				PlaySound();

			lastTargetY = targetYPos;
		}
	}
	
	private void PlaySound()
	{
		if (!Player.Exists)
		{
			return;
		}

		// Plays at the door's horizontal spot but at the player's height.
		Vector3 pos = new Vector3(transform.position.x, Player.Transform.position.y,
		                          transform.position.z);

		if (isStone)
		{
			SoundBridge.Hooks.FloorPlateSfx.Play(pos);
		}
		else
		{
			SoundBridge.Hooks.GateSfx.Play(pos);
		}
	}

	public void Update()
	{
		Vector3 currentPos = transform.localPosition;
		currentPos = Vector3.Lerp(currentPos, new Vector3(currentPos.x, targetYPos, currentPos.z),
		                          Time.deltaTime * doorLerpSpeed);
		transform.localPosition = currentPos;

		bool atDestination = Math.Abs(transform.localPosition.y - targetYPos) < 0.1f;
		

		if (dunGenDoor)
		{
			// The DunGen door counts as open while this door is open or still moving.
			if (IsOpen || !atDestination)
				dunGenDoor.IsOpen = true;
			else
				dunGenDoor.IsOpen = false;
		}


		if (!openDownwards)
		{
			return;
		}


		// Children and the nav obstacle only disappear once an open downward door is within 0.1 of
		// its target.
		if (IsOpen && atDestination)
		{
			EnableCollidersAndChildren(false);
		}
		else
		{
			EnableCollidersAndChildren(true);
		}
	}


	private void EnableCollidersAndChildren(bool enable)
	{
		foreach (Transform child in transform)
		{
			child.gameObject.SetActive(enable);
		}

		if (closeImmediateBlocker != null)
			closeImmediateBlocker.gameObject.SetActive(enable);
		navMeshObstacle.enabled = enable;
	}
}
