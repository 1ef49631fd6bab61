/*
 * Singleton that builds an area with one of three DunGen RuntimeDungeon instances, chosen by area
 * type, and tears it down again. GenerateLevel shows the loading spinner and starts a coroutine.
 * After one frame, the coroutine tells the graveyard which area is entered, turns off player
 * cameras, scales the dungeon length by areas completed and starts generation. Status callbacks
 * then hide the graveyard and reveal the dungeon. On completion they restore the cameras, play a
 * portal effect for the area and log the load time. CleanUp destroys the generated root and raises
 * CleanUpLevelEvent.
 */
using PlayerLogic;
using Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using UI;
using UnityEngine;

public class LevelGenerator : ProtectedSingletonBehavior<LevelGenerator>
{
    /// <summary>
    /// Starts with an empty delegate so DoCleanUp can raise it without a null check when nobody has
    /// subscribed.
    /// </summary>
    public static event Action CleanUpLevelEvent = delegate { };

    #region Fields
    [SerializeField]
    private DunGen.RuntimeDungeon runtimeDungeon;
    [SerializeField]
    private DunGen.RuntimeDungeon runtimeCave;
    [SerializeField]
    private DunGen.RuntimeDungeon runtimeForest;
    private float startLoadTimestamp;
    private DunGen.RuntimeDungeon currentRuntimeDungeon;
    private Coroutine levelGenerationStartProcess;
    /// <summary>
    /// Remembered for the status callbacks and for log text; reset to None on cleanup.
    /// </summary>
    private LevelProgressKey.AreaLevelType lastAreaLevelType;
    #endregion
    #region Properties
    /// <summary>
    /// Log label such as "Cave C" for a cave with two areas completed, since AreaLetterType counts
    /// A as 0; values outside that enum print as plain numbers.
    /// </summary>
    private string AreaName => $"{lastAreaLevelType} {(LevelProgressKey.AreaLetterType)GameSession.AreasCompleted}";
    #endregion

    public static void GenerateLevel(LevelProgressKey.AreaLevelType areaLevelType)
    {
        if (Instance) Instance.DoGenerateLevel(areaLevelType);
    }

    private void OnGenerationStatusChanged(DunGen.DungeonGenerator generator, DunGen.GenerationStatus status)
    {
        switch (status)
        {
            // Once generation reaches post-processing, the graveyard is hidden and the chosen
            // dungeon object is shown.
            case DunGen.GenerationStatus.PostProcessing:
                GraveyardController.SetActive(false);
                currentRuntimeDungeon.gameObject.SetActive(true);
                break;
            case DunGen.GenerationStatus.Failed:
                Debug.Log($"Failed to generate {AreaName}!");
                break;
            // The spinner and player cameras are restored only here; the Failed case just logs.
            case DunGen.GenerationStatus.Complete:
                GameUI.LevelLoadingIndicator.gameObject.SetActive(false);    // Completely disable spinner UI.
                Player.EnableCams(true);
                switch (lastAreaLevelType)
                {
                    case LevelProgressKey.AreaLevelType.Dungeon:
                        ScreenFXPlayer.PlaySecretPortalFX();
                        break;
                    case LevelProgressKey.AreaLevelType.Cave:
                        ScreenFXPlayer.PlayBluePortalFX();
                        break;
                    case LevelProgressKey.AreaLevelType.Forest:
                        ScreenFXPlayer.PlayRedPortalFX();
                        break;
                }
                // Real time ignores time scale, so this measures wall-clock seconds since just
                // before Generate was called.
                float elapsedTime = Time.realtimeSinceStartup - startLoadTimestamp;
                Debug.Log($"{AreaName} loaded in {elapsedTime} seconds.");
                break;
        }
    }

    private void DoGenerateLevel(LevelProgressKey.AreaLevelType areaLevelType)
    {
        // Drops requests while a start coroutine is pending; the handle is cleared right after
        // Generate is called.
        if (levelGenerationStartProcess != null) return;

        GameUI.LevelLoadingIndicator.gameObject.SetActive(true);
        levelGenerationStartProcess = StartCoroutine(DelayedGenerate(areaLevelType));
        // Set after StartCoroutine returns, which is still before the coroutine resumes past its
        // first yield, so the status callbacks see this type.
        lastAreaLevelType = areaLevelType;
    }

    private IEnumerator DelayedGenerate(LevelProgressKey.AreaLevelType areaLevelType)
    {
        yield return null;  // Yield 1 frame for graveyard to deactivate.

        switch (areaLevelType)
        {
            case LevelProgressKey.AreaLevelType.Dungeon:
                currentRuntimeDungeon = runtimeDungeon;
                GraveyardController.Instance.EnterDungeon();
                break;
            case LevelProgressKey.AreaLevelType.Cave:
                currentRuntimeDungeon = runtimeCave;
                GraveyardController.Instance.EnterCave();
                break;
            case LevelProgressKey.AreaLevelType.Forest:
                currentRuntimeDungeon = runtimeForest;
                GraveyardController.Instance.EnterForest();
                break;
        }

        Player.EnableCams(false);

        startLoadTimestamp = Time.realtimeSinceStartup;
        // Dungeon length grows with progress: MathFormulas turns the number of completed areas
        // into the multiplier.
        currentRuntimeDungeon.Generator.LengthMultiplier = MathFormulas.HalfStepDifficultyScaleMultiplier(GameSession.AreasCompleted);
        // Attached for each generation and detached in DoCleanUp, so the handler stays attached
        // until the next cleanup.
        currentRuntimeDungeon.Generator.OnGenerationStatusChanged += OnGenerationStatusChanged;
        currentRuntimeDungeon.Generate();

        // Clearing the handle lets DoGenerateLevel accept a new request.
        levelGenerationStartProcess = null;
    }

    public static void CleanUp()
    {
        if (Instance) Instance.DoCleanUp();
    }

    private void DoCleanUp()
    {
        // Skipped if nothing was generated yet; the culling reset, the type reset and the event
        // still happen.
        if (currentRuntimeDungeon != null)
        {
            currentRuntimeDungeon.gameObject.SetActive(false);
            currentRuntimeDungeon.Generator.OnGenerationStatusChanged -= OnGenerationStatusChanged;
            // Unity defers Destroy to the end of the frame, so the generated objects still exist
            // while CleanUpLevelEvent handlers run.
            Destroy(currentRuntimeDungeon.Root);
        }

        Player.ActivateRoomCulling(false, true);
        lastAreaLevelType = LevelProgressKey.AreaLevelType.None;
        // Raised last, after the dungeon is hidden and the area type is reset.
        CleanUpLevelEvent();
    }
}
