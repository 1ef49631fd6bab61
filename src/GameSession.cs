using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// The live state of the run being played. It starts from the selected session slot when it
/// awakes (a fresh run when the slot is not valid); SessionProgressData is only the saved copy,
/// written by Global.SaveSessionProgress.
/// </summary>
public class GameSession : ProtectedSingletonBehavior<GameSession>
{
    public enum DifficultyLevel { Easy, Medium, Hard }

    [SerializeField] private DifficultyLevel difficulty = DifficultyLevel.Medium;
    [SerializeField] private PostProcessVolume postProcessVolume;

    public static event Action<LevelProgressKey> EnteredNewLevelEvent = delegate { };
    private static event Action<PerkDataPermanent.PermanentPerkType> ActivatePermanentPerkEvent = delegate { };

    private static readonly HashSet<LevelProgressKey> levelsEntered = new HashSet<LevelProgressKey>();
    private static readonly List<Action> endArenaActions = new List<Action>();
    private static readonly List<UnlockData> pendingUnlocks = new List<UnlockData>();
    private static bool arenaInProgress;

    public static DifficultyLevel Difficulty => Instance.difficulty;
    public static PostProcessVolume PostProcessVolume => Instance.postProcessVolume;

    public static int AreasCompleted { get; set; }
    /// <summary>
    /// Counts the area levels entered in this session (five per area); it is not reset by a new
    /// round, so item and enemy levels keep rising.
    /// </summary>
    public static int CurrentOverallLevel { get; set; }
    public static LevelProgressKey CurrentLevelProgressKey { get; private set; }
    public static ICollection<LevelProgressKey> LevelsEntered => levelsEntered;

    /// <summary>
    /// Paused while any pause menu of the game UI is open.
    /// </summary>
    public static bool GamePaused => UI.GameUI.AnyPauseExcept(null);

    /// <summary>
    /// Setting it from true to false ends the arena: the actions queued by DoAfterEndArenaEvent run
    /// once and are dropped.
    /// </summary>
    public static bool ArenaInProgress
    {
        get => arenaInProgress;
        set
        {
            var ended = arenaInProgress && !value;
            arenaInProgress = value;
            if (ended)
            {
                var actions = endArenaActions.ToArray();
                endArenaActions.Clear();
                foreach (var action in actions)
                {
                    action();
                }
            }
        }
    }

    /// <summary>
    /// Time played since the last session save; Global.SaveSessionProgress adds it to the saved
    /// time and then calls ResetSessionTime.
    /// </summary>
    public static float AreaTimeElapsed { get; private set; }

    /// <summary>
    /// The whole session's time: the saved time plus the time played since the last save.
    /// </summary>
    public static float SessionTimeElapsed => (Global.Exists ? Global.SessionProgressData.TimeElapsed : 0f) + AreaTimeElapsed;

    protected override void ProcessAwake()
    {
        AreasCompleted = 0;
        CurrentOverallLevel = 0;
        CurrentLevelProgressKey = null;
        levelsEntered.Clear();
        endArenaActions.Clear();
        pendingUnlocks.Clear();
        arenaInProgress = false;
        AreaTimeElapsed = 0f;

        // A new run starts with the player's controls on, whatever the last run left them at.
        InputManager.EnableInputs();

        Global.DoAfterAwake(LoadSessionProgress);
    }

    protected override void ProcessDestroy()
    {
        ActivatePermanentPerkEvent = delegate { };
    }

    private void LoadSessionProgress()
    {
        if (Instance != this || !Global.SessionProgressData.IsValid)
        {
            return;
        }

        var sessionProgressData = Global.SessionProgressData;
        AreasCompleted = sessionProgressData.AreasCompleted;
        CurrentOverallLevel = sessionProgressData.CurrentOverallLevel;
        foreach (var levelSaveData in sessionProgressData.CompletedLevelKeys)
        {
            var levelProgressKey = Global.GetLevelProgressKeyByName(levelSaveData.LevelKey);
            if (levelProgressKey != null)
            {
                levelsEntered.Add(levelProgressKey);
            }
        }
    }

    private void Update()
    {
        if (Instance != this)
        {
            return;
        }
        AreaTimeElapsed += Time.deltaTime;
    }

    private void LateUpdate()
    {
        if (Instance != this || pendingUnlocks.Count == 0)
        {
            return;
        }

        // Checked after the frame's updates rather than in ShowUnlock, because Global stores the
        // new level state only after calling it.
        var unlocks = pendingUnlocks.ToArray();
        pendingUnlocks.Clear();
        foreach (var unlockData in unlocks)
        {
            if (unlockData.IsUnlocked())
            {
                UI.UnlockUI.ActivatePrompt(unlockData);
            }
        }
    }

    public static void ResetSessionTime()
    {
        AreaTimeElapsed = 0f;
    }

    /// <summary>
    /// With enteredLevel false only the current key changes (the graveyard); otherwise a key not
    /// entered before is added to LevelsEntered, counts as a new overall level when it is an area
    /// level, and raises EnteredNewLevelEvent.
    /// </summary>
    public static void SetCurrentLevelProgressKey(LevelProgressKey levelProgressKey, bool enteredLevel = true)
    {
        CurrentLevelProgressKey = levelProgressKey;
        if (!enteredLevel || levelProgressKey == null || !levelsEntered.Add(levelProgressKey))
        {
            return;
        }

        if (levelProgressKey.LevelType != LevelProgressKey.AreaLevelType.None && levelProgressKey.LevelType != LevelProgressKey.AreaLevelType.TrialOfResolve)
        {
            CurrentOverallLevel++;
        }
        EnteredNewLevelEvent(levelProgressKey);
    }

    /// <summary>
    /// Runs the action once, when the arena in progress ends.
    /// </summary>
    public static void DoAfterEndArenaEvent(Action action)
    {
        endArenaActions.Add(action);
    }

    /// <summary>
    /// Shows the unlocks that the level key's new state unlocks, once Global has stored that state.
    /// </summary>
    public static void ShowUnlock(string levelKey)
    {
        if (!Exists || Global.AllUnlockData == null)
        {
            return;
        }

        foreach (var unlockData in Global.AllUnlockData)
        {
            if (pendingUnlocks.Contains(unlockData) || unlockData.IsUnlocked())
            {
                continue;
            }
            foreach (var levelProgressKey in unlockData.LevelProgressKeys)
            {
                if (levelProgressKey != null && levelProgressKey.name == levelKey)
                {
                    pendingUnlocks.Add(unlockData);
                    break;
                }
            }
        }
    }

    public static void InvokeActivatePermanentPerk(PerkDataPermanent.PermanentPerkType permanentPerkType)
    {
        ActivatePermanentPerkEvent(permanentPerkType);
    }

    public static void SubscribeActivatePermanentPerk(Action<PerkDataPermanent.PermanentPerkType> action)
    {
        ActivatePermanentPerkEvent += action;
    }

    public static void UnsubscribeActivatePermanentPerk(Action<PerkDataPermanent.PermanentPerkType> action)
    {
        ActivatePermanentPerkEvent -= action;
    }
}
