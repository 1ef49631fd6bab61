/*
 * Switches area music between a battle track and an exploration plus ambient pair. While enabled,
 * it listens for combat starting and ending and for leaving a portal room. Entering combat plays
 * the battle track. Leaving combat, leaving the portal room or enabling the component plays the
 * other two.
 */
using UnityEngine;

public class AreaTracks : MonoBehaviour
{
	[SerializeField]
	private Track battleTrack;
	[SerializeField]
	private Track explorationTrack;
	[SerializeField]
	private Track ambientTrack;

	private void OnEnable()
	{
		// Non-combat tracks start immediately on enable, before any combat event can arrive.
		PlayNonCombatTracks();
		EnemyObserver.PlayerEnteredCombatEvent += OnPlayerEnteredCombat;
		EnemyObserver.PlayerExitedCombatEvent += OnPlayerExitedCombat;
		SecretRoom.ExitPortalRoomEvent += OnExitPortalRoom;
	}

	private void OnDisable()
	{
		EnemyObserver.PlayerEnteredCombatEvent -= OnPlayerEnteredCombat;
		EnemyObserver.PlayerExitedCombatEvent -= OnPlayerExitedCombat;
		SecretRoom.ExitPortalRoomEvent -= OnExitPortalRoom;
	}

	private void OnPlayerEnteredCombat()
	{
		battleTrack.Play();
	}

	private void OnPlayerExitedCombat()
	{
        PlayNonCombatTracks();
    }

	private void OnExitPortalRoom(SecretPortal secretPortal, SecretRoom secretRoom)
	{
		PlayNonCombatTracks();
	}

	private void PlayNonCombatTracks()
	{
		explorationTrack.Play();
		ambientTrack.Play();
	}
}
