/*
 * Drives the buttons of the game over or victory screen. SetUp records which screen it is and
 * selects its buttons. New Game and End Game either roll into the next round, resetting perks,
 * quests and counters, or clear the session. Stats and Progress hide the canvas and open their
 * panels; the back input closes them and restores the buttons. exitingGame blocks further choices
 * once an exit has started, until SetActiveGroup clears it.
 */
using System;
using PlayerLogic;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = UnityEngine.Object;

public class GameOverSelectableGroup : MonoBehaviour
{
	[SerializeField]
	private SelectableGroup selectableGroup;
	[SerializeField]
	private InputActionReference backInputActionReference;
	[SerializeField]
	private MortalSelectable statsSelectable;
	[SerializeField]
	private MortalSelectable progressSelectable;
	[SerializeField]
	private Canvas deathScreenCanvas;
	private bool exitingGame;
	private bool victoryScreen;
	public Action OnNewGameSelect;
	private void Awake()
	{
		backInputActionReference.action.Enable();
		// The handler is subscribed here and removed in OnDestroy, so a destroyed screen stops
		// receiving back input.
		backInputActionReference.action.performed += OnGoBack;
	}
	private void OnDestroy()
	{
		backInputActionReference.action.performed -= OnGoBack;
	}
	public void SetUp(bool victory)
	{
		victoryScreen = victory;
		selectableGroup.PopulateGroup(base.transform, true);
		selectableGroup.SetLastActiveSelectable(null);
		selectableGroup.SetActiveGroup();
	}
	private void OnGoBack(InputAction.CallbackContext context)
	{
		if (context.performed && !exitingGame)
		{
			if (StatsUI.Active)
			{
				StatsUI.Activate(false);
			}
			if (ProgressUI.Active)
			{
				ProgressUI.Activate(false);
			}
			SetActiveGroup();
		}
	}
	public void SetActiveGroup()
	{
		deathScreenCanvas.enabled = true;
		selectableGroup.EnableAllButtons(true);
		selectableGroup.SetActiveGroup();
		exitingGame = false;
	}
	public void NewGameButton()
	{
		if (!exitingGame)
		{
			selectableGroup.EnableAllButtons(false);
			selectableGroup.SetLastActiveSelectable(null);
			if (victoryScreen)
			{
				NewGamePlusReset();
				// After a victory the next round starts straight away in the graveyard. After a
				// defeat the class picker opens, and backing out of it returns to this screen.
				SceneLogic.GraveyardLoadWrapper.Load();
			}
			else
			{
				Global.ClearSessionProgress();
				PlayerClassUI.Activate(GameOverUI.ExitFromGameOver, delegate
				{
					GameOverUI.SetActiveSelectableGroup();
				}, Global.HardMode);
			}
			exitingGame = true;
			OnNewGameSelect?.Invoke();
		}
	}
	private void NewGamePlusReset()
	{
		Global.SessionProgressData.CurrentRound++;
		Global.SessionProgressData.PerkVendorUsed = false;
		Player.PlayerStats.ChallengeOrbPickUpDatum.Clear();
		// Every permanent perk is reset to -1 first, and then the class's starting passives get
		// their starting levels.
		foreach (PerkDataPermanent.PermanentPerkType value in Enum.GetValues(typeof(PerkDataPermanent.PermanentPerkType)))
		{
			Player.PlayerStats.PermanentPerkLevels[value] = -1;
		}
		foreach (StartingPassivePerkData startingPassivePerk in Global.PlayerClass.StartingPassivePerks)
		{
			Player.PlayerStats.PermanentPerkLevels[startingPassivePerk.PassivePerk.MyPermanentPerkType] = startingPassivePerk.StartingLevel;
		}
		Player.PlayerStats.GuaranteedSelectedPerks.Clear();
		Global.SessionProgressData.SpecialPerks.Clear();
		Quests.QuestController.Quests.Clear();
		GameSession.LevelsEntered.Clear();
		GameSession.AreasCompleted = 0;
		TrialArenaController.TrialsCompleted = 0;
		// A new round adds 6 challenges for Martyr and 1 otherwise, and the reset is saved at the
		// end.
		ChallengeOrbs.ChallengeOrbController.AddChallenges((Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Martyr) ? 6 : 1);
		Global.SaveSessionProgress();
	}
	public void EndGameButton()
	{
		if (!exitingGame)
		{
			if (victoryScreen)
			{
				NewGamePlusReset();
			}
			else
			{
				Global.ClearSessionProgress();
			}
			selectableGroup.EnableAllButtons(false);
			GameOverUI.Exit(true);
			exitingGame = true;
		}
	}
	public void StatsButton()
	{
		StatsUI.Activate(true);
		selectableGroup.EnableAllButtons(false);
		// The opened button is remembered so that selection returns to it when the back input
		// restores this group.
		selectableGroup.SetLastActiveSelectable(statsSelectable);
		deathScreenCanvas.enabled = false;
	}
	public void ProgressButton()
	{
		ProgressUI.Activate(true);
		selectableGroup.EnableAllButtons(false);
		selectableGroup.SetLastActiveSelectable(progressSelectable);
		deathScreenCanvas.enabled = false;
	}
}
