/*
 * Draws a pulsing navigation line with arrows from this object to the player's current goal.
 * Update cycles the line's alpha in and out. A new target is chosen only at the start of each
 * fade-in. In priority order the target is the nearest idle enemy in the player's tile during an
 * arena, then the nearest untriggered floor plate, then the main-path exit. Tile entry and
 * floor-plate events feed the state that this choice reads.
 */
using System.Collections.Generic;
using DunGen;
using EnemyLogic;
using UnityEngine;
using UnityEngine.AI;
using PlayerLogic;
using Utility.Attribute;

public class NavMeshPathDrawer : MonoBehaviour
{
    [GetComponent(SearchMode.Self)]
    [SerializeField] private LineRenderer lineRenderer;
    [SerializeField] private float fadeDuration = 1;
    [SerializeField] private MeshRenderer arrowPrefab;
    private ActiveComponentPool<MeshRenderer> arrowPool;
    
    private float fadeTime;
    private bool fadeIn = true;
    private Color lineStartColor;
    private Color lineEndColor;

    private NavMeshPath navMeshPath;
    private Tile currentTile;
    private Tile lastMainPathTile;
    private GameObject lineArrowHolder;
    
    private readonly List<FloorPlate> activeFloorPlates = new();
    private static readonly int MatColor = Shader.PropertyToID("_TintColor");

    private void Awake()
    {
        navMeshPath = new NavMeshPath();
        lineArrowHolder = new GameObject("LineArrowHolder");
        // The arrow holder is parented to the player's parent, not to this object, so the arrows
        // are not part of this object's hierarchy.
        lineArrowHolder.transform.parent = Player.Transform.parent;
        arrowPool = new ActiveComponentPool<MeshRenderer>(arrowPrefab, lineArrowHolder.transform);
        AdaptableAdjacentRoomCulling.PlayerEnteredTileEvent += OnPlayerEnteredTile;
        LevelTransitionController.ShowFloorPlateObjectiveEvent += OnShowFloorPlateObjective;
        lineStartColor = lineRenderer.startColor;
        lineEndColor = lineRenderer.endColor;
    }

    private void OnDestroy()
    {
        AdaptableAdjacentRoomCulling.PlayerEnteredTileEvent -= OnPlayerEnteredTile;
        LevelTransitionController.ShowFloorPlateObjectiveEvent -= OnShowFloorPlateObjective;
    }

