/*
 * Room visibility is refreshed through the base culling. When the player's tile differs from the
 * one recorded on the previous refresh, it raises an exit event, then an enter event. It then
 * enables the player's tile and its doorway neighbours and disables every other tile, along with
 * the objects registered to those tiles. At doorways of tiles two steps away that are not visible,
 * it places pooled vision blockers. Culling is switched only through Activate, not by enabling the
 * component. The blocker pool and the registered objects are dropped on level cleanup and rebuilt
 * on first use.
 */
using System;
using System.Collections.Generic;
using DunGen;
using UnityEngine;

// Vanilla adjacent room culling, but it also places vision blockers at doorways beyond the adjacent rooms, and raises events when the player enters or exits a room
public class AdaptableAdjacentRoomCulling : AdjacentRoomCulling
{
	/// <summary>
	/// Both events start with an empty handler, so Invoke works with no subscribers.
	/// </summary>
	public static event Action<Tile> PlayerEnteredTileEvent = _ => {};
	public static event Action<Tile> PlayerExitedTileEvent = _ => {};

	[SerializeField]
	private Transform DoorwayVisionBlockerPrefab;

	/// <summary>
	/// PlayerTile becomes null when culling is deactivated, while LastPlayerTileEntered keeps the
	/// last non-null tile.
	/// </summary>
	public Tile PlayerTile => currentTile;
	public Tile LastPlayerTileEntered { get; private set; }

	private Tile lastPlayerTile;
	private ActiveComponentPool<Transform> doorwayVisionBlockerPool;

	private void Awake()
	{
		LevelGenerator.CleanUpLevelEvent += OnCleanUpLevel;
	}

	private void OnDestroy()
	{
		LevelGenerator.CleanUpLevelEvent -= OnCleanUpLevel;
	}

	private void Update()
	{
		// Re-evaluated every frame, so the depth is 0 while an arena runs and 1 otherwise.
		AdjacentTileDepth = GameSession.ArenaInProgress ? 0 : 1;
	}

	/// <summary>
	/// Left empty so that enabling the component does not run the base setup. Activate calls
	/// base.OnEnable only when updateState is true.
	/// </summary>
	protected override void OnEnable()
	{
		// Don't enable on start
	}

	protected override void OnDisable()
	{
		// Don't disable on start
	}

    /// <summary>
    /// activate sets base.enabled, and updateState also runs the base enable or disable logic.
    /// Deactivating clears both the current and the last tile. The next refresh then counts as a
    /// tile change and raises an enter event, but no exit event is raised for the cleared tile.
    /// </summary>
    public void Activate(bool activate, bool updateState)
	{
		base.enabled = activate;
		if (activate)
		{
            base.enabled = true;
            if (updateState)
			{
				base.OnEnable();
			}
		}
		else
		{
			base.enabled = false;
			lastPlayerTile = null;
			currentTile = null;

            if (updateState)
			{
				base.OnDisable();
			}
		}
	}

	private void OnCleanUpLevel()
	{
		// When level is cleaned up we don't need to track objects anymore
		gameObjectsAdded.Clear();
		// Nulling the pool makes the next UpdateActiveTiles build a new one with five blockers
		// instead of reusing the old ones.
		doorwayVisionBlockerPool = null;
	}

	protected override void RefreshVisibility()
	{
		base.RefreshVisibility();
        // Compared with the tile recorded on the previous refresh, so both events are skipped
        // while the player stays in one tile, and exit is always raised before enter.
        var isLastTileDifferent = currentTile != lastPlayerTile;
        if (lastPlayerTile && isLastTileDifferent)
		{
			PlayerExitedTileEvent.Invoke(lastPlayerTile);
		}

		if (currentTile && isLastTileDifferent)
		{
			UpdateActiveTiles(currentTile);
			PlayerEnteredTileEvent.Invoke(currentTile);
		}
		// The null tile is recorded too, so leaving all tiles and then re-entering the same one
		// raises the enter event again.
		lastPlayerTile = currentTile;
        if (currentTile != null)
		{
			// Only non-null tiles are kept here, so the last real room survives while the player
			// is between tiles.
			LastPlayerTileEntered = currentTile;
		}
	}

	private void UpdateActiveTiles(Tile playerTile)
	{
		if (doorwayVisionBlockerPool == null)
		{
			// The pool starts with five inactive blockers, and Get instantiates more when a
			// refresh needs them.
			doorwayVisionBlockerPool = new ActiveComponentPool<Transform>(DoorwayVisionBlockerPrefab, TempObjects.ActiveParent, 5);
		}
		else
		{
			// Every blocker placed by the previous call is returned first, so blockers never pile
			// up across refreshes.
			doorwayVisionBlockerPool.ReturnAll();
		}
		activeTiles.Clear();

		// First tile - Room that the player is in
		activeTiles.Add(playerTile);
		ActivateTile(playerTile, true);

		// Second tile - Rooms that are doorway connected to the room the player is in
		foreach (var secondTile in playerTile.GetAdjactedTiles())
		{
			// activeTiles is a set, so a tile reached through several routes is stored once,
			// though ActivateTile runs for each visit.
			activeTiles.Add(secondTile);
			ActivateTile(secondTile, true);

			foreach (var thirdTile in secondTile.GetAdjactedTiles())
			{
				// For each neighbour's neighbour, every doorway whose tile is not visible gets a
				// blocker placed at the doorway and facing along its forward axis.
				foreach (var doorway in thirdTile.AllDoorways)
				{
					if (!IsTileVisible(doorway.Tile))
					{
                        Component doorwayVisionBlocker = doorwayVisionBlockerPool.Get();
						doorwayVisionBlocker.transform.position = doorway.transform.position;
						doorwayVisionBlocker.transform.forward = doorway.transform.forward;
					}
				}
			}
		}

		// Turn off the tile if tile is no longer active
		foreach (var tile in allTiles)
		{
			// Any tile not collected above is switched off, including tiles that were active
			// before this call.
			if (!activeTiles.Contains(tile))
			{
				ActivateTile(tile, false);
			}
		}
	}

