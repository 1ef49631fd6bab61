/*
 * Drives one dungeon room's events. Awake chooses which dynamic spawns activate: floor plates
 * first, with one kept back as a quest reward, then rewards and traps from what remains, disabling
 * observers on each used module. Start finds the main exit doorway and shows only the exit lever.
 * Static events from floor plates, arena triggers and tile changes are subscribed in Awake and
 * removed in OnDestroy. A pressed plate may create a RoomArenaController, which Update ticks until
 * it finishes, with doors closed while it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DunGen;
using UI;
using UnityEngine;
using Utility.Attribute;

// ReSharper disable once CheckNamespace
public class RoomEventHandler : MonoBehaviour
{
	/// <summary>
	/// Both events start with an empty handler, so Invoke needs no null check when no one is
	/// subscribed.
	/// </summary>
	public static event Action<EnemyLogic.EnemyBehaviour, Tile> EnemyEnteredTileEvent = (EnemyLogic.EnemyBehaviour _, Tile _) => { };
	public static event Action<EnemyLogic.EnemyBehaviour, Tile> EnemyExitedTileEvent = (EnemyLogic.EnemyBehaviour _, Tile _) => { };
	
	
	
	[SerializeField] [GetComponent(SearchMode.Self)]
	private Tile myTile;
	[SerializeField] private GameObject ceilingPrefab;
	[SerializeField] [GetComponent(SearchMode.Children)]
	private EnemySpawner enemySpawner;
	[SerializeField] private bool spawnEnemies;
	[SerializeField] private bool spawnFloorPlates;
	[SerializeField] private bool hasExitLever;
	[SerializeField] [Range(0f, 1f)] private float rewardTrapRatio = 0.5f; // chance to spawn reward or trap when available
	[Header("Dynamic Spawns")]
	[SerializeField] [Range(0f, 1f)] private float spawnRatio;
	[SerializeField] private bool alwaysSpawn;

	public Tile MyTile => myTile;

	public List<FloorPlate> FloorPlates { get; } = new List<FloorPlate>();
	
	public int FloorPlatesToPress { get; private set; }
	
	
	
	private int floorPlatesSpawned;
	private int totalFloorPlates;

	/// <summary>
	/// Built on first use from active DynamicSpawn children. Awake removes each spawn it uses, so
	/// later passes and CanSpawn see only unused spawns.
	/// </summary>
	private List<DynamicSpawn> DynamicSpawns
		=> dynamicSpawns ?? (dynamicSpawns = GetComponentsInChildren<DynamicSpawn>(false).ToList());

	private List<DynamicSpawn> dynamicSpawns;

	private bool canOpenMainExit;
	private bool randomArenaTriggered;
	
	private DunGen.Doorway mainExitDoorway;
	private RoomArenaController roomArenaController;
	private GameObject reservedFloorPlate;
	
	public bool SpawnFloorPlates => spawnFloorPlates;

	/// <summary>
	/// Cached on first use: the Module children whose type is Floor.
	/// </summary>
	private List<Module> FloorModules
	{
		get
		{
			if (floorModules != null)
			{
				return floorModules;
			}

			floorModules = new List<Module>();
			var modules = GetComponentsInChildren<Module>();
			foreach (Module module in modules)
			{
				if (module.MyType == Module.ModuleType.Floor)
				{
					floorModules.Add(module);
				}
			}

			return floorModules;
		}
	}

	private List<Module> floorModules;
	
	public LevelProgressKey MyLevelProgressKey { get; set; }

	public EnemySpawner EnemySpawner => enemySpawner;

	public bool HasReservedFloorPlate => reservedFloorPlate != null;

	public bool BranchRoom { get; set; }

	public int GetRoomSpawnCount(int level = -1)
	{
		if (!enemySpawner)
		{
			return 0;
		}
		return enemySpawner.GetSpawnCountForRoom(level);
	}

	/// <summary>
	/// Counts spawns that carry a floor plate and sit either under no Module or under one that
	/// allows spawns. Awake calls it before any spawn is removed.
	/// </summary>
	private int FloorPlatesAvailable()
	{
		int count = 0;
		for (int i = DynamicSpawns.Count - 1; i >= 0; i--)
		{
			DynamicSpawn dynamicSpawn = DynamicSpawns[i];
			if (!dynamicSpawn.FloorPlate)
			{
				continue;
			}
			
			// floor plate found check parent module to see if it's allowed to spawn
			var module = dynamicSpawn.GetComponentInParent<Module>();
			if (!module || module.AllowSpawns)
			{
				// only count floor plates that allow spawns
				count++;
				continue;
			}
		}

		return count;
	}

	/// <summary>
	/// Zero without an enemy spawner. Otherwise it is floor modules times plates to press, never
	/// below 10. For example, 6 modules and 2 plates give 12; 3 modules and 2 plates give 10.
	/// </summary>
	public int RoomParTime
	{
		get
		{
			if (!enemySpawner)
			{
				return 0;
			}

			return Mathf.Clamp(Mathf.FloorToInt(FloorModules.Count * totalFloorPlates), 10, int.MaxValue);
		}
	}

	/// <summary>
	/// Editor check that warns when fewer than two floor plate spawns are usable.
	/// </summary>
	[ContextMenu("Validate Room Events")]
	public void ValidateRoomEvents()
	{
		if (spawnFloorPlates)
		{
			int availableFloorPlates = FloorPlatesAvailable();
			if (availableFloorPlates < 2)
			{
				Debug.LogWarning($"{name} has only {availableFloorPlates} reserved floors! Needs 2.");
			}
		}
	}

	private void Awake()
	{
		// alwaysSpawn bypasses every check. Otherwise the spawn needs a parent Module that has its
		// own parent. When checkForDoor is set, that parent must contain no Doorway. It also needs
		// no sibling spawn under that parent that is missing from DynamicSpawns; spawns used
		// earlier are removed from that list.
		bool CanSpawn(DynamicSpawn dynamicSpawn, bool checkForDoor)
		{
			if (alwaysSpawn) return true;
			
			var module = dynamicSpawn.GetComponentInParent<Module>();
			if (module == false)
			{
				return false;
			}
			
			var parentOfModule = module.transform.parent;
			if (parentOfModule == false)
			{
				return false;
			}
			
			if (checkForDoor && parentOfModule.GetComponentInChildren<DunGen.Doorway>())
			{
				return false;
			}
			
			var spawnsExist = false;
			var siblingSpawns = parentOfModule.GetComponentsInChildren<DynamicSpawn>();
			foreach (DynamicSpawn sibling in siblingSpawns)
			{
				if (DynamicSpawns.Contains(sibling) == false)
				{
					spawnsExist = true;
					break;
				}
			}

			// cant spawn if a nearby spawn has already been used
			return spawnsExist == false;
		}
		
		// spawn floor plates
		totalFloorPlates = 0;
		if (spawnFloorPlates)
		{
			// spawn floor plates
			// ensure player can't press more floor plates than there are modules to spawn in this room
			int availableModules = Mathf.FloorToInt(FloorPlatesAvailable() * 0.25f);
			int maxFloorPlates = Mathf.Clamp(GameSession.AreasCompleted + 1, 1, 3);
			totalFloorPlates = Mathf.Clamp(availableModules, 1, maxFloorPlates);
		}
		else
		{
			totalFloorPlates = 0;
		}

		FloorPlatesToPress = totalFloorPlates;
		
		// One plate beyond those to press is taken. Spawns are walked from the end of the shuffled
		// list, so RemoveAt(i) never shifts an unvisited index.
		int floorPlatesToSpawn = spawnFloorPlates ? FloorPlatesToPress + 1 : 0; // take 1 extra for quest objective
		floorPlatesSpawned = 0;

		DynamicSpawns.Shuffle();
		for (int i = DynamicSpawns.Count - 1; i >= 0; i--)
		{
			if (floorPlatesToSpawn < 1)
			{
				break;
			}

			DynamicSpawn dynamicSpawn = DynamicSpawns[i];
			if (!dynamicSpawn.FloorPlate)
			{
				continue;
			}
			
			// Every plate but the last one taken is activated and added to FloorPlates; the last
			// stays inactive as reservedFloorPlate. With 2 to press, three spawns are taken: two
			// active and one reserved.
			if (floorPlatesToSpawn > 1)
			{
				dynamicSpawn.FloorPlate.SetActive(true);
				FloorPlates.Add(dynamicSpawn.FloorPlate.GetComponentInChildren<FloorPlate>(true));
			}
			else
			{
				// set aside last floor plate for arena reward
				reservedFloorPlate = dynamicSpawn.FloorPlate;
			}

			floorPlatesToSpawn--;
			// floorPlatesSpawned also counts the reserved plate.
			floorPlatesSpawned++;
			DynamicSpawns.RemoveAt(i);
			EnforceSpawnOnModule(dynamicSpawn);
		}

		// Collects the distinct module parents of the unused spawns; these are the spawn slots
		// unless alwaysSpawn counts each spawn.
		var modules_spawned = new HashSet<Transform>();
		foreach (DynamicSpawn dynamicSpawn in DynamicSpawns)
		{
			Module module = dynamicSpawn.GetComponentInParent<Module>();
			if (module)
			{
				modules_spawned.Add(module.transform.parent);
			}
		}

		int spawnSlots = alwaysSpawn ? DynamicSpawns.Count : modules_spawned.Count;
		// Slots left after plates are scaled by spawnRatio and rounded up, then split by
		// rewardTrapRatio. With 10 slots, 3 plates and ratio 0.5: ceil(3.5) = 4 modules, giving 2
		// rewards and 2 traps. Both shares round up, so 3 modules at 0.5 give 2 and 2.
		int modulesToSpawn = Mathf.CeilToInt((spawnSlots - floorPlatesSpawned) * spawnRatio);
		
		int modulesWithTrapsAndRewardsToSpawn = Mathf.CeilToInt(modulesToSpawn * rewardTrapRatio);
		
		// spawn rewards
		DynamicSpawns.Shuffle();
		for (int i = DynamicSpawns.Count - 1; i >= 0; i--)
		{
			if (modulesWithTrapsAndRewardsToSpawn < 1)
			{
				break;
			}

			DynamicSpawn dynamicSpawn = DynamicSpawns[i];
			// A spawn without rewards, or one rejected by CanSpawn, is skipped and stays available
			// for traps.
			if (!dynamicSpawn.Rewards || !CanSpawn(dynamicSpawn, false))
			{
				continue;
			}
			
			dynamicSpawn.Rewards.gameObject.SetActive(true);
			modulesWithTrapsAndRewardsToSpawn--;
			DynamicSpawns.RemoveAt(i);
			EnforceSpawnOnModule(dynamicSpawn);
		}
		
		// spawn traps away from doors
		int modulesWithOnlyTrapsToSpawn = Mathf.CeilToInt(modulesToSpawn * (1f - rewardTrapRatio));
		DynamicSpawns.Shuffle();
		for (int i = DynamicSpawns.Count - 1; i >= 0; i--)
		{
			if (modulesWithOnlyTrapsToSpawn < 1)
			{
				break;
			}

			DynamicSpawn dynamicSpawn = DynamicSpawns[i];
			// Unlike rewards, traps also reject module groups that contain a Doorway.
			if (!dynamicSpawn.Traps || !CanSpawn(dynamicSpawn, true))
			{
				continue;
			}
			
			dynamicSpawn.Traps.gameObject.SetActive(true);
			modulesWithOnlyTrapsToSpawn--;
			DynamicSpawns.RemoveAt(i);
			EnforceSpawnOnModule(dynamicSpawn);
		}

		// The ceiling and enemy spawning wait until the level is ready.
		LevelTransitionController.DoAfterLevelReady(OnLevelReady);

		// These static events fire for every room, so each handler first compares tiles.
		FloorPlate.FloorPlatePressedEvent += OnFloorPlatePressed;
		ArenaTrigger.ArenaStartEvent += OnArenaTriggerStart;
		ArenaTrigger.ArenaEndEvent += OnArenaTriggerEnd;
		AdaptableAdjacentRoomCulling.PlayerEnteredTileEvent += OnPlayerEnteredTile;
	}

	private void Start()
	{
		// Returns the lever on the doorway or, failing that, the one on its connected doorway.
		// When a connected doorway exists, its Door is also given InitOpenDoor.
		Lever GetDoorLever(DunGen.Doorway doorway)
		{
			if (!doorway)
			{
				return null;
			}

			Lever lever = doorway.GetComponentInChildren<Lever>();
			DunGen.Doorway connectedDoor = doorway.ConnectedDoorway;
			if (!lever && connectedDoor)
			{
				lever = connectedDoor.GetComponentInChildren<Lever>();
			}

			if (connectedDoor)
			{
				Door doorObj = connectedDoor.GetComponentInChildren<Door>();
				if (doorObj)
				{
					// Instead of yeeting open doors to the ground with a shotgun, use this to let doors initially open independently.
					doorObj.InitOpenDoor();
				}
			}

			return lever;
		}
		
		// find the main exit doorway
		if (!BranchRoom && spawnFloorPlates)
		{
			// Only non-branch plate rooms look for a main exit: the first used doorway from this
			// main-path tile to a deeper main-path tile. In other rooms it stays null.
			var tileDoors = myTile.UsedDoorways;
			foreach (DunGen.Doorway doorway in tileDoors)
			{
				DunGen.Tile exitTile = doorway.ConnectedDoorway.Tile;
				if (myTile.Placement.IsOnMainPath && exitTile.Placement.IsOnMainPath && myTile.Placement.PathDepth < exitTile.Placement.PathDepth)
				{
					mainExitDoorway = doorway;
					break;
				}
			}
		}
		
		// Every non-chest lever in the room is hidden except the exit doorway's lever, and that
		// lever shows only when hasExitLever is set.
		Lever levelToOpen = hasExitLever ? GetDoorLever(myTile.GetExitDoorway()) : null;

		var levers = GetComponentsInChildren<Lever>();
		foreach (Lever lever in levers)
		{
			if (!lever.TreasureChest)
			{
				lever.gameObject.SetActive(levelToOpen != null && levelToOpen == lever);
			}
		}
	}

	private void OnDestroy()
	{
		FloorPlate.FloorPlatePressedEvent -= OnFloorPlatePressed;
		ArenaTrigger.ArenaStartEvent -= OnArenaTriggerStart;
		ArenaTrigger.ArenaEndEvent -= OnArenaTriggerEnd;
		AdaptableAdjacentRoomCulling.PlayerEnteredTileEvent -= OnPlayerEnteredTile;
	}

	/// <summary>
	/// Rebroadcasts an enemy entering this tile's trigger. GetComponentInParent lets a child
	/// collider count.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (other == null)
		{
			return;
		}
		
		EnemyLogic.EnemyBehaviour enemy = other.GetComponentInParent<EnemyLogic.EnemyBehaviour>();
		if (enemy)
		{
			EnemyEnteredTileEvent.Invoke(enemy, myTile);
		}
	}

	private void OnPlayerEnteredTile(Tile tile)
	{
		if (tile != myTile)
		{
			return;
		}

		if (spawnFloorPlates)
		{
			// In plate rooms, doors open on entry when no plate was taken or the main exit is
			// already allowed.
			if (floorPlatesSpawned < 1 || canOpenMainExit)
			{
				OpenAllDoors(true);
			}
		}
	}

	public void OnTriggerExit(Collider other)
	{
		if (other == null)
		{
			return;
		}
		
		EnemyLogic.EnemyBehaviour enemy = other.GetComponentInParent<EnemyLogic.EnemyBehaviour>();
		if (enemy)
		{
			EnemyExitedTileEvent.Invoke(enemy, myTile);
		}
	}

	/// <summary>
	/// The component disables itself while no arena exists, and StartArenaEvent enables it again.
	/// When the controller reports done, EndArena runs once and the controller is dropped so
	/// another arena can start.
	/// </summary>
	private void Update()
	{
		if (roomArenaController == null)
		{
			enabled = false;
			return;
		}
		roomArenaController.Update();
		if (roomArenaController != null && roomArenaController.InProgress == false)
		{
			roomArenaController.EndArena();
			roomArenaController = null;
		}
	}

	private void OnLevelReady()
	{
		if (ceilingPrefab)
		{
			// The ceiling sits on top of the tile bounds, centred horizontally, and is scaled to
			// the bounds size.
			Vector3 ceilingPosition = myTile.Bounds.center;
			ceilingPosition.y += myTile.Bounds.extents.y;
			var ceilingObject = Instantiate(ceilingPrefab, ceilingPosition, Quaternion.identity, transform);
			ceilingObject.transform.localScale = myTile.Bounds.size;
		}

		if (spawnEnemies)
		{
			if (EnemySpawner == null)
			{
				Debug.LogWarning($"No enemy spawner for {gameObject.name}");
				return;
			}

			// MyLevelProgressKey must be set before the level is ready.
			EnemySpawner.SpawnEnemiesForRoom(false, MyLevelProgressKey.TotalLevel);
		}
	}

	/// <summary>
	/// Closes this room's doors when an arena trigger inside this tile starts.
	/// </summary>
	private void OnArenaTriggerStart(ArenaTrigger arenaTrigger)
	{
		var triggerTile = arenaTrigger.GetComponentInParent<Tile>();
		if (triggerTile != myTile)
		{
			return;
		}

		OpenAllDoors(false);
	}

	private void OnArenaTriggerEnd(ArenaTrigger arenaTrigger)
	{
		var triggerTile = arenaTrigger.GetComponentInParent<Tile>();
		if (triggerTile != myTile)
		{
			return;
		}

		OpenAllDoors(true);
	}

	private void OnFloorPlatePressed(FloorPlate floorPlate)
	{
		var otherTile = floorPlate.GetComponentInParent<Tile>();
		if (otherTile != myTile)
		{
			return;
		}

		// A quest-objective plate under an elite or timed floor plate quest always passes. Other
		// presses pass 1 time in 2, since the integer Range(0, 2) returns 0 or 1.
		var isQuestObjective = floorPlate.QuestObjective && (Quests.QuestController.ActiveQuestObjective is
			                       Quests.QuestObjectiveData.QuestObjectiveType.EliteFloorPlateEvent or
			                       Quests.QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent);

		// "Chance" random should be disabled on EliteFloorPlateEvent and TimedFloorPlateEvent quest objective.
		var successfulChanceRandom = (UnityEngine.Random.Range(0, 2) == 0) || isQuestObjective;
		
		// 50% chance to start an arena, unless one is already running.
		if ((successfulChanceRandom && (roomArenaController == null)) == false)
		{
			return;
		}

		// Don't spawn a second arena unless its a quest objective arena.
		if (randomArenaTriggered && !isQuestObjective)
		{
			return;
		}

		// Quest arenas can repeat, but a random arena starts at most once per room, because only
		// non-quest presses set randomArenaTriggered.
		var questObjective = isQuestObjective ? Quests.QuestController.ActiveQuestObjective : Quests.QuestObjectiveData.QuestObjectiveType.None;
		StartArenaEvent(questObjective);

		// A random arena is only triggered once per room.
		if (isQuestObjective == false)
		{
			randomArenaTriggered = true;
		}
	}

	public void SpawnEnemiesForRoom()
	{
		if (!enemySpawner)
		{
			return;
		}
		
		enemySpawner.SpawnEnemiesForRoom(true, -1);
	}

	/// <summary>
	/// If any arena is running, this room already has one, or no spawner exists, the doors are
	/// reopened instead. Otherwise the new controller closes the doors on start. On end, OnEndArena
	/// reopens them and opens the main exit if it is allowed.
	/// </summary>
	public void StartArenaEvent(Quests.QuestObjectiveData.QuestObjectiveType questObjective = Quests.QuestObjectiveData.QuestObjectiveType.None)
	{
		// if another arena is already running, cancel this arena and open doors
		if (GameSession.ArenaInProgress || roomArenaController != null || EnemySpawner == null)
		{
			OnEndArena();
			return;
		}
		
		roomArenaController = new RoomArenaController(
			EnemySpawner,
			() =>
			{
				OpenAllDoors(false);
			},
			OnEndArena);
		roomArenaController.StartArena(questObjective);
		enabled = true;
		return;

		void OnEndArena()
		{
			OpenAllDoors(true);
			OpenMainExitDoor(canOpenMainExit);
		}
	}

	/// <summary>
	/// Opens all of the doors in the room or all of the doors in the adjacent rooms.
	/// </summary>
	/// <param name="open">if false, closes the doors</param>
	/// <param name="includeAdjacent">if true, finds the adjacent rooms, and checks for doors leading into this room</param>
	public void OpenAllDoors(bool open, bool includeAdjacent = true)
	{
		// Sets this tile's entrance and exit, then the entrance of every adjacent tile.
		OpenTileDoor(myTile, true, open);
		OpenTileDoor(myTile, false, open);

		if (includeAdjacent == false)
		{
			return;
		}
		
		var connectedTiles = myTile.GetAdjactedTiles();
		foreach (Tile connectedTile in connectedTiles)
		{
			OpenTileDoor(connectedTile, true, open);
		}
	}

	/// <summary>
	/// Needs a reserved plate, so check HasReservedFloorPlate first. The plate is activated and its
	/// FloorPlate marked as the quest objective.
	/// </summary>
	public void ActivateQuestObjectiveFloorPlate()
	{
		reservedFloorPlate.SetActive(true);
		FloorPlate floorPlate = reservedFloorPlate.GetComponentInChildren<FloorPlate>(true);
		if (floorPlate)
		{
			floorPlate.MakeQuestObjective();
		}
	}

	/// <summary>
	/// Doors open now only when no arena is running. During an arena they stay closed, and the end
	/// callback opens the main exit because canOpenMainExit is now set.
	/// </summary>
	public void AllowOpenMainExitDoor()
	{
		canOpenMainExit = true;
		OpenMainExitDoor(roomArenaController == null);
		OpenAllDoors(roomArenaController == null);
	}

	private void OpenMainExitDoor(bool open)
	{
		if (mainExitDoorway)
		{
			OpenDoorwayDoor(mainExitDoorway, open);
		}
	}

	/// <summary>
	/// Tiles without the requested doorway are skipped.
	/// </summary>
	private static void OpenTileDoor(Tile tile, bool entrance, bool open)
	{
		DunGen.Doorway doorway = entrance ? tile.GetEntranceDoorway() : tile.GetExitDoorway();
		if (doorway)
		{
			OpenDoorwayDoor(doorway, open);
		}
	}

	/// <summary>
	/// Sets doors on both sides of the doorway; the connected side is set only when it exists.
	/// </summary>
	private static void OpenDoorwayDoor(DunGen.Doorway doorway, bool open)
	{
		Door[] doors = doorway.GetComponentsInChildren<Door>();
		foreach (Door door in doors)
		{
			door.Open(open, false);
		}

		if (!doorway.ConnectedDoorway)
		{
			return;
		}
		
		doors = doorway.ConnectedDoorway.GetComponentsInChildren<Door>();
		foreach (Door door in doors)
		{
			door.Open(open, false);
		}
	}

	/// <summary>
	/// In the spawn's module group, disables observers flagged for the module's type, Floor or
	/// Wall. Other module types disable nothing.
	/// </summary>
	internal static void EnforceSpawnOnModule(DynamicSpawn dynamicSpawn)
	{
		var module = dynamicSpawn.GetComponentInParent<Module>();
		if (!module)
		{
			return;
		}

		var parentOfModule = module.transform.parent;
		if (!parentOfModule)
		{
			return;
		}

		var observers = parentOfModule.GetComponentsInChildren<DynamicSpawnObserver>();
		foreach (DynamicSpawnObserver observer in observers)
		{
			bool disable = module.MyType switch
			{
				Module.ModuleType.Floor => observer.MyType.HasFlag(DynamicSpawnObserver.ObserverType.DisableOnFloorSpawn),
				Module.ModuleType.Wall => observer.MyType.HasFlag(DynamicSpawnObserver.ObserverType.DisableOnWallSpawn),
				_ => false
			};

			if (disable)
			{
				observer.gameObject.SetActive(false);
			}
		}
	}
}
