/*
 * Keeps static lists of every tracked enemy and the tile each one is in, fed by InstanceTracker
 * add and remove callbacks and by room enter and exit events. Every CullingInterval, Update
 * reorders that list with living active enemies first and drops dead ones. It then shows or hides
 * each enemy by culling type, tile, distance and a running maxEnemies count. The same list also
 * sets the player's combat state, which changes only after a short delay and raises the entered or
 * exited event.
 */
using System;
using System.Collections.Generic;
using DunGen;
using EnemyLogic;
using PlayerLogic;
using UI;
using UnityEngine;

/// 
/// Handles enemies spawned in the level. Tracks as a static. Registers the enemy to a list when enemy is spawned.
/// If number of enemies is more than 10, enemy is despawned or put in a queue until an active enemy is despawned.
/// Also used for player combat state
/// 
public class EnemyObserver : MonoBehaviour
{
    /// <summary>
    /// Initialised with empty delegates, so they can be invoked without null checks.
    /// </summary>
    public static event Action PlayerEnteredCombatEvent = delegate { };
    public static event Action PlayerExitedCombatEvent = delegate { };

    [SerializeField]
    private int maxEnemies = 10;
    [SerializeField]
    private float cullingDistance = 25f;

    /// <summary>
    /// Static and shared by every instance; OnDestroy clears enemies and enemyTiles but not the
    /// scratch lists below.
    /// </summary>
    private static Dictionary<EnemyBehaviour, Tile> enemyTiles = new Dictionary<EnemyBehaviour, Tile>();
    private static List<EnemyBehaviour> enemies = new List<EnemyBehaviour>();
    /// <summary>
    /// Scratch lists, rebuilt on each cull pass to reorder enemies.
    /// </summary>
    private static List<EnemyBehaviour> activeEnemies = new List<EnemyBehaviour>();
    private static List<EnemyBehaviour> inactiveEnemies = new List<EnemyBehaviour>();

    private float combatTimer;
    private float explorationTimer;
    private float lastCullTimestamp;

    private const int CombatStateEnemyMinimum = 2;
    private const float CullingInterval = 0.5f;
    private const float CombatDelay = 0.25f;
    private const float ExplorationDelay = 3f;

    public static Tile GetEnemyTile(EnemyBehaviour enemyBehavior)
    {
        // Returns null when no tile is recorded for the enemy.
        enemyTiles.TryGetValue(enemyBehavior, out var tile);
        return tile;
    }

    public static IReadOnlyList<EnemyBehaviour> AllEnemies => enemies.AsReadOnly();

    public static bool PlayerIsInCombat { get; private set; }

    private void Awake()
    {
        // Reset here because the static property outlives scene objects.
        PlayerIsInCombat = false;
        InstanceTracker<EnemyBehaviour>.RegisterListener(OnEnemyAdded, OnEnemyRemoved);
        RoomEventHandler.EnemyEnteredTileEvent += OnEnemyEnteredTile;
        RoomEventHandler.EnemyExitedTileEvent += OnEnemyExitedTile;
    }

    private void OnDestroy()
    {
        InstanceTracker<EnemyBehaviour>.UnregisterListener(OnEnemyAdded, OnEnemyRemoved);
        RoomEventHandler.EnemyEnteredTileEvent -= OnEnemyEnteredTile;
        RoomEventHandler.EnemyExitedTileEvent -= OnEnemyExitedTile;
        enemies.Clear();
        enemyTiles.Clear();
    }

    private void Update()
    {
        UpdateCulling();
        UpdatePlayerCombatState();
    }

