/*
 * Provides debug hotkeys and cheat flags while test mode is on. Test mode is on in the editor, and
 * in builds after a four-modifier toggle. Update toggles flags or calls game systems directly on
 * key presses. The static properties expose the flags to other code and read false, or a neutral
 * 1, when no instance exists.
 */
using System;
using HitDetection;
using PlayerLogic;
using Quests;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TestModeController : ProtectedSingletonBehavior<TestModeController>
{
    private bool testEditorInBuild;
    private bool freeCamMode;
    private bool slowTimeScale;
    private bool godMode;
    private bool killMode;
    private bool alwaysEliteEnemies;

    /// <summary>
    /// These return false when no instance exists, so callers need no null check.
    /// </summary>
    public static bool FreeCamMode => Instance && Instance.freeCamMode;
    public static bool GodMode => Instance && Instance.godMode;
    public static bool KillMode => Instance && Instance.killMode;
    public static bool AlwaysEliteEnemies => Instance && Instance.alwaysEliteEnemies;
    /// <summary>
    /// Exists guards Instance, so this is false without an instance, even in the editor.
    /// </summary>
    public static bool TestMode => Exists && (Instance.testEditorInBuild || Application.isEditor);
    /// <summary>
    /// True only on the frame Backspace goes down, with or without modifiers.
    /// </summary>
    public static bool TestKillArenaEnemies => TestMode && Input.GetKeyDown(KeyCode.Backspace);
    /// <summary>
    /// 0.1 while slow time is toggled on. TimeScaleController multiplies Time.timeScale by it every
    /// frame.
    /// </summary>
    public static float TestTimeScaleMultiplier => Instance && Instance.slowTimeScale ? 0.1f : 1f;
    /// <summary>
    /// 5 while Z is held in test mode, else 1.
    /// </summary>
    public static float TestModeSpeedMultiplier => TestMode && Input.GetKey(KeyCode.Z) ? 5 : 1;
    /// <summary>
    /// Starts with an empty handler so Invoke works with no subscribers.
    /// </summary>
    public static event Action JumpToNextLevelEvent = () => {};

    private void Update()
    {
        // Hotkeys, including the toggle, do nothing without a game session.
        if (!GameSession.Exists) return;
        
        // Holding both Shift and both Control keys while Z goes down flips test mode in builds.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKey(KeyCode.RightShift) && Input.GetKey(KeyCode.RightControl) && Input.GetKeyDown(KeyCode.Z))
        {
            testEditorInBuild = !testEditorInBuild;
        }
        
        if (!TestMode) return;
        
        if (Input.GetKeyDown(KeyCode.P))
        {
            // P sets the areas-completed count to 3 and the overall level to 15 before activating
            // the portal.
            GameSession.AreasCompleted = 3;
            GameSession.CurrentOverallLevel = 15;
            GraveyardController.ActivateMawPortal();
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            // L marks every quest completed and refreshes its reward choices.
            foreach (var questData in QuestController.Quests)
            {
                questData.MyState = QuestData.QuestState.Completed;
                questData.RefreshQuestRewardSelections();
            }
        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            JumpToNextLevelEvent.Invoke();
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            Global.MetaProgressData.HelenaQuestData.MyTotalExperience += 99999;
        }
        if (Input.GetKeyDown(KeyCode.M))
        {
            godMode = !godMode;
        }
        if(Input.GetKeyDown(KeyCode.N))
        {
            killMode = !killMode;
        }
        if(Input.GetKeyDown(KeyCode.Y))
        {
            alwaysEliteEnemies = !alwaysEliteEnemies;
        }
        if (Input.GetKeyDown(KeyCode.B))
        {
            // Adds 10000 per round, for example 30000 in round 3.
            Player.PlayerInventory.AddEssence(10000 * Global.SessionProgressData.CurrentRound);
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            slowTimeScale = !slowTimeScale;
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            foreach (var door in FindObjectsOfType<Door>())
            {
                door.Open();
            }
        }
        // With Shift held, both this block and the O block above run in the same frame.
        if(Input.GetKeyDown(KeyCode.O) && Input.GetKey(KeyCode.LeftShift))
        {
            foreach (var door in FindObjectsOfType<Door>())
            {
                door.Open(false);
            }
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            GraveyardController.SpawnAtPortal(Player.Transform);
        }
        if (Input.GetKeyDown(KeyCode.F1))
        {
            Global.TestUnlockAll();
        }
        // Shift+F2 opens the game-over screen as a victory, while plain F2 kills the player
        // instantly.
        if(Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.F2))
        {
            GameOverUI.Activate(new DeathStats
            {
                LevelProgressKey = GraveyardController.GetLevelProgressKey(),
                KilledBy = "Test Victory",
                TimeElapsed = GameSession.SessionTimeElapsed
            }, true);
        }
        else if (Input.GetKeyDown(KeyCode.F2))
        {
            Player.TakeDamage(new HitData { SourceName = "Test Death", InstantKill = true });
        }
        if (Input.GetKeyDown(KeyCode.Slash))
        {
            // Free cam turns off player collisions with the enemy, wall, door and solid door
            // layers and hides the player's visible objects. Toggling again restores both.
            freeCamMode = !freeCamMode;
            Physics.IgnoreLayerCollision(LayerUtility.PlayerLayer, LayerUtility.EnemyLayer, freeCamMode);
            Physics.IgnoreLayerCollision(LayerUtility.PlayerLayer, LayerUtility.WallLayer, freeCamMode);
            Physics.IgnoreLayerCollision(LayerUtility.PlayerLayer, LayerUtility.DoorLayer, freeCamMode);
            Physics.IgnoreLayerCollision(LayerUtility.PlayerLayer, LayerUtility.SolidDoorLayer, freeCamMode);
            Player.ActivatePlayerVisibleObjects(!freeCamMode);
        }
        if (Input.GetKeyDown(KeyCode.Minus))
        {
            // Minus and Equals move the camera down or up by 0.1 units per press.
            Player.PlayerCam.transform.position -= Vector3.up * 0.1f;
        }
        if (Input.GetKeyDown(KeyCode.Equals))
        {
            Player.PlayerCam.transform.position += Vector3.up * 0.1f;
        }
        // Control+Shift+Delete erases every PlayerPrefs key.
        if(Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Delete))
        {
            PlayerPrefs.DeleteAll();
        }
        // Control+Shift+Backspace clears game data. The same press also makes TestKillArenaEnemies
        // true.
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKey(KeyCode.LeftControl) && Input.GetKeyDown(KeyCode.Backspace))
        {
            Global.ClearGameData();
        }
    }
}
