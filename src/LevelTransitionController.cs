/*
 * Runs per-level setup around dungeon generation. A post-process step assigns level progress keys
 * to level transitions and rooms along the main path. It also groups each main-path tile with its
 * reachable branch tiles into floor-plate objectives and totals enemy counts and par times per
 * key. When generation completes, it batches static meshes, warps the player to the spawn point
 * and, one frame later, fires a one-time level-ready event. During play, floor-plate presses and
 * tile entries drive the floor-plate UI, exit doors and enemy respawns, and reaching the final
 * main-path tile saves the last key's progress.
 */
using Quests;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UI;
using UnityEngine;
using Utility.Attribute;

// ReSharper disable once CheckNamespace

public class LevelTransitionController : MonoBehaviour
{
    /// <summary>
    /// Raised with true and the group when the player enters a tile of a group that has floor
    /// plates, and with false when it has none; the empty default handler lets Invoke run with no
    /// subscribers.
    /// </summary>
    public static event Action<bool, FloorPlateObjectiveData> ShowFloorPlateObjectiveEvent = (_, _) => {};
    
    [SerializeField] private Transform mainContent;
    [SerializeField] private Transform portalContent;
    [SerializeField] private TempObjects tempObjects;
    [SerializeField] private Material skybox;
    [GetComponent(SearchMode.Self)]
    [SerializeField] private DunGen.RuntimeDungeon runtimeDungeon;

    [SerializeField] private LevelProgressKey[] ALevelProgressKeys;
    [SerializeField] private LevelProgressKey[] BLevelProgressKeys;
    [SerializeField] private LevelProgressKey[] CLevelProgressKeys;

    /// <summary>
    /// Enemy spawn totals per progress key, rebuilt in OnPostProcess; LevelEnemies reads 0 for a
    /// key with no entry.
    /// </summary>
    private static readonly Dictionary<LevelProgressKey, int> levelEnemyTotals = new();

    public static int LevelEnemies => levelEnemyTotals.ContainsKey(GameSession.CurrentLevelProgressKey)
        ? levelEnemyTotals[GameSession.CurrentLevelProgressKey]
        : 0;

    /// <summary>
    /// Summed room par times per key, filled alongside levelEnemyTotals; a missing key reads as 0.
    /// </summary>
    private static readonly Dictionary<LevelProgressKey, int> levelParTimes = new();
    public static int LevelParTime => levelParTimes.ContainsKey(GameSession.CurrentLevelProgressKey)
        ? levelParTimes[GameSession.CurrentLevelProgressKey]
        : 0;

    /// <summary>
    /// Filled by InstanceTracker callbacks while enabled; the list order decides which keys each
    /// transition receives in OnPostProcess.
    /// </summary>
    private readonly List<LevelTransition> levelTransitions = new();
    /// <summary>
    /// One entry per main-path tile walked in OnPostProcess, searched linearly by the floor-plate
    /// and tile-entry handlers.
    /// </summary>
    private readonly List<FloorPlateObjectiveData> allFloorPlateObjectiveData = new();
    /// <summary>
    /// Triggered by DelayedLevelReady; DoAfterLevelReady subscribes callbacks to it.
    /// </summary>
    private static readonly OneTimeEvent levelReadyEvent = new();

    /// <summary>
    /// Runs at subsystem registration, before any scene loads, so totals and the ready event from
    /// an earlier play session are not reused.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void StaticInit()
    {
        levelReadyEvent.Reset();
        levelEnemyTotals.Clear();
        levelParTimes.Clear();
    }

    /// <summary>
    /// Groups one main-path tile with the branch tiles reached from it; FloorPlatesToPress starts
    /// as the sum of its rooms' plate counts and counts down as plates are pressed.
    /// </summary>
    public class FloorPlateObjectiveData
    {
        public DunGen.Tile MainTile;

        public readonly HashSet<DunGen.Tile> BranchingTiles = new();
        public int FloorPlatesToPress;
        public readonly List<FloorPlate> FloorPlates = new();
    }