    private void Update()
    {
        if (!currentTile)
        {
            DisableLineRenderer();
            return;
        }

        // The hint is off only when the preference exists and is set to the string "false"; a
        // missing key leaves it on.
        if (PlayerPrefs.HasKey("Enable Navigation Hint") && PlayerPrefs.GetString("Enable Navigation Hint") == "false")
        {
            DisableLineRenderer();
            return;
        }

        fadeTime += Time.deltaTime;

        // During a cycle only the alpha changes. With fadeDuration 1 and fadeTime 0.25 while
        // fading out, the alpha is 0.75. The arrows are tinted with the same fading color.
        if (fadeTime < fadeDuration)
        {
            float fadeTimeT = fadeTime / fadeDuration;
            var startColor = lineStartColor;
            var endColor = lineEndColor;
            float newAlpha = fadeIn ? fadeTimeT : 1 - fadeTimeT;
            startColor.a = newAlpha;
            endColor.a = newAlpha;
            lineRenderer.startColor = startColor;
            lineRenderer.endColor = endColor;

            foreach (var arrow in arrowPool.ActiveComponents)
            {
                // Eh, whatever, close enough to make sure intensity stays in line with the line renderer at least.
                var materialColor = lineRenderer.material.GetColor(MatColor) * startColor * 2f;
                MaterialPropertyBlockHelper.SetMaterialColor(arrow, MatColor, materialColor);
            }
            return;
        }

        // At the end of each cycle the direction flips. A finished fade-in goes on to fade out
        // along the same path. Only a finished fade-out moves on to pick a new target below, so
        // the path is refreshed once per two cycles.
        fadeTime = 0;
        fadeIn = !fadeIn;
        if (!fadeIn) return;

        float minDist;

        // Check for Enemies
        if (GameSession.ArenaInProgress)
        {
            EnemyBehaviour closestEnemy = null;

            minDist = Mathf.Infinity;
            // Squared distances are compared to avoid square roots. Dead, destroyed and
            // out-of-tile enemies are skipped.
            for (var i = EnemyObserver.AllEnemies.Count - 1; i >= 0; i--)
            {
                var enemy = EnemyObserver.AllEnemies[i];
                if (!enemy || enemy.IsDead || EnemyObserver.GetEnemyTile(enemy) != Player.GetPlayerTile()) continue;
                var enemyDistance = Vector3.SqrMagnitude(enemy.transform.position - Player.Transform.position);
                if (!(enemyDistance < minDist)) continue;
                closestEnemy = enemy;
                minDist = Vector3.SqrMagnitude(closestEnemy.transform.position - Player.Transform.position);
            }

            // No line is drawn toward an enemy that is already pursuing the player.
            if (closestEnemy && !closestEnemy.InPursuit)
            {
                UpdatePath(closestEnemy.transform.position);
            }
            else
            {
                DisableLineRenderer();
            }
            return;
        }

        // Check for FloorPlates
        FloorPlate closestFloorPlate = null;
        minDist = Mathf.Infinity;

        // Plates triggered after the objective list was built are skipped here.
        foreach (var floorPlate in activeFloorPlates)
        {
            if (floorPlate.Triggered) continue;
            var objectiveDistance = Vector3.SqrMagnitude(floorPlate.transform.position - Player.Transform.position);
            if (!(objectiveDistance < minDist)) continue;
            closestFloorPlate = floorPlate;
            minDist = Vector3.SqrMagnitude(closestFloorPlate.transform.position - Player.Transform.position);
        }

        if (closestFloorPlate)
        {
            UpdatePath(closestFloorPlate.transform.position);
            return;
        }
        
        // Check for stuff in the level
        if (currentTile && currentTile != currentTile.Dungeon.MainPathTiles[0] && currentTile != currentTile.Dungeon.MainPathTiles[^1])
        {
            // The exit doorway is used only while the player is on a main-path tile. The target is
            // pulled 0.25 units back from the doorway's forward direction.
            var exitDoorway = currentTile.GetExitDoorway();
            if (exitDoorway && currentTile.Dungeon.MainPathTiles.Contains(currentTile))
            {
                UpdatePath(exitDoorway.transform.position - exitDoorway.transform.forward * 0.25f);
            }
            else
            {
                // Did we back track? If so, find the main path we backtracked onto
                for (int i = 0; i < currentTile.Dungeon.MainPathTiles.Count; i++)
                {
                    // When the player is off the main path, the last main-path tile visited is
                    // found, and the line points at the entrance of the tile after it.
                    var mainPathTile = currentTile.Dungeon.MainPathTiles[i];
                    if (mainPathTile != lastMainPathTile) continue;
                    var nextTIdx = i + 1;
                    if (nextTIdx < lastMainPathTile.Dungeon.MainPathTiles.Count)
                    {
                        var mainPathTilesync = lastMainPathTile.Dungeon.MainPathTiles[nextTIdx];
                        var doorway = mainPathTilesync.GetEntranceDoorway();
                        if (doorway)
                        {
                            UpdatePath(doorway.transform.position - doorway.transform.forward * 0.25f);
                        }
                    }
                    return;
                }

                // The last main-path tile was not found, so no line is drawn.
                DisableLineRenderer();
            }
        }
        else
        {
            DisableLineRenderer();
        }
    }

    /// <summary>
    /// The path starts at this object's position. Every corner is raised 0.05 units, and an arrow
    /// is placed at each corner after the first, pointing along the segment that ends there. A path
    /// with 3 corners gets 2 arrows. The pool is emptied first so arrows from the old path do not
    /// stay behind.
    /// </summary>
    private void UpdatePath(Vector3 target)
    {
        lineRenderer.enabled = true;
        arrowPool.ReturnAll();
        NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, navMeshPath);
        var corners = navMeshPath.corners;
        lineRenderer.positionCount = corners.Length;
        for(var i = 0; i < corners.Length; i++)
        {
            var point = corners[i];
            corners[i] = new Vector3(point.x, point.y + 0.05f, point.z);

            if (i >= corners.Length - 1) continue;
            var arrow = arrowPool.Get();
            var nextPoint = corners[i + 1];

            nextPoint.y += 0.05f;
            arrow.transform.position = nextPoint;
            var direction = corners[i + 1] - point;
            arrow.transform.rotation = Quaternion.LookRotation(direction);
        }
        lineRenderer.SetPositions(corners);
    }

    /// <summary>
    /// Resetting fadeIn makes the next path that appears start by fading in.
    /// </summary>
    private void DisableLineRenderer()
    {
        fadeIn = true;
        lineRenderer.enabled = false;
        arrowPool.ReturnAll();
    }

    /// <summary>
    /// Each event replaces the list. A hide event clears it, and a show event keeps only plates
    /// that are not yet triggered.
    /// </summary>
    private void OnShowFloorPlateObjective(bool show, LevelTransitionController.FloorPlateObjectiveData floorPlateObjectiveData)
    {
        activeFloorPlates.Clear();
        if (!show) return;
        foreach (var floorPlate in floorPlateObjectiveData.FloorPlates)
        {
            if (!floorPlate.Triggered)
                activeFloorPlates.Add(floorPlate);
        }
    }

    /// <summary>
    /// The last main-path tile is remembered so that a later backtrack off the main path can find
    /// where to resume.
    /// </summary>
    private void OnPlayerEnteredTile(Tile tile)
    {
        if (currentTile == tile) return;
        currentTile = tile;
        if (tile.Dungeon.MainPathTiles.Contains(currentTile))
        {
            lastMainPathTile = currentTile;
        }
    }
}
