/*
 * With probability spawnChance, instantiates a prefab at a small random horizontal offset from
 * this transform, snapped down to the floor, then optionally raises SpawnEvent. The static
 * overload does the placement for any transform and prefab.
 */
using System;
using UnityEngine;

public class SpawnGameObject : MonoBehaviour, ISpawn
{
	public event Action<ISpawn> SpawnEvent = _ => { };

	[SerializeField] GameObject prefab;
	[SerializeField] [Range(0,1)] float spawnChance = 0.5f;

	public void Spawn(bool fireEvent) {
		// Random.value is in [0,1], so with spawnChance 0.5 about half the calls return without
		// spawning.
		if (UnityEngine.Random.value > spawnChance)
			return;

		Spawn(transform, prefab);
		if (fireEvent)
			SpawnEvent.Invoke(this);
	}

	public static void Spawn(Transform transform, GameObject prefab) {
		// The random unit vector is flattened to Y=0 but not renormalized, so the horizontal
		// jitter is at most 0.1 units and often less.
		var randomXZDirection = UnityEngine.Random.onUnitSphere.normalized;
		randomXZDirection.y = 0;
		var spawnOffset = randomXZDirection * .1f;  
		
		// NOTE: the y world position of the game object will be at the floor;
		Vector3 floorPosition = LayerUtility.GetFloorTrackingHit(transform.position + spawnOffset, out RaycastHit hitInfo) ? hitInfo.point : transform.position;
		UnityEngine.Object.Instantiate(prefab, floorPosition, Quaternion.identity);
	}

	public void UnityEvent_SpawnGameObject() => Spawn(true);
}