    /// <summary>
    /// AreasCompleted 0 selects the A keys, 1 the B keys, and any other value the C keys.
    /// </summary>
    private LevelProgressKey[] ActiveProgressKeys => GameSession.AreasCompleted switch
                                                     {
                                                         0 => ALevelProgressKeys,
                                                         1 => BLevelProgressKeys,
                                                         _ => CLevelProgressKeys,
                                                     };
    
    private void OnEnable()
    {
        AdaptableAdjacentRoomCulling.PlayerEnteredTileEvent += OnPlayerEnteredTile;
        InstanceTracker<LevelTransition>.RegisterListener(OnLevelTransitionAdded, OnLevelTransitionRemoved);
        SecretPortal.StartGeneratePortalRoomEvent += OnStartGeneratePortalRoom;
        SecretRoom.ExitPortalRoomEvent += OnExitPortalRoom;
        FloorPlate.FloorPlatePressedEvent += OnFloorPlatePressed;
        // The post-process step is registered for the AfterBuiltIn phase, so it runs after the
        // generator's built-in post-processing.
        runtimeDungeon.Generator.RegisterPostProcessStep(OnPostProcess, 5, DunGen.PostProcessPhase.AfterBuiltIn);
        runtimeDungeon.Generator.OnGenerationStatusChanged += OnGenerationStatusChanged;
    }

    /// <summary>
    /// Mirrors OnEnable, and also resets the ready event and cleans up temp objects so a later
    /// enable starts fresh.
    /// </summary>
    private void OnDisable()
    {
        AdaptableAdjacentRoomCulling.PlayerEnteredTileEvent -= OnPlayerEnteredTile;
        InstanceTracker<LevelTransition>.UnregisterListener(OnLevelTransitionAdded, OnLevelTransitionRemoved);
        SecretPortal.StartGeneratePortalRoomEvent -= OnStartGeneratePortalRoom;
        SecretRoom.ExitPortalRoomEvent -= OnExitPortalRoom;
        FloorPlate.FloorPlatePressedEvent -= OnFloorPlatePressed;
        runtimeDungeon.Generator.UnregisterPostProcessStep(OnPostProcess);
        runtimeDungeon.Generator.OnGenerationStatusChanged -= OnGenerationStatusChanged;
        levelReadyEvent.Reset();
        tempObjects.CleanUp();
    }

    /// <summary>
    /// Reparents the secret room under portalContent so it stays visible while mainContent is
    /// hidden; room culling follows the same flag.
    /// </summary>
    private void HandlePortalRoom(bool showMainContent, SecretRoom secretRoom)
    {
        secretRoom.transform.SetParent(portalContent);
        mainContent.gameObject.SetActive(showMainContent);
        PlayerLogic.Player.ActivateRoomCulling(showMainContent, false);
    }

    private void OnStartGeneratePortalRoom(SecretPortal secretPortal, SecretRoom secretRoom)
    {
        HandlePortalRoom(false, secretRoom);
    }

    private void OnExitPortalRoom(SecretPortal secretPortal, SecretRoom secretRoom)
    {
        HandlePortalRoom(true, secretRoom);
    }