	/// <summary>
	/// Records the tile's visibility and toggles each light registered to it. A light listed in
	/// OverrideLightVisibilities takes that value instead. Destroyed lights are pruned while
	/// iterating backwards, so removal does not skip entries.
	/// </summary>
	protected override void SetTileVisibility(Tile tile, bool visible)
	{
		if (!tile)
		{
			return;
		}

        tileVisibilities[tile] = visible;

        List<Light> lightsInTile;
        if (lightSources.TryGetValue(tile, out lightsInTile))
		{
			for (var i = lightsInTile.Count - 1; i >= 0; i--) 
            {
                var light = lightsInTile[i];
				if (light == null)
				{
					lightsInTile.RemoveAt(i);
					continue;
				}

				bool overrideVisible;
				light.enabled = OverrideLightVisibilities.TryGetValue(light, out overrideVisible) ? overrideVisible : visible;
			}
		}
	}

	private void ActivateTile(Tile tile, bool activate)
	{
		tile.gameObject.SetActive(activate);

        // Set game objects added via AddToRoomCulling()
        foreach (var gameObjectCullingPair in gameObjectsAdded)
		{
			// Registered objects that were destroyed, or that belong to another tile, are left
			// untouched.
			if (gameObjectCullingPair.Key == null || gameObjectCullingPair.Value.MyTile != tile)
			{
				continue;
			}

			gameObjectCullingPair.Key.SetActive(activate);
        }
	}

	/// <summary>
	/// Remembers which tile an added object belongs to and which lights it contributed, so
	/// RemoveFromRoomCulling can take out exactly those lights.
	/// </summary>
	private class ObjectCullingData
	{
		public Tile MyTile;
		public HashSet<Light> MyLights = new HashSet<Light>();
	}

	// Allows adding objects to the room culling after DunGen generation is done
	public void AddToRoomCulling(GameObject gameObjectToAdd)
	{
		// Calls before the base reports Ready are ignored, as are objects that are already
		// registered.
		if (!Ready)
		{
			return;
		}

        if (gameObjectsAdded.ContainsKey(gameObjectToAdd))
		{
			return;
		}

        // The object joins the first tile whose placement bounds contain its position. If no tile
        // contains it, the object is not tracked.
        foreach (Tile tile in allTiles)
		{
            if (!tile.Placement.Bounds.Contains(gameObjectToAdd.transform.position))
			{
				continue;
			}

            var objectCullingData = new ObjectCullingData {MyTile = tile};
            List<Light> lightsInTile;
            if (!lightSources.TryGetValue(tile, out lightsInTile))
            {
                // A tile with no lights yet gets a new list, so the object's lights can still be
                // culled.
                lightSources[tile] = lightsInTile = new List<Light>();
            }

            var childLights = gameObjectToAdd.GetComponentsInChildren<Light>();
            foreach (var newLight in childLights)
            {
                // Disabled lights, and lights on inactive objects, are skipped unless
                // IncludeDisabledComponents is set.
                if (!IncludeDisabledComponents && 
                    (!newLight.enabled || !newLight.gameObject.activeInHierarchy))
                {
                    continue;
                }

                lightsInTile.Add(newLight);
                objectCullingData.MyLights.Add(newLight);
            }

            gameObjectsAdded.Add(gameObjectToAdd, objectCullingData);
			return;
		}
    }

	public void RemoveFromRoomCulling(GameObject gameObjectToRemove)
	{
        ObjectCullingData objectCullingData;
		if (!gameObjectsAdded.TryGetValue(gameObjectToRemove, out objectCullingData))
		{
			return;
		}

        List<Light> lightsInTile;
        if (lightSources.TryGetValue(objectCullingData.MyTile, out lightsInTile))
        {
            for (var i = lightsInTile.Count - 1; i >= 0; i--)
            {
                var lightInTile = lightsInTile[i];
                // Only lights that this object contributed are removed, and the tile's other
                // lights stay in its list.
                if (objectCullingData.MyLights.Contains(lightInTile))
                {
                    lightsInTile.RemoveAt(i);
                }
            }
		}
		gameObjectsAdded.Remove(gameObjectToRemove);
	}

	private Dictionary<GameObject, ObjectCullingData> gameObjectsAdded = new Dictionary<GameObject, ObjectCullingData>();
	private HashSet<Tile> activeTiles = new HashSet<Tile>();
}
