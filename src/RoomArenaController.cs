/*
 * Runs one arena fight for a room. StartArena sets the kill target, starts spawning and raises the
 * start callback. Update, called every frame by the owner, counts dead or unreachable enemies and
 * clears InProgress when the target is met or timed spawning stops. The owner then calls EndArena,
 * which kills the remaining arena enemies and raises the end callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class RoomArenaController
{
	public bool InProgress { get; private set; }

	
	
	/// <summary>
	/// Holds the arena's enemies: those already on the player's tile at start and those spawned
	/// later. Its count drives the spawn loop and the kill tally.
	/// </summary>
	private readonly List<EnemyLogic.EnemyBehaviour> spawnedEnemies = new List<EnemyLogic.EnemyBehaviour>();

	private readonly WaitForSeconds roomSpawnInterval = new WaitForSeconds(0.25f);
	
	
	private EnemySpawner enemySpawner;
	private Quests.QuestObjectiveData.QuestObjectiveType questObjectiveType;
	private int enemiesToKill;
	private float currentTime;
	private Action startArenaCallback;
	private System.Action endArenaCallback;

	
	
	public RoomArenaController(EnemySpawner enemySpawner, Action startArenaCallback, Action endArenaCallback)
	{
		this.enemySpawner = enemySpawner;
		this.startArenaCallback = startArenaCallback;
		this.endArenaCallback = endArenaCallback;
	}

	/// <summary>
	/// Does nothing while an arena is running. A non-None objective starts the active quest and is
	/// kept for the spawn and finish rules below.
	/// </summary>
	public void StartArena(Quests.QuestObjectiveData.QuestObjectiveType objectiveType = Quests.QuestObjectiveData.QuestObjectiveType.None, float spawnDelay = 1f)
	{
		if (InProgress)
		{
			return;
		}

		questObjectiveType = objectiveType;
		if (questObjectiveType != Quests.QuestObjectiveData.QuestObjectiveType.None)
		{
			Quests.QuestController.StartActiveQuest();
		}
		
		// Enemies on the player's tile join the arena. Every other entry is removed from the list
		// AliveEnemies returned, so existingEnemies.Count afterwards counts only the joined
		// enemies.
		List<EnemyLogic.EnemyBehaviour> existingEnemies = enemySpawner.AliveEnemies;
		for (int i = existingEnemies.Count - 1; i >= 0; i--)
		{
			var enemy = existingEnemies[i];
			if (EnemyObserver.GetEnemyTile(enemy) == PlayerLogic.Player.GetPlayerTile())
			{
				spawnedEnemies.Add(enemy);
				continue;
			}
			
			// remove enemies that are not on the same tile as the player
			// -all spawned enemies will spawn on the same tile the arena is on
			existingEnemies.RemoveAt(i);
		}
		
		int numberOfEnemiesToSpawn = enemySpawner.GetSpawnCountForRoom();
		if (questObjectiveType == Quests.QuestObjectiveData.QuestObjectiveType.EliteFloorPlateEvent)
		{
			// Elite events target half the room's spawn count, rounded up and held to 1..8. A
			// count of 5 gives 3, and with 2 enemies already present the target becomes 5.
			int desiredKillCount = Mathf.CeilToInt(numberOfEnemiesToSpawn * 0.5f);
			desiredKillCount = Mathf.Clamp(desiredKillCount, 1, 8);
			enemiesToKill = desiredKillCount + existingEnemies.Count;
		}
		else
		{
			enemiesToKill = numberOfEnemiesToSpawn + existingEnemies.Count;
		}
		
		// Timed events skip the spawn coroutine and the kill counter; Update spawns enemies for
		// them instead.
		if (questObjectiveType != Quests.QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent)
		{
			CoroutineRunner.Start(SpawnEnemies(spawnDelay));	
			UI.KillCountUI.Activate(true);
		}

		UI.FloorPlateUI.Activate(false);
		InProgress = true;
		GameSession.ArenaInProgress = true;
		startArenaCallback?.Invoke();
	}

	public void EndArena()
	{
		GameSession.ArenaInProgress = false;
		UI.FloorPlateUI.Activate(true);
		UI.KillCountUI.Activate(false);
		if (questObjectiveType != Quests.QuestObjectiveData.QuestObjectiveType.None)
		{
			Quests.QuestController.EndQuest(true);
		}
		
		foreach (EnemyLogic.EnemyBehaviour spawnedEnemy in spawnedEnemies)
		{
			if (spawnedEnemy)
			{
				spawnedEnemy.Die();
			}
		}
		
		spawnedEnemies.Clear();
		endArenaCallback?.Invoke();
		InProgress = false;
	}

	public void Update()
	{
		if (InProgress == false)
		{
			return;
		}

		if (TestModeController.TestKillArenaEnemies)
		{
			EndArena();
			return;
		}
		
		int enemiesKilled = 0;
		int enemiesAlive = 0;
		
		// An enemy counts as killed if it is destroyed, dead or unable to reach the player. A
		// living enemy that cannot reach the player is killed here so the kill count can still
		// reach the target.
		foreach (EnemyLogic.EnemyBehaviour enemy in spawnedEnemies)
		{
			if (enemy == null || enemy.IsDead || enemy.CanReachPlayer() == false)
			{
				if (enemy && enemy.IsDead == false)
				{
					enemy.Die();
				}
				enemiesKilled++;
			}
			else
			{
				enemiesAlive++;
				enemy.CullingType = EnemyLogic.CullingType.Arena;
			}
		}

		UI.KillCountUI.UpdateText(enemiesKilled, enemiesToKill);
		
		currentTime += Time.deltaTime;
		// Timed events end when the HUD timer stops. Until then, one enemy spawns per second while
		// no more than enemiesToKill are alive. Other events end once enemiesKilled reaches
		// enemiesToKill.
		if (questObjectiveType == Quests.QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent)
		{
			// infinity spawn
			if (UI.QuestObjectiveHUD.TimerRunning == false)
			{
				InProgress = false;
				return;
			}

			if (currentTime < 1f)
			{
				return;
			}

			if (enemiesAlive > enemiesToKill)
			{
				return;
			}

			currentTime = 0f;
			if (SpawnEnemy() == false)
			{
				InProgress = false;
			}
		}
		else if (enemiesKilled > enemiesToKill - 1)
		{
			InProgress = false;
		}
	}

	private IEnumerator SpawnEnemies(float spawnDelay)
	{
		yield return new WaitForSeconds(spawnDelay);

		// After the delay, spawns one enemy every 0.25 s until spawnedEnemies, which already
		// includes the joined enemies, reaches enemiesToKill. With 2 joined and a target of 5,
		// three are spawned.
		while (spawnedEnemies.Count < enemiesToKill)
		{
			yield return roomSpawnInterval;
			if (SpawnEnemy() == false)
			{
				EndArena();
				yield break;
			}
		}
	}

	/// <summary>
	/// Requests an elite enemy only for elite events and records the result in spawnedEnemies.
	/// Callers end spawning on a false result.
	/// </summary>
	private bool SpawnEnemy()
	{
		EnemyLogic.EnemyBehaviour enemy = enemySpawner.SpawnEnemy(true, questObjectiveType == Quests.QuestObjectiveData.QuestObjectiveType.EliteFloorPlateEvent);
		spawnedEnemies.Add(enemy);
		return true;
	}
}