    /// <summary>
    /// Quest-objective plates are ignored here. For other plates, the first group whose main or
    /// branch tiles include the plate's room tile is counted down. At 0 the main room's exit door
    /// may open, and with the FloorPlateEnemyRespawn orb enemies respawn in the main room and every
    /// branch room.
    /// </summary>
    private void OnFloorPlatePressed(FloorPlate floorPlate)
    {
        if (floorPlate.QuestObjective) return;

        var roomEventHandler = floorPlate.GetComponentInParent<RoomEventHandler>();
        if (roomEventHandler == null) return;

        foreach (var floorPlateObjectiveData in allFloorPlateObjectiveData)
        {
            if (floorPlateObjectiveData.MainTile == roomEventHandler.MyTile || floorPlateObjectiveData.BranchingTiles.Contains(roomEventHandler.MyTile))
            {
                floorPlateObjectiveData.FloorPlatesToPress--;
                FloorPlateUI.TriggerFloorPlate();

                // Example: a group of 3 plates stops here after the first two presses (2, then 1
                // left); the third press reaches 0 and finishes the objective.
                if (floorPlateObjectiveData.FloorPlatesToPress >= 1) break;

                bool respawnEnemies = PlayerLogic.Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.FloorPlateEnemyRespawn);

                var mainRoomEventHandler = floorPlateObjectiveData.MainTile.GetComponent<RoomEventHandler>();
                if (mainRoomEventHandler)
                {
                    mainRoomEventHandler.AllowOpenMainExitDoor();
                    FloorPlateUI.PlayFinishedAnimation();
                    if (respawnEnemies) mainRoomEventHandler.SpawnEnemiesForRoom();
                }

                // If the challenge orb doesn't respawn enemies
                if (!respawnEnemies) break;

                // Else respawn enemies for branching rooms too
                foreach (var tile in floorPlateObjectiveData.BranchingTiles)
                {
                    // ReSharper disable once Unity.NoNullPatternMatching
                    var re = tile.GetComponent<RoomEventHandler>();
                    // Branch tiles are added to the group even without a RoomEventHandler, so this
                    // lookup can fail.
                    if (re) re.SpawnEnemiesForRoom();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Updates the floor-plate UI for every group containing the tile, then records level
    /// completion if the tile is the final main-path tile.
    /// </summary>
    private void OnPlayerEnteredTile(DunGen.Tile tile)
    {
        foreach (var floorPlateObjectiveData in allFloorPlateObjectiveData)
        {
            if (floorPlateObjectiveData.MainTile == tile || floorPlateObjectiveData.BranchingTiles.Contains(tile))
            {
                int floorPlateCount = floorPlateObjectiveData.FloorPlates.Count;

                if (floorPlateCount > 0)
                {
                    // The counts are equal only before any plate in the group is pressed, so the
                    // UI is initialised then and not reset on later entries.
                    if (floorPlateCount == floorPlateObjectiveData.FloorPlatesToPress)
                    {
                        FloorPlateUI.Initialize(floorPlateCount);
                    }

                    // During an arena the UI stays hidden, but the objective event still fires.
                    if (!GameSession.ArenaInProgress) FloorPlateUI.Activate(true);

                    ShowFloorPlateObjectiveEvent.Invoke(true, floorPlateObjectiveData);
                }
                else
                {
                    FloorPlateUI.Activate(false);
                    ShowFloorPlateObjectiveEvent.Invoke(false, floorPlateObjectiveData);
                }
            }
        }

        // If entering the last tile of the main path...
        ReadOnlyCollection<DunGen.Tile> mainPathTiles = tile.Dungeon.MainPathTiles;
        // [^1] is the last main-path tile; any other tile ends here.
        if (mainPathTiles[^1] != tile) return;

        // ...it is visited/completed
        if (Quests.QuestController.ActiveQuestObjective != default(QuestObjectiveData.QuestObjectiveType)) Quests.QuestController.EndLevelQuest();
        // The last key of the active set is the one saved as visited and completed.
        LevelProgressKey[] progressKeys = ActiveProgressKeys;
        Global.SaveLevelProgress(progressKeys[^1].name, ProgressBlock.ProgressState.VisitedCompleted);
    }

    private void OnLevelTransitionAdded(LevelTransition levelTransition)
    {
        levelTransitions.Add(levelTransition);
    }

    private void OnLevelTransitionRemoved(LevelTransition levelTransition)
    {
        levelTransitions.Remove(levelTransition);
    }
    
    private void OnGenerationStatusChanged(DunGen.DungeonGenerator generator, DunGen.GenerationStatus status)
    {
        // Only the Complete status proceeds; all earlier statuses are ignored.
        if (status != DunGen.GenerationStatus.Complete) return;

        // Batch static meshes together
        var toBatch = new List<GameObject>();
        // Passing true includes inactive children, so static objects under disabled parents are
        // batched too.
        foreach (var meshRenderer in generator.Root.GetComponentsInChildren<MeshRenderer>(true))
        {
            if (meshRenderer.gameObject.isStatic) toBatch.Add(meshRenderer.gameObject);
        }

        // Root is passed as the static batch root for the combined meshes.
        StaticBatchingUtility.Combine(toBatch.ToArray(), generator.Root);

        PlayerLogic.PlayerMovementController.Stop();
        ParticleSystem.ResetPreMappedBufferMemory();
        
        // Requires a PlayerSpawn in the generated dungeon.
        var playerSpawn = generator.Root.GetComponentInChildren<PlayerSpawn>();
        var forward = playerSpawn.transform.forward;
        PlayerLogic.Player.PlayerCam.transform.forward = forward;
        // Places the player 0.1 units along the spawn's forward, with the camera already turned to
        // face that way.
        PlayerLogic.PlayerMovementController.Warp(playerSpawn.transform.position + forward * 0.1f);
        PlayerLogic.CameraLook.ResetRotationValues();
        StartCoroutine(DelayedLevelReady());
    }

    /// <summary>
    /// Waits one frame after generation completes before firing the ready event and enabling room
    /// culling.
    /// </summary>
    private static IEnumerator DelayedLevelReady()
    {
        yield return null;
        levelReadyEvent.Trigger();
        PlayerLogic.Player.ActivateRoomCulling(true, true);
    }

    public static void DoAfterLevelReady(Action action)
    {
        levelReadyEvent.Subscribe(action);
    }

    private void OnPostProcess(DunGen.DungeonGenerator generator)
    {
        // Analysis runs of the generator are skipped entirely.
        if (generator.IsAnalysis) return;

        // Set Skybox
        if (skybox != null)
        {
            PlayerLogic.Player.PlayerCam.clearFlags = CameraClearFlags.Skybox;
            RenderSettings.skybox = skybox;
        }

        // First pass, in tracker order: each transition gets the key at its position as
        // PreviousLevelKey and the following key as NextLevelKey. With keys K1,K2,K3, the first
        // gets K1/K2, the second K2/K3, and the third K3 with no next.
        var levelProgressKeyQueue = new Queue<LevelProgressKey>();
        foreach (var levelProgressKey in ActiveProgressKeys)
            levelProgressKeyQueue.Enqueue(levelProgressKey);

        foreach (var levelTransition in levelTransitions)
        {
            if (levelProgressKeyQueue.TryDequeue(out var current)) levelTransition.PreviousLevelKey = current;
            if (levelProgressKeyQueue.TryPeek(out var next)) levelTransition.NextLevelKey = next;
        }

        // Refills the queue from the start, so the room pass below uses the keys again from K1.
        levelProgressKeyQueue.Clear();
        foreach (var levelProgressKey in ActiveProgressKeys)
            levelProgressKeyQueue.Enqueue(levelProgressKey);

        var roomEventHandlers = new List<RoomEventHandler>();
        var setUpTiles = new HashSet<DunGen.Tile>();

        foreach (var tile in generator.CurrentDungeon.MainPathTiles)
        {
            // With keys K1,K2: tiles before the first transition use K1, the transition tile and
            // those after it use K2, and a second transition empties the queue and ends the walk.
            if (levelProgressKeyQueue.Count > 0 && tile.GetComponentInChildren<LevelTransition>())
            {
                levelProgressKeyQueue.Dequeue();
            }

            // Once the keys run out, the tile walk stops here; the totals, the LOD pass and the
            // quest setup below still run.
            if (!levelProgressKeyQueue.TryPeek(out var levelProgressKey)) break;

            // A new group per main-path tile; its branches are gathered below.
            var floorPlateObjectiveData = new FloorPlateObjectiveData { MainTile = tile };

            allFloorPlateObjectiveData.Add(floorPlateObjectiveData);
            
            SetupRoom(tile, levelProgressKey, false, floorPlateObjectiveData);
            SetupAdjacentBranches(tile, levelProgressKey, floorPlateObjectiveData);

            // ReSharper disable once LocalFunctionHidesMethod
            void SetupAdjacentBranches(DunGen.Tile tile, LevelProgressKey levelProgressKey, FloorPlateObjectiveData floorPlateObjectiveData)
            {
                // Recurses depth-first through adjacent branch-path tiles; setUpTiles stops a
                // branch tile from joining two groups or being visited twice, and main-path
                // neighbours fail the BranchPathTiles check.
                foreach (var adjacentTile in tile.GetAdjactedTiles())
                {
                    if (!setUpTiles.Contains(adjacentTile) && generator.CurrentDungeon.BranchPathTiles.Contains(adjacentTile))
                    {
                        setUpTiles.Add(adjacentTile);
                        SetupRoom(adjacentTile, levelProgressKey, true, floorPlateObjectiveData);
                        floorPlateObjectiveData.BranchingTiles.Add(adjacentTile);
                        SetupAdjacentBranches(adjacentTile, levelProgressKey, floorPlateObjectiveData);
                    }
                }
            }

            // ReSharper disable once LocalFunctionHidesMethod
            void SetupRoom(DunGen.Tile tile, LevelProgressKey levelProgressKey, bool branchRoom, FloorPlateObjectiveData floorPlateObjectiveData)
            {
                // Tiles without a RoomEventHandler add nothing here but still join BranchingTiles
                // in the caller.
                if (!tile.TryGetComponent(out RoomEventHandler roomEventHandler)) return;

                roomEventHandler.BranchRoom = branchRoom;
                roomEventHandler.MyLevelProgressKey = levelProgressKey;
                roomEventHandlers.Add(roomEventHandler);
                floorPlateObjectiveData.FloorPlatesToPress += roomEventHandler.FloorPlatesToPress;
                floorPlateObjectiveData.FloorPlates.AddRange(roomEventHandler.FloorPlates);
                // Main-path tiles are marked too, though only branch tiles are ever checked
                // against this set.
                setUpTiles.Add(tile);
            }
        }

        // Totals are rebuilt from scratch on each post-process.
        levelEnemyTotals.Clear();
        levelParTimes.Clear();

        foreach (var roomEventHandler in roomEventHandlers)
        {
            var levelKey = roomEventHandler.MyLevelProgressKey;
            var roomQuestSpawnCount = roomEventHandler.GetRoomSpawnCount(levelKey.TotalLevel);
            var roomQuestParTime = roomEventHandler.RoomParTime;

            // TryAdd stores the first room for a key; later rooms with the same key are added to
            // it.
            if (!levelEnemyTotals.TryAdd(levelKey, roomQuestSpawnCount)) levelEnemyTotals[levelKey] += roomQuestSpawnCount;
            if (!levelParTimes.TryAdd(levelKey, roomQuestParTime)) levelParTimes[levelKey] += roomQuestParTime;
        }

        var firstLevelProgressKey = ActiveProgressKeys[0];
        // The first key of the active set becomes the current level.
        GameSession.SetCurrentLevelProgressKey(firstLevelProgressKey, true);

        LODController.ProcessLODS(transform);

        // Once quests exist, rooms are shuffled so the quest floor plate lands in a random
        // eligible room. The loop stops at the first room whose level quest is a timed or elite
        // floor-plate objective and that can spawn plates and has one reserved.
        Quests.QuestController.DoAfterQuestsGenerated(() =>
        {
            roomEventHandlers.Shuffle();
            foreach (var roomEventHandler in roomEventHandlers)
            {
                // The null-conditional yields null when the level has no quest, and null matches
                // neither pattern below.
                var questObjectiveType = Quests.QuestController.GetQuestForLevel(roomEventHandler.MyLevelProgressKey)?.MyObjective.MyObjectiveType;
                if (questObjectiveType is QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent or QuestObjectiveData.QuestObjectiveType.EliteFloorPlateEvent
                    && roomEventHandler.SpawnFloorPlates
                    && roomEventHandler.HasReservedFloorPlate)
                {
                    roomEventHandler.ActivateQuestObjectiveFloorPlate();
                    break;
                }
            }

            // Activates the first key's quest after the quest floor plate has been chosen.
            Quests.QuestController.ActivateQuest(firstLevelProgressKey);
        });
    }
}
