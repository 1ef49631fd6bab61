/*
 * Draws one tile of the area progress map, tied to a single LevelProgressKey. MarkProgress hides
 * every indicator and then styles the tile by whether it is the current location, an entered area,
 * or neither. Except on the home tile, it also shows the area's unlock icon and picks a sprite
 * from the saved progress state or from a quest tied to the level. The tooltip methods draw on the
 * same sources: the level tooltip gives a quest first and progress text otherwise, and the unlock
 * tooltip gives a matching technique combo's text or else the unlock's name and description.
 */
using System;
using PlayerLogic;
using Quests;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
	public class ProgressBlock : MonoBehaviour
	{
		/// <summary>
		/// Values are read from saved level progress data; MarkProgress and ShowLevelTooltip throw
		/// for any value outside these three.
		/// </summary>
		public enum ProgressState
		{
			NotVisited = 0,
			VisitedNotCompleted = 1,
			VisitedCompleted = 2
		}

		public Image MyImage;

		public LevelProgressKey LevelProgressKey;

		public GameObject CurrentLocationParentGameObject;

		public GameObject IndicatorParentGameObject;

		public GameObject TechniqueIndicatorGameObject;

		public GameObject QuestReturnedGameObject;

		public GameObject QuestCompleteGameObject;

		public GameObject QuestFailedGameObject;

		public Image IndicatorSmall;

		public Image IndicatorLarge;

		public Image BorderImage;

		public Image LocationImage;

		public Image BackgroundImage;

		public CanvasGroup CanvasGroup;

		public CanvasGroup CanvasGroupUnlocks;

		public Sprite LockedSprite;

		public Sprite MagicLockedSprite;

		public Sprite NotVisitedSprite;

		public Sprite VisitedNotCompletedSprite;

		public Sprite VisitedCompletedSprite;

		public Color CompletedColor;

		public Color InProgressColor;

		/// <summary>
		/// The home tile only gets location styling; MarkProgress returns before showing unlock
		/// icons or progress sprites.
		/// </summary>
		public bool HomeBlock;

		/// <summary>
		/// When hard mode is on, the whole indicator group is hidden for this tile.
		/// </summary>
		public bool HideOnHardMode;

		/// <summary>
		/// Returns the first unlock, in Global.AllUnlockData order, that lists this block's key.
		/// When that unlock is shared and already unlocked, its master unlock is returned instead.
		/// Returns null when no unlock lists the key.
		/// </summary>
		private UnlockData GetUnlockDataByLevelKey()
		{
			foreach (var unlockData in Global.AllUnlockData)
			{
				// should return all unlocks or those already shared
				foreach (var levelProgressKey in unlockData.LevelProgressKeys)
				{
					if (levelProgressKey == LevelProgressKey)
					{
						if (!unlockData.SharedAndUnlocked())
						{
							return unlockData;
						}
						return unlockData.MySharedUnlockData.MasterUnlock;
					}
				}
			}

			return null;
		}

		public void MarkProgress()
		{
			// Nothing is drawn without a game session or a key.
			if (!GameSession.Exists || LevelProgressKey == null)
			{
				return;
			}

			if (HideOnHardMode && Global.HardMode)
			{
				IndicatorParentGameObject.gameObject.SetActive(false);
			}
			else
			{
				IndicatorParentGameObject.SetActive(true);
			}
			// Every optional indicator starts hidden with the unlock alpha low, so a repeat call
			// never keeps markers from an earlier state.
			IndicatorSmall.transform.parent.gameObject.SetActive(false);
			IndicatorLarge.transform.parent.gameObject.SetActive(false);
			TechniqueIndicatorGameObject.SetActive(false);
			CurrentLocationParentGameObject.SetActive(false);
			QuestCompleteGameObject.SetActive(false);
			QuestFailedGameObject.SetActive(false);
			QuestReturnedGameObject.SetActive(false);
			CanvasGroupUnlocks.alpha = .1f;
			BackgroundImage.color = Color.black;

			// The current location wins: full opacity and the in-progress color. Entered areas
			// with a real type get the completed border at 0.66 alpha, and all other tiles get a
			// grey border at 0.33.
			var currentLocation = GameSession.CurrentLevelProgressKey == LevelProgressKey;
			if (currentLocation)
			{
				CurrentLocationParentGameObject.SetActive(true);
				BorderImage.color = InProgressColor;
				LocationImage.color = InProgressColor;
				CanvasGroup.alpha = 1;
			}
			else if (GameSession.LevelsEntered.Contains(LevelProgressKey) && LevelProgressKey.LevelType != LevelProgressKey.AreaLevelType.None)
			{
				BorderImage.color = CompletedColor;
				CanvasGroup.alpha = .66f;
			}
			else
			{
				BorderImage.color = Color.grey;
				CanvasGroup.alpha = .33f;

			}

			if (HomeBlock)
			{
				if (currentLocation)
				{
					CanvasGroup.alpha = 1f;
				}
				return;
			}

			var unlockDataByLevelKey = GetUnlockDataByLevelKey();
			// Area unlocks use the large indicator and all others the small one; technique unlocks
			// also show the technique marker.
			if (unlockDataByLevelKey && unlockDataByLevelKey.Icon != null)
			{
				if (unlockDataByLevelKey.MySpecialUnlock == UnlockData.SpecialUnlock.Area)
				{
					IndicatorLarge.transform.parent.gameObject.SetActive(true);
					IndicatorLarge.sprite = unlockDataByLevelKey.Icon;
				}
				else
				{
					IndicatorSmall.transform.parent.gameObject.SetActive(true);
					IndicatorSmall.sprite = unlockDataByLevelKey.Icon;
				}

				if (unlockDataByLevelKey.MySpecialUnlock == UnlockData.SpecialUnlock.Technique)
				{
					TechniqueIndicatorGameObject.SetActive(true);
				}
			}

			// A key name with no saved entry counts as not visited.
			var levelProgressData = Global.ActiveProgressData.GetLevelProgressData(LevelProgressKey.name);
			if (levelProgressData == null)
			{
				MyImage.sprite = NotVisitedSprite;
				return;
			}
			switch (levelProgressData.progressState)
			{
				case ProgressState.NotVisited:
					MyImage.sprite = NotVisitedSprite;
					break;
				case ProgressState.VisitedNotCompleted:
					MyImage.sprite = VisitedNotCompletedSprite;
					break;
				case ProgressState.VisitedCompleted:
					// A completed level tied to a quest shows the objective's icon and color, plus
					// a marker for Completed, Returned or Failed; other quest states get no
					// marker. The unlock alpha rises to 0.85 for any completed level.
					var questRequired = QuestController.GetQuestForLevel(LevelProgressKey);
					if (questRequired != null)
					{
						MyImage.sprite = questRequired.MyObjective.ObjectiveIcon;
						BackgroundImage.color = questRequired.MyObjective.ObjectiveColor;
						switch (questRequired.MyState)
						{
							case QuestData.QuestState.Completed:
								QuestCompleteGameObject.SetActive(true); 
								break;
							case QuestData.QuestState.Returned:
								QuestReturnedGameObject.SetActive(true);
								break;
							case QuestData.QuestState.Failed:
								QuestFailedGameObject.SetActive(true);
								break;
						}
					}
					else
					{
						MyImage.sprite = VisitedCompletedSprite;
					}

					CanvasGroupUnlocks.alpha = .85f;
					break;
				default:
					throw new ArgumentOutOfRangeException("progressState", levelProgressData.progressState, null);
			}
		}


		public void ShowLevelTooltip()
		{

			// A quest tied to the level takes priority over all progress text.
			var questRequired = QuestController.GetQuestForLevel(LevelProgressKey);
			if (questRequired != null)
			{
				TooltipUI.SetTooltip(questRequired.GetTooltip(true));
				return;
			}
			
			var levelProgressData = Global.ActiveProgressData.GetLevelProgressData(LevelProgressKey.name);

			string toolTip;
			// The starting area always gets this text once no quest matches, whatever its saved
			// progress.
			if (LevelProgressKey.LevelType == LevelProgressKey.AreaLevelType.None)
			{
				toolTip = "This is the starting area.\nYou can visit any area from here.";
			}
			else if (levelProgressData != null)
			{
				switch (levelProgressData.progressState)
				{
					case ProgressState.NotVisited:
						toolTip = "You have not visited this level yet.";
						break;
					case ProgressState.VisitedNotCompleted:
						toolTip = "You have visited this level.";
						break;
					case ProgressState.VisitedCompleted:
						toolTip = "You have completed this level.";
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
			else
			{
				toolTip = "You have not visited this level yet.";
			}

			TooltipUI.SetTooltip(toolTip);
		}


		public void ShowUnlockableTooltip()
		{
			var unlockDataByLevelKey = GetUnlockDataByLevelKey();
			// Rewards that are not yet unlocked get the generic hint.
			if (!unlockDataByLevelKey.IsUnlocked())
			{
				TooltipUI.SetTooltip("Complete this level to unlock a permanent reward.");
				return;
			}

			// For a technique, the first combo linked to this unlock with more than one setup step
			// supplies the tooltip; otherwise the code falls through to the name and description.
			if (unlockDataByLevelKey.MySpecialUnlock == UnlockData.SpecialUnlock.Technique)
			{
				if (PlayerCombos.AllCombos != null)
				{
					foreach (var playerComboData in PlayerCombos.AllCombos)
					{
						if (playerComboData.UnlockData == unlockDataByLevelKey)
						{
							if (playerComboData.ComboSetup.Length > 1)
							{
								TooltipUI.SetTooltip(playerComboData.GetUnlockTooltip());
								return;
							}
						}

					}
				}
			}
			TooltipUI.SetTooltip("<b>" + unlockDataByLevelKey.GetName() + "</b>\n" + unlockDataByLevelKey.Description);
		}

		public void HideTooltip()
		{
			TooltipUI.SetTooltip(null);
		}
	}
}
