/*
 * Spawns minion enemies from a prefab reference close to this transform and keeps the spawned
 * list, so HasCondition can cap live minions at spawnLimit. Spawning is also throttled to once per
 * 0.025 seconds. Each minion is initialized as a Minion and queued to die when the arena ends.
 */
using System;
using System.Collections.Generic;
using EnemyLogic;
using EnemyLogic.Data;
using UnityEngine;

public class SpawnMinion : ConditionalBehaviour, ISpawn
{
	public event Action<ISpawn> SpawnEvent = _ => { };

	[SerializeField] EnemyPrefabReference enemyPrefabReference;
	[SerializeField] int            spawnLimit = 3;

	List<EnemyBehaviour> spawns = new();

	float spawnTimestamp;
	const float SpawnCooldown = 0.025f;

	public void Spawn(bool fireEvent) {
		// A spawn needs both room under the live-minion limit and the cooldown to have passed.
		if (!HasCondition() || Time.time - spawnTimestamp < SpawnCooldown)
			return;
		
		spawnTimestamp = Time.time;
		spawns.Add(Spawn(transform, enemyPrefabReference));

		if (fireEvent)
			SpawnEvent.Invoke(this);
	}

	public void UnityEvent_SpawnMinion() => Spawn(true);

	public static EnemyBehaviour Spawn(Transform transform, EnemyPrefabReference enemyPrefabReference) {
		var randomXZDirection = UnityEngine.Random.onUnitSphere.normalized;
		randomXZDirection.y = 0;
		// The extra 0.1 along forward places minions slightly in front of the spawner as well as
		// at a random horizontal jitter.
		var spawnOffset = randomXZDirection * .1f + transform.forward * .1f;
		
		Vector3 floorPosition = LayerUtility.GetFloorTrackingHit(transform.position + spawnOffset, out RaycastHit hitInfo) ? hitInfo.point : transform.position;
		var minionSpawn = UnityEngine.Object.Instantiate(enemyPrefabReference.EnemyPrefab, floorPosition, Quaternion.identity, TempObjects.ActiveParent);
		minionSpawn.Initialize(EnemyType.Minion);
		
		// By the time the arena ends the minion may already be destroyed, hence the null check
		// before Die.
		GameSession.DoAfterEndArenaEvent(() => {
			if (minionSpawn != null)
				minionSpawn.Die();
		});
		
		return minionSpawn;
	}

	public override bool HasCondition() {
		int count = 0;
		// Destroyed or dead entries stay in the list but are not counted: with spawnLimit 3 and
		// two minions alive, one more may spawn.
		foreach (EnemyBehaviour enemyBehaviour in spawns) {
			if (enemyBehaviour && !enemyBehaviour.IsDead)
				count++;
		}
		return count < spawnLimit;
	}

}
