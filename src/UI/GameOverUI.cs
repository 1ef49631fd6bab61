/*
 * Builds and shows the end-of-run screen for both a death and a victory. The static Activate call
 * runs DoActivate only once per instance. DoActivate snapshots which classes and palettes are
 * unlocked, updates the best kills, level, area and completion-time records, and composes the
 * rich-text stats summary. On a victory it shows the screen at once; on a death it shows it
 * through DelayedActionController after a 1f delay. It also starts a timer in Update; half a
 * second later LevelUp awards meta experience, records class progress and flags new unlocks
 * against the snapshot, and the game is saved.
 */
using System;
using System.Collections.Generic;
using PlayerLogic;
using Quests;
using SceneLogic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UI
{
	public class GameOverUI : ProtectedSingletonBehavior<GameOverUI>
	{
		[SerializeField]
		private TextMeshProUGUI headerText;

		[SerializeField]
		private TextMeshProUGUI stats;

		[SerializeField]
		private TextMeshProUGUI newGameText;

		[SerializeField]
		private TextMeshProUGUI levelUpText;

		[SerializeField]
		private TextMeshProUGUI levelUpNotifyText;

		[SerializeField]
		private TextMeshProUGUI colorPaletteUnlock;

		[SerializeField]
		private Image levelUpIcon;

		[SerializeField]
		private Image levelUpNewGame;

		[SerializeField]
		private Sprite levelUpSprite;

		[SerializeField]
		private ProgressBar levelUpProgressBar;

		[SerializeField]
		private GameObject canvasRoot;

		[SerializeField]
		private Track[] gameOverMusicTracks;

		public GameOverSelectableGroup GameOverSelectableGroup;

		/// <summary>
		/// Rich-text summary composed in DoActivate and copied into the stats label by EndGame; on
		/// a death it waits through the delay before EndGame runs.
		/// </summary>
		private string endText;

		/// <summary>
		/// Set once LevelUp has run; from then on Update raises the new-game image alpha by
		/// deltaTime every frame, so it goes from transparent to opaque in about one second.
		/// </summary>
		private bool fadeEyeAlpha;

		/// <summary>
		/// A value of -1 means idle. DoActivate sets it to 0 to start counting, and Update puts it
		/// back to -1 as soon as it passes LevelUpDelayTime, so LevelUp fires once.
		/// </summary>
		private float levelUpDelayTimer = -1f;

		/// <summary>
		/// Snapshot taken in DoActivate before any progress changes; LevelUp subtracts it from the
		/// current unlocked set to find what this run unlocked.
		/// </summary>
		private HashSet<PlayerClassData> classesUnlockedBefore = new HashSet<PlayerClassData>();

		private HashSet<ColorPaletteData> palettesUnlockedBefore =new HashSet<ColorPaletteData>();

		public bool CompletedTheGame { get; private set; }

		/// <summary>
		/// Limits DoActivate to a single run and switches the time text from the live session clock
		/// to the cached death time.
		/// </summary>
		private bool activated;

		/// <summary>
		/// Makes DoExit one-shot, so repeated exit requests don't start a second scene load.
		/// </summary>
		private bool exiting;

		private const float LevelUpDelayTime = .5f;

		public static bool Active
		{
			// True only when the singleton exists and its canvas root is active in the hierarchy,
			// which EndGame switches on.
			get { return Instance && Instance.canvasRoot.activeInHierarchy; }
		}

		/// <summary>
		/// Stats passed to Activate, read later by Update for LevelUp and by the time text.
		/// </summary>
		private DeathStats cachedDeathStats;

		protected override void ProcessAwake()
		{
			// Choosing new game hides the level-up new-game image. The image starts fully
			// transparent so that Update's fade can bring it in.
			GameOverSelectableGroup.OnNewGameSelect = () =>
			{
				if (levelUpNewGame)
				{
					levelUpNewGame.gameObject.SetActive(false);
				}
			};

			SetLevelUpNewGameAlpha(0f);
		}


		void Update()
		{
			// The timer only counts while started. At a steady 1/60 s frame, the 31st increment
			// takes it past 0.5, and LevelUp runs on that frame.
			if (levelUpDelayTimer > -1f)
			{
				levelUpDelayTimer += Time.deltaTime;
			}
			if (levelUpDelayTimer > LevelUpDelayTime)
			{
				levelUpDelayTimer = -1f;
				LevelUp(cachedDeathStats, CompletedTheGame);
				// Saving right after LevelUp keeps the added experience and class progress before
				// the player leaves the screen.
				Global.SaveGameData();
				fadeEyeAlpha = true;
			}

			if (fadeEyeAlpha && levelUpNewGame)
			{
				SetLevelUpNewGameAlpha(levelUpNewGame.color.a + Time.deltaTime);
			}
		}

		/// <summary>
		/// Graphic.color returns a struct, so the color is copied, only its alpha is changed, and
		/// the copy is assigned back.
		/// </summary>
		private void SetLevelUpNewGameAlpha(float alpha)
		{
			if (!levelUpNewGame)
			{
				return;
			}
			var edited = levelUpNewGame.color;
			edited.a = alpha;
			levelUpNewGame.color = edited;
		}


		/// <summary>
		/// For 1 h 5 m 3 s this returns "1:05:03"; for 4 m 7 s it returns "04:07". TimeSpan.Hours
		/// is only the hour component (0–23), so whole days are not shown.
		/// </summary>
		public static string GetFormattedTimeString(TimeSpan timeSpan)
		{
			if (timeSpan.Hours > 0)
			{
				// dont show milliseconds, save room
				return string.Format("{0:h\\:mm\\:ss}", timeSpan);
			}
			else
			{
				// don't show hours for times under an hour
				return string.Format("{0:mm\\:ss}", timeSpan);
			}
		}

		/// <summary>
		/// Does nothing when no instance exists; victory defaults to false, which means a death.
		/// </summary>
		public static void Activate(DeathStats deathStats, bool victory = false)
		{
			if (Instance)
			{
				Instance.DoActivate(deathStats, victory);
			}
		}

		private void DoActivate(DeathStats deathStats, bool victory = false)
		{
			if (activated)
			{
				return;
			}
			// The snapshot must come before anything below changes progress, or LevelUp could not
			// tell which unlocks this run caused.
			foreach (var playerClassData in PlayerClassData.AllPlayerClassData)
			{
				if (playerClassData.IsUnlocked)
				{
					classesUnlockedBefore.Add(playerClassData);
				}
			}

			foreach (var colorPaletteData in ColorPaletteData.AllColorPaletteData)
			{
				if (colorPaletteData.IsUnlocked)
				{
					palettesUnlockedBefore.Add(colorPaletteData);
				}
			}

			activated = true;

			// Plays one track at random; the int overload of Random.Range excludes its upper
			// bound, so the index runs from 0 to Length-1.
			gameOverMusicTracks[UnityEngine.Random.Range(0, gameOverMusicTracks.Length)].Play();
			TimeScaleController.SetDoNotAllowPause(true);
			levelUpDelayTimer = 0f;

			cachedDeathStats = deathStats;
			ContextController.CloseAll();
			GameUI.EnableGameplayCanvas(false);
			var yellowText = "<color=yellow>";
			var endYellowText = "</color>\n";
			var killedBy = deathStats.KilledBy;
			// Keeps only the text before the first "(", trailing space included; for example,
			// "Name (2)" becomes "Name ".
			if (killedBy.Contains("("))
			{
				var strings = killedBy.Split('(');
				killedBy = strings[0];

			}

			// The default suffix shows the stored best. It changes to New Best, and the record
			// updates, only when kills strictly exceed the best, so tying the best still shows the
			// old value.
			string killsVsHighest = string.Format(" {0}{1}{2}", "<color=#808080>(Best: ", Global.ActiveProgressData.HighestKills, ")</color>");
			if (deathStats.Kills > Global.ActiveProgressData.HighestKills)
			{
				//new high

				Global.ActiveProgressData.HighestKills = deathStats.Kills;
				killsVsHighest = " <color=#50D0D0>(New Best!)</color>";

			}

			int currentOverallLevel = GameSession.CurrentOverallLevel;

			int highestLevel = Global.ActiveProgressData.HighestLevel;

			string levelVsHighest = string.Format(" {0}{1}{2}", "<color=#808080>(Best: ", highestLevel, ")</color>");
			if (currentOverallLevel > highestLevel)
			{
				Global.ActiveProgressData.HighestLevel = currentOverallLevel;
				levelVsHighest = " <color=#50D0D0>(New Best!)</color>";
			}


			var levelProgressKey = deathStats.LevelProgressKey;
			// Looks up the best recorded key for the area type of the current session key, or for
			// None when the session has no key.
			var highestLevelKey = Global.GetBestLevelProgressKey(GameSession.CurrentLevelProgressKey ? GameSession.CurrentLevelProgressKey.LevelType : LevelProgressKey.AreaLevelType.None);
			var areaLevelVsHighest = string.Empty;

			// The record is compared only when both keys exist and the run ended in a real area;
			// otherwise the suffix is the key's name or "N/A".
			if (highestLevelKey != null && levelProgressKey != null && levelProgressKey.LevelType != LevelProgressKey.AreaLevelType.None)
			{
				if (GameProgressData.IsNewAreaRecord(levelProgressKey, highestLevelKey))
				{
					areaLevelVsHighest = " <color=#50D0D0>(New Best!)</color>";
				}
				else if(highestLevelKey.LevelType != LevelProgressKey.AreaLevelType.MawOfSin)
				{
					// When the stored record is a MawOfSin area and this run did not beat it, no
					// Best suffix is shown.
					areaLevelVsHighest = " <color=#808080>(Best: " + GameProgressData.GetLetterLevelString(highestLevelKey) + ")</color>";
				}
			}
			else
			{
				areaLevelVsHighest = levelProgressKey ? levelProgressKey.name : "N/A";
			}

			var currentTimeUIText = GetCurrentTimeUIText();
			var killedByText = victory ? string.Empty : "Killed by <color=red>" + killedBy + "</color>\n";
			var timeText = "Time: " + yellowText + currentTimeUIText + endYellowText;
			if (victory)
			{
				var bestTime = Global.ActiveProgressData.BestCompletionTime;
				var bestTimeText = GetFormattedTimeString(TimeSpan.FromSeconds(bestTime));
				var bestTimeUIText = " <color=#808080>(Best: " + bestTimeText + ")</color>";

				// A stored best below 1 second counts as no record yet, so the first victory
				// always sets it; for example, a stored 0 and a run of 1800 s gives a new best of
				// 1800.
				if (deathStats.TimeElapsed < bestTime || bestTime < 1)
				{
					Global.ActiveProgressData.BestCompletionTime = deathStats.TimeElapsed;
					bestTimeUIText = " <color=#50D0D0>(New Best!)</color>";
				}
				timeText = "Time: " + yellowText + currentTimeUIText + bestTimeUIText + endYellowText;
			}

			var mapText = Global.HardMode ? "<color=#FF7255>Torment" : "<color=lightblue>Absolution";
			var round = Global.SessionProgressData.CurrentRound;
			// The round number is appended only from round 2 upward; round 3 gives the path name
			// followed by " 3".
			if (round > 1)
			{
				mapText = string.Format("{0} {1}", mapText, round);
			}

			// Each line ends with endYellowText, which closes the color tag and adds the newline.
			// On a victory killedByText is empty, so the summary starts with Path.
			endText =
				killedByText +
				"Path: " + mapText + endYellowText +
				"Class: " + yellowText + Global.PlayerClass.name + endYellowText +
				string.Format("Level: {0}{1}{2}{3}", yellowText, currentOverallLevel, levelVsHighest, endYellowText) +
				"Area: " + yellowText + GameProgressData.GetLetterLevelString(levelProgressKey) + areaLevelVsHighest + endYellowText +
				string.Format("Kills: {0}{1}{2}{3}", yellowText, deathStats.Kills, killsVsHighest, endYellowText) +
				timeText;

			GameOverSelectableGroup.SetUp(victory);

			InputManager.DisableInputs();

			// A victory shows the screen at once and stores all essence. A death stores half,
			// rounded down (2501 becomes 1250), clears session progress and shows the screen after
			// the 1f delay.
			if (victory)
			{
				newGameText.text = "Next Round";
				headerText.text = "Absolution";
				headerText.color = new Color(0f, .67f, 85f, 1f);
				CompletedTheGame = true;
				Global.ActiveProgressData.Victories += 1;
				// The achievement id is built from the round, for example "EndlessRound2".
				AchievementController.ProcessAchievement(string.Format("EndlessRound{0}", Global.SessionProgressData.CurrentRound));
				if (PlayerLogic.PlayerInventory.Essence > 100000)
				{
					Global.MetaProgressData.CanUnlockHoarder = true;
				}
				Global.ActiveStoredEssence = PlayerLogic.PlayerInventory.Essence;
				EndGame();
			}
			else
			{
				headerText.text = "You Died";
				Global.ActiveStoredEssence = Mathf.FloorToInt(PlayerLogic.PlayerInventory.Essence * .5f);
				Global.ActiveProgressData.Deaths += 1;
				Global.ClearSessionProgress();
				DelayedActionController.StartAction(EndGame, 1f, this);
			}

			// The list is cleared first, then refilled with at most the first three completed
			// quests in QuestController order, stored as clones whose objective type is set to
			// None.
			Global.ActiveProgressData.CompletedQuestsData.Clear();
			foreach (QuestData questData in QuestController.Quests)
			{
				if (questData.MyState == QuestData.QuestState.Completed)
				{
					var clone = questData.GetClone();
					clone.MyObjectiveType = QuestObjectiveData.QuestObjectiveType.None;
					Global.ActiveProgressData.CompletedQuestsData.Add(clone);
					if (Global.ActiveProgressData.CompletedQuestsData.Count >= 3)
					{
						break;
					}
				}
			}
		}

		public static string GetCurrentTimeUIText()
		{
			// Returns an empty string when there is no instance.
			if (!Instance)
			{
				return string.Empty;
			}
			return Instance.DoGetCurrentTimeUIText();
		}


		private string DoGetCurrentTimeUIText()
		{
			// After activation the time is frozen at the death's elapsed seconds; before that, the
			// live session time is used.
			return GetFormattedTimeString(activated ? TimeSpan.FromSeconds(cachedDeathStats.TimeElapsed) : TimeSpan.FromSeconds(GameSession.SessionTimeElapsed));
		}

		private void EndGame()
		{
			// Snaps the bar to the current meta progress. On a victory this runs before LevelUp,
			// which later animates the bar to its new value; on a death, EndGame waits 1f while
			// LevelUp waits 0.5 s.
			UpdateLevelProgress(true);
			canvasRoot.SetActive(true);
			enabled = true;

			stats.text = endText;
		}

		public static void ExitFromGameOver()
		{
			// A completed game exits hard to the main menu; any other exit goes to the graveyard
			// scene.
			Exit(Instance && Instance.CompletedTheGame);
		}

		public static void SetActiveSelectableGroup()
		{
			if (Instance)
			{
				Instance.GameOverSelectableGroup.SetActiveGroup();
			}
		}

		public static bool Exit(bool hardExit = false)
		{
			// Returns false when there is no instance or when DoExit refuses.
			return Instance && Instance.DoExit(hardExit);
		}

		private bool DoExit(bool hardExit = false)
		{
			// Refuses while the graveyard controller or any of the three load wrappers is missing,
			// or while an exit is already under way.
			if (!GraveyardController.Exists || !LevelGeneratorLoadWrapper.Exists || !TrialLoadWrapper.Exists || !MawLoadWrapper.Exists || exiting)
			{
				return false;
			}
			exiting = true;
			TimeScaleController.SetDoNotAllowPause(true);
			// Blocks pausing and time scale, and fades music and ambience to 0 over 1f while the
			// next scene loads.
			TimeScaleController.Enable(false);
			MixerVolumeFader.FadeToVolume(VolumeParamType.MusicVolume, 0f, 1f);
			MixerVolumeFader.FadeToVolume(VolumeParamType.AmbienceVolume, 0f, 1f);
			if (hardExit)
			{
				MainMenuLoadWrapper.Load();
			}
			else
			{
				GraveyardLoadWrapper.Load();
			}
			return true;
		}
	
		private void LevelUp(DeathStats deathStats, bool victory)
		{
			// Experience is the area's total level times 10 plus kills times 2, then times 1.5
			// rounded down in hard mode. For example, total level 12 and 40 kills give 120 + 80 =
			// 200, or 300 on hard. The total is capped at the experience for level 99.
			var previousLevel = Global.MetaProgressData.GetLevel();
			var experienceForLevel = (deathStats.LevelProgressKey ? deathStats.LevelProgressKey.TotalLevel : 0) * 10;
			var experienceForKills = deathStats.Kills * 2;
			var totalExperience = experienceForLevel + experienceForKills;
			if (Global.HardMode)
			{
				totalExperience = Mathf.FloorToInt(totalExperience * 1.5f);
			}
			Global.MetaProgressData.TotalExperience += totalExperience;
			if (Global.MetaProgressData.TotalExperience > MetaProgressData.GetLevelExperience(99))
			{
				Global.MetaProgressData.TotalExperience = MetaProgressData.GetLevelExperience(99);
			}

			var currentLevel = GameSession.CurrentOverallLevel;
			// A class's first run creates its entry, seeding the current mode's best with this
			// run's level, so the check below leaves that value as it is.
			if (!Global.MetaProgressData.ClassProgress.TryGetValue(Global.PlayerClass.MyType, out var classProgress))
			{
				var newClassProgressEntry = Global.HardMode
					? new ClassProgressData
					{
						PlayerClassType = Global.PlayerClass.MyType,
						HighestLevelNormal = 0,
						HighestLevelHard = currentLevel
					}
					: new ClassProgressData
					{
						PlayerClassType = Global.PlayerClass.MyType,
						HighestLevelNormal = currentLevel,
						HighestLevelHard = 0
					};

				Global.MetaProgressData.ClassProgress.Add(newClassProgressEntry.PlayerClassType, newClassProgressEntry);
				classProgress = newClassProgressEntry;
			}

			if (Global.HardMode)
			{
				if (currentLevel > classProgress.HighestLevelHard)
				{
					classProgress.HighestLevelHard = currentLevel;
				}
			}
			else
			{
				if (currentLevel > classProgress.HighestLevelNormal)
				{
					classProgress.HighestLevelNormal = currentLevel;
				}
			}

			// A victory records the highest round and a clear for the current mode; the full clear
			// also needs a TrialOfResolve area with letter D among the levels entered this
			// session.
			if (victory)
			{
				var didD = false;
				foreach (LevelProgressKey levelProgressKey in GameSession.LevelsEntered)
				{
					if (levelProgressKey.LevelType == LevelProgressKey.AreaLevelType.TrialOfResolve && levelProgressKey.AreaLetter == LevelProgressKey.AreaLetterType.D)
					{
						didD = true;
						break;
					}
				}

				if (Global.HardMode)
				{
					classProgress.HighestRoundHard = Mathf.Max(Global.SessionProgressData.CurrentRound, classProgress.HighestRoundHard);
					classProgress.ClearHard = true;
					if (didD)
					{
						classProgress.ClearHardFull = true;
					}
				}
				else
				{
					classProgress.HighestRoundNormal = Mathf.Max(Global.SessionProgressData.CurrentRound, classProgress.HighestRoundNormal);
					classProgress.ClearNormal = true;
					if (didD)
					{
						classProgress.ClearNormalFull = true;
					}
				}
			}

			Global.MetaProgressData.PrepareForSerialization();

			// The gain in meta level; going from level 4 to level 6 shows "Level Up! (+2)".
			var difference = Global.MetaProgressData.GetLevel() - previousLevel;
			if (difference > 0)
			{
				levelUpNotifyText.gameObject.SetActive(true);
				levelUpNotifyText.text = string.Format("Level Up! <color=green>(+{0})</color>", difference);

				levelUpIcon.sprite = levelUpSprite;
			}
			UpdateLevelProgress();


			var classesNowUnlocked = new HashSet<PlayerClassData>();
			foreach (var playerClassData in PlayerClassData.AllPlayerClassData)
			{
				if (playerClassData.IsUnlocked)
				{
					classesNowUnlocked.Add(playerClassData);
				}
			}

			var palettesNowUnlocked = new HashSet<ColorPaletteData>();
			foreach (var colorPaletteData in ColorPaletteData.AllColorPaletteData)
			{
				if (colorPaletteData.IsUnlocked)
				{
					palettesNowUnlocked.Add(colorPaletteData);
				}
			}

			// After ExceptWith only the classes unlocked during this run remain. Each is flagged
			// JustUnlocked, and on a death the new-game image is shown as well.
			classesNowUnlocked.ExceptWith(classesUnlockedBefore);
			foreach (var playerClassData in classesNowUnlocked)
			{
				playerClassData.JustUnlocked = true;
				if (levelUpNewGame && !victory)
				{
					levelUpNewGame.gameObject.SetActive(true);
				}
			}

			// Each new palette overwrites the label text, so when several unlock at once only the
			// last one's name is shown.
			palettesNowUnlocked.ExceptWith(palettesUnlockedBefore);
			foreach (var colorPaletteData in palettesNowUnlocked)
			{
				colorPaletteData.JustUnlocked = true;
				colorPaletteUnlock.gameObject.SetActive(true);
				colorPaletteUnlock.text = "New Color Palette!\n<color=white>" + colorPaletteData.name + "</color>";
			}
		}


		private void UpdateLevelProgress(bool immediate = false)
		{
			var metaProgressData = Global.MetaProgressData;
			var level = metaProgressData.GetLevel();
			// The bar fill is the experience past the previous level's threshold divided by the
			// span of the current level. For example, thresholds of 300 and 500 with a total of
			// 380 give 80 / 200 = 0.4. At level 0 it is the total divided by level 0's threshold.
			var experienceInLevel = level > 0 ? metaProgressData.TotalExperience - MetaProgressData.GetLevelExperience(level - 1) : metaProgressData.TotalExperience;
			var experienceOfLevel = level > 0 ? MetaProgressData.GetLevelExperience(level) - MetaProgressData.GetLevelExperience(level - 1) : MetaProgressData.GetLevelExperience(level);
			var value = (float)experienceInLevel / experienceOfLevel;
			levelUpProgressBar.UpdateValue(value, immediate);
			levelUpText.text = string.Format("{0}", level);

		}

	}
}
