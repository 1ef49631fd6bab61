/*
 * Runs a wave-based arena fight that starts when a player enters the trigger collider and no arena
 * is in progress. StartArena enables this component, selects the first wave and sets
 * GameSession.ArenaInProgress. Update then spawns enemies, counts dead or destroyed ones against
 * the wave target and moves to the next wave when the target is reached. After the last wave,
 * EndArena kills the survivors, hides the kill counter and clears the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using EnemyLogic;
using Utility.Attribute;

[StartDisabled]
public class ArenaTrigger : MonoBehaviour
{
	public static event Action<ArenaTrigger> ArenaStartEvent = _ => {};
	public static event Action<ArenaTrigger> ArenaEndEvent = _ => {};

	[GetComponent(SearchMode.Self), SerializeField]
	private Collider triggerCollider;
	[SerializeField]
	private bool fixedSpawn;
	[SerializeField]
	private EnemySpawnWave[] enemySpawnWaves;

	private float spawnTime;
	private const float DefaultSpawnInterval = 1f;

	private EnemySpawnWave currentSpawnWave;
	private List<EnemyBehaviour> enemies = new List<EnemyBehaviour>();

	/// <summary>
	/// Unless fixedSpawn is set, wave counts are scaled by the spawn multiplier and floored. For
	/// example, 10 kills with a multiplier of 1.5 gives 15, and with 0.75 gives 7.
	/// </summary>
	private int EnemiesToKill => fixedSpawn ? 
		currentSpawnWave.EnemiesToKill : 
		Mathf.FloorToInt(currentSpawnWave.EnemiesToKill * MathFormulas.EnemySpawnMultiplier);
	private float EnemiesPerSpawn => fixedSpawn ? 
		currentSpawnWave.EnemiesPerSpawn : 
		Mathf.FloorToInt(currentSpawnWave.EnemiesPerSpawn * MathFormulas.EnemySpawnMultiplier);

	private void OnDestroy()
	{
		// Only a running arena (the trigger is enabled from StartArena to EndArena) is ended.
		if (enabled)
		{
			EndArena();
		}
	}

	private void Update()
	{
		if (TestModeController.TestKillArenaEnemies)
		{
			EndArena();
			return;
		}

		spawnTime += Time.deltaTime;

		var livingEnemiesExist = false;
		var enemyKillCount = 0;
		foreach (var enemy in enemies)
		{
			// Destroyed enemies count as kills, just like dead ones.
			if (!enemy || enemy.IsDead)
			{
				++enemyKillCount;
				continue;
			}

			livingEnemiesExist = true;
			enemy.CullingType = CullingType.Arena;
		}

		if (enemyKillCount >= EnemiesToKill)
		{
			var indexOfWave = Array.IndexOf(enemySpawnWaves, currentSpawnWave);
			if (indexOfWave < enemySpawnWaves.Length - 1)
			{
				// Clearing the list restarts the count for the next wave, and resetting spawnTime
				// delays its first batch by a full interval.
				enemies.Clear();
				spawnTime = 0f;
				++indexOfWave;
				currentSpawnWave = enemySpawnWaves[indexOfWave];
			}
			else
			{
				EndArena();
				return;
			}
		}
		UI.KillCountUI.UpdateText(enemyKillCount, EnemiesToKill);

		// With no living enemies, the next batch comes after 1 second instead of the wave's own
		// interval.
		var spawnInterval = livingEnemiesExist ?
			currentSpawnWave.SpawnInterval :
			DefaultSpawnInterval;

		if (spawnTime <= spawnInterval) 
		{
			return;
		}

		spawnTime = 0f;
		var enemiesPerSpawn = EnemiesPerSpawn;
		// Spawned enemies, dead or alive, never exceed the wave total. With 4 per spawn, 10 to
		// kill and 8 already spawned, only 2 are added.
		for(var i = 0; i < enemiesPerSpawn; ++i)
		{
			if (enemies.Count < EnemiesToKill)
			{
				enemies.Add(currentSpawnWave.EnemySpawner.SpawnEnemy());
			}
		}
	}

	public void OnTriggerEnter(Collider other)
	{
		if (other == null)
		{
			return;
		}

		// Any running arena, including one from another trigger, blocks a new start.
		if (GameSession.ArenaInProgress)
		{
			return;
		}

		var collisionPlayer = other.GetComponent<PlayerLogic.Player>();
		if (collisionPlayer != null)
		{
			StartArena();
		}
	}

	private void StartArena()
	{
		// The collider is turned off so this trigger cannot restart its arena, and EndArena leaves
		// it off.
		triggerCollider.enabled = false;
		enabled = true;
		currentSpawnWave = enemySpawnWaves[0];

		UI.KillCountUI.Activate(true);
		GameSession.ArenaInProgress = true;
		ArenaStartEvent.Invoke(this);
	}

	private void EndArena()
	{
		// Disabling stops Update, and it also keeps OnDestroy from ending the arena a second time.
		enabled = false;
		foreach (var enemy in enemies)
		{
			if (enemy)
			{
				enemy.Die();
			}
		}
		enemies.Clear();

		UI.KillCountUI.Activate(false);
		GameSession.ArenaInProgress = false;
		ArenaEndEvent.Invoke(this);
	}

	[Serializable]
	private class EnemySpawnWave
	{
		public EnemySpawner EnemySpawner;
		public float SpawnInterval;
		public int EnemiesPerSpawn;
		public int EnemiesToKill;
	}
}
