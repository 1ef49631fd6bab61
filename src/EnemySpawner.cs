/*
 * Spawns enemies at the SpawnPoint components under a tile root. Awake counts the modules that
 * hold a spawn point and collects the points. GetSpawnCountForRoom turns that module count into a
 * level-scaled target, and SpawnEnemiesForRoom spawns the gap between that target and the living
 * enemies it spawned before. Each SpawnEnemy call scales the depth spawnables to the tile's path
 * depth and difficulty, picks a random prefab and spawn point, drops the position to the floor and
 * registers the enemy's tile with EnemyObserver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DunGen;
using EnemyLogic;
using UnityEngine;
using Random = UnityEngine.Random;
using Tile = DunGen.Tile;

/// 
/// Manages spawning of enemies based on the current module.
/// Also, main observer of the enemy
/// 
public class EnemySpawner : MonoBehaviour
{
    [SerializeField]
    private Transform spawnPointRoot;
    [SerializeField]
    private DepthSpawnable[] enemySpawnables;

    private Tile myTile; // Embedded to track for enemy depth
    /// <summary>
    /// Passed to Spawnable.GetRandomSpawnable on every pick; this class never reads or writes it
    /// itself.
    /// </summary>
    private readonly Dictionary<string, int> enemiesSpawned = new Dictionary<string, int>();
    private List<SpawnPoint> spawnPoints = new List<SpawnPoint>();
    private readonly List<EnemyBehaviour> allEnemies = new List<EnemyBehaviour>();
    private readonly List<EnemyBehaviour> aliveEnemies = new List<EnemyBehaviour>();
    /// <summary>
    /// Counts the modules under the root that contain at least one SpawnPoint; it sets the spawn
    /// count.
    /// </summary>
    private int spawnModules;

    public List<SpawnPoint> SpawnPoints
    {
        get
        {
            if (spawnPoints == null)
            {
                return null;
            }

            // Clear invalid points
            for (int i = spawnPoints.Count - 1; i >= 0; i--)
            {
                SpawnPoint spawnPoint = spawnPoints[i];

                // Points whose DynamicSpawn reports any activation are removed for good. The loop
                // runs backwards so RemoveAt skips nothing.
                if (spawnPoint.DynamicSpawn && spawnPoint.DynamicSpawn.AnyActivated())
                {
                    spawnPoints.RemoveAt(i);
                }
            }

            return spawnPoints;
        }
    }

    public List<EnemyBehaviour> AliveEnemies
    {
        get
        {
            // The same list instance is cleared and refilled on every read, so callers should not
            // keep it. It holds only enemies spawned through SpawnEnemiesForRoom.
            aliveEnemies.Clear();

            foreach (EnemyBehaviour enemyBehaviour in allEnemies)
            {
                if (enemyBehaviour && !enemyBehaviour.IsDead)
                {
                    aliveEnemies.Add(enemyBehaviour);
                }
            }

            return aliveEnemies;
        }
    }

    private void OnValidate()
    {
        // In the editor, defaults the root to the parent tile's transform.
        if (spawnPointRoot == null)
        {
            Tile tile = GetComponentInParent<Tile>();

            if (tile)
            {
                spawnPointRoot = tile.transform;
            }
        }
    }

    public int GetSpawnCountForRoom(int level = -1)
    {
        if (SpawnPoints == null)
        {
            return 0;
        }

        // The passed level is used only before any area is completed; otherwise the current
        // overall level wins.
        if (level < 0 || GameSession.AreasCompleted > 0)
        {
            level = GameSession.CurrentOverallLevel;
        }

        float percent;
        int maxCount;

        switch (level)
        {
            case 1: percent = 0.2f; break;
            case 2: percent = 0.25f; break;
            case 3: percent = 0.3f; break;
            default: percent = 0.35f; break;
        }

        switch (level)
        {
            case 1: maxCount = 5; break;
            case 2: maxCount = 7; break;
            case 3: maxCount = 9; break;
            case 4: maxCount = 12; break;
            case 5: maxCount = 15; break;
            default: maxCount = 20; break;
        }

        // Example: 20 modules at level 2 give 20 × 0.25 = 5. The floor of 3 does not apply, and
        // with a multiplier of 1.5 the count is floor(7.5) = 7, which equals the cap of 7.
        float countFloat = spawnModules * percent;

        if (countFloat < 3)
        {
            countFloat = 3;
        }

        int count = Mathf.FloorToInt(countFloat * MathFormulas.EnemySpawnMultiplier);

        if (count > maxCount)
        {
            count = maxCount;
        }

        return count;
    }

    private void Awake()
    {
        foreach (Module module in spawnPointRoot.GetComponentsInChildren<Module>())
        {
            if (module.GetComponentInChildren<SpawnPoint>())
            {
                spawnModules++;
            }
        }

        spawnPoints = spawnPointRoot.GetComponentsInChildren<SpawnPoint>().ToList();
        myTile = GetComponentInParent<Tile>();
    }

    public void SpawnEnemiesForRoom(bool playEffect = false, int level = -1)
    {
        // Only the gap is filled; a zero or negative result spawns nothing.
        int enemyCount = GetSpawnCountForRoom(level) - AliveEnemies.Count;

        for (int i = 0; i < enemyCount; i++)
        {
            allEnemies.Add(SpawnEnemy(playEffect));
        }
    }

    public EnemyBehaviour SpawnEnemy(bool playEffect = true, bool spawnElite = false)
    {
        // Reading SpawnPoints also removes activated dynamic points before the count check.
        if (SpawnPoints.Count < 1)
        {
            string extraInfo = spawnPointRoot ? "\nSpawn Point Root: " + spawnPointRoot.name : string.Empty;
            Debug.LogError(gameObject.name + " has no spawn points available!" + extraInfo);
            return null;
        }

        if (myTile)
        {
            foreach (var depthSpawnable in enemySpawnables)
            {
                // Depth and difficulty scaling are set again on every spawn, before the random
                // pick.
                depthSpawnable.SetPathDepth(myTile.Placement.NormalizedPathDepth);
                depthSpawnable.ScaleMinMax(MathFormulas.StandardDifficultyScaleMultiplier(GameSession.AreasCompleted));
            }
        }

        var spawnableEnemies = enemySpawnables;
        var enemy = Spawnable.GetRandomSpawnable(spawnableEnemies, enemiesSpawned);
        var spawnPoint = SpawnPoints[Random.Range(0, SpawnPoints.Count)].transform;
        
        var spawnPosition = spawnPoint.position;
        // Horizontal jitter of at most 0.1 units. If the floor ray misses there, the plain spawn
        // point is tried, and if both miss, the raw position is kept.
        Vector3 randomCircle = Random.onUnitSphere.normalized * 0.1f;
        randomCircle.y = 0;

        if (LayerUtility.GetFloorTrackingHit(spawnPosition + randomCircle, out RaycastHit floorHit))
        {
            spawnPosition = floorHit.point;
        }
        else if (LayerUtility.GetFloorTrackingHit(spawnPosition, out RaycastHit floorHit2))
        {
            spawnPosition = floorHit2.point;
        }

        Vector3 flattenedForward = spawnPoint.forward;
        // Flattened so the enemy stands upright and faces the point's horizontal direction.
        flattenedForward.y = 0;

        Quaternion rotation = Quaternion.LookRotation(flattenedForward);
        EnemyBehaviour newEnemy = Instantiate(enemy, spawnPosition, rotation, TempObjects.ActiveParent).GetComponent<EnemyBehaviour>();
        newEnemy.Initialize(null, spawnElite);
        // Registers the root's tile straight away, so EnemyObserver knows the enemy's tile from
        // the start.
        EnemyObserver.AddEnemyTile(newEnemy, spawnPointRoot.GetComponent<Tile>());
        return newEnemy;
    }
}
