/*
 * Confirms and performs a game data wipe through a modal window. Controller selection moves to the
 * modal's group while it is open and back to the gameplay settings group when it closes.
 */
using UI;
using UnityEngine;

public class GameDataClear : MonoBehaviour
{
	public Michsky.UI.Dark.ModalWindowManager ClearDataModalWindowManager;
	private void Awake()
	{
		ClearDataModalWindowManager.ModalWindowInAction = SetCurrentSelectables;
		ClearDataModalWindowManager.ModalWindowOutAction = SetLastSelectables;
	}
	public void RequestGameDataClear()
	{
		ClearDataModalWindowManager.ModalWindowIn();
	}
	public void ClearGameData()
	{
		if (ProtectedSingletonBehavior<GameSession>.Exists)
		{
			// During a session, data is cleared only if leaving through the game over screen
			// succeeds, and navigation is disabled first.
			if (GameOverUI.Exit(true))
			{
				Global.MainPanelManager.DisableNavigation();
				Global.ClearGameData();
			}
		}
		else
		{
			Global.ClearGameData();
			ClearDataModalWindowManager.ModalWindowOut();
		}
	}
	private void SetLastSelectables()
	{
		SelectableController.SetActiveGroup(SelectableController.Instance.SettingsGameplaySelectableGroup);
	}
	private void SetCurrentSelectables()
	{
		SelectableController.SetActiveGroup(SelectableController.Instance.ClearDataSelectableGroup);
	}
}