    private void UpdateCulling()
    {
        // Limits culling to one pass every CullingInterval (0.5 seconds).
        if (Time.time - lastCullTimestamp < CullingInterval)
        {
            return;
        }

        activeEnemies.Clear();
        inactiveEnemies.Clear();

        foreach (EnemyBehaviour enemy in enemies)
        {
            // Dead enemies go into neither list, so the rebuild below removes them from enemies.
            if (enemy.IsDead)
            {
                continue;
            }

            if (enemy.gameObject.activeInHierarchy)
            {
                activeEnemies.Add(enemy);
            }
            else
            {
                inactiveEnemies.Add(enemy);
            }
        }

        // Active enemies come first, so they take the maxEnemies slots before hidden ones.
        enemies.Clear();
        enemies.AddRange(activeEnemies);
        enemies.AddRange(inactiveEnemies);

        lastCullTimestamp = Time.time;

        int visibleEnemies = 0;
        foreach (EnemyBehaviour enemy in enemies)
        {
            enemyTiles.TryGetValue(enemy, out Tile enemyTile);

            // A true result sets the enemy active. CullingType.None always shows. An enemy in the
            // player's tile, or any Arena enemy, shows while fewer than maxEnemies are visible.
            // Any other enemy shows under the same count only if it has no tile or its tile is
            // visible, and it is within cullingDistance. Example with maxEnemies 10: an eleventh
            // candidate in the player's tile stays hidden.
            var cull = enemy.CullingType == CullingType.None
                       || ((enemyTile == PlayerLogic.Player.GetPlayerTile() || enemy.CullingType == CullingType.Arena)
                           && visibleEnemies < maxEnemies)
                       || ((!enemyTile || PlayerLogic.Player.IsTileVisible(enemyTile))
                           && visibleEnemies < maxEnemies
                           && GetDistanceToPlayer(enemy) < cullingDistance);

            // While a secret room exists, every enemy is hidden.
            if (SecretRoom.Instance)
            {
                cull = false;
            }

            // The blood effect plays only when a hidden enemy becomes visible.
            if (!enemy.gameObject.activeInHierarchy && cull)
            {
                EffectsReferences.BloodSpawnEffectsPlayer.PlayEffect(enemy.transform.position);
            }
            
            enemy.gameObject.SetActive(cull);

            if (cull)
            {
                visibleEnemies++;
            }
        }
    }

    private void UpdatePlayerCombatState()
    {
        bool EnemyIsAggro(EnemyBehaviour enemy)
        {
            return enemy && !enemy.IsDead && enemy.gameObject.activeInHierarchy && (enemy.InPursuit || enemy.CanPursue());
        }

        // Pausing, an arena or a secret room resets both timers; an arena still forces the combat
        // state below.
        if (GameSession.GamePaused || GameSession.ArenaInProgress || SecretRoom.Instance)
        {
            explorationTimer = 0f;
            combatTimer = 0f;
        }
        else if (PlayerInCombat())
        {
            combatTimer += Time.unscaledDeltaTime;
            explorationTimer = 0f;
        }
        else
        {
            explorationTimer += Time.unscaledDeltaTime;
            combatTimer = 0f;
        }

        bool PlayerInCombat()
        {
            int aggroedEnemies = 0;
            
            foreach (EnemyBehaviour enemy in enemies)
            {
                if (EnemyIsAggro(enemy))
                {
                    aggroedEnemies++;
                }
            }
            // Entering combat needs two or more aggroed enemies, but staying in combat needs only
            // one.
            return aggroedEnemies > (PlayerIsInCombat ? 0 : 1);
        }

        // Combat starts after more than 0.25 unscaled seconds of aggro, or at once during an
        // arena. It ends only after more than 3 seconds without aggro.
        if (combatTimer > CombatDelay || GameSession.ArenaInProgress)
        {
            if (!PlayerIsInCombat)
            {
                PlayerIsInCombat = true;
                PlayerEnteredCombatEvent();
            }
        }
        else if (explorationTimer > ExplorationDelay && PlayerIsInCombat)
        {
            PlayerIsInCombat = false;
            PlayerExitedCombatEvent();
        }
    }

    private float GetDistanceToPlayer(EnemyBehaviour enemyBehaviour)
    {
        return Vector3.Distance(PlayerLogic.Player.Transform.position, enemyBehaviour.transform.position);
    }

    private void OnEnemyAdded(EnemyBehaviour enemy)
    {
        // A new enemy starts hidden and gets a LooseChild component; a duplicate add changes
        // nothing.
        if (!enemies.Contains(enemy))
        {
            enemy.gameObject.SetActive(false);
            enemy.gameObject.AddComponent<LooseChild>().Initialize();
            enemies.Add(enemy);
        }

        // Moving the timestamp back one interval makes the next Update run a cull pass at once.
        lastCullTimestamp = Time.time - CullingInterval;
    }

    private void OnEnemyRemoved(EnemyBehaviour enemy)
    {
        enemies.Remove(enemy);

        if (enemyTiles.ContainsKey(enemy))
        {
            enemyTiles.Remove(enemy);
        }
    }
    
    public static void AddEnemyTile(EnemyBehaviour enemy, Tile tile)
    {
        OnEnemyEnteredTile(enemy, tile);
    }

    private static void OnEnemyEnteredTile(EnemyBehaviour enemy, Tile tile)
    {
        // Overwrites the tile if one is already recorded for the enemy.
        if (!enemyTiles.TryAdd(enemy, tile))
        {
            enemyTiles[enemy] = tile;
        }
    }

    private static void OnEnemyExitedTile(EnemyBehaviour enemy, Tile tile)
    {
        // Removes the entry whichever tile is passed.
        enemyTiles.Remove(enemy);
    }
}
