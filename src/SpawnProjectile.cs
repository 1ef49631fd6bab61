/*
 * Instantiates a projectile at projectileStart, falling back to this transform, and aims it at the
 * TargetReceiver's current target if there is one, otherwise along this transform's forward. Calls
 * are throttled to once per 0.025 seconds. The start point and prefab can be replaced at runtime,
 * and DamageMultiplier and hitSource are handed to each projectile.
 */
using System;
using UnityEngine;
using Utility.Attribute;

public class SpawnProjectile : MonoBehaviour, ISpawn
{
	public event Action<ISpawn> SpawnEvent = _ => { };
	
	[SerializeField] Transform origin;
	[SerializeField] Transform projectileStart;
	[SerializeField] Projectile projectilePrefab;
	[SerializeField] HitDetection.HitSource hitSource = HitDetection.HitSource.Enemy;
	
	[SerializeField, GetComponent(SearchMode.Self)] TargetReceiver targetReceiver;
	public float DamageMultiplier { get; set; } = 1f;
	float spawnTimestamp;
	const float SpawnCooldown = 0.025f;
	
	public void SetProjectileStart(Transform start) => projectileStart = start;

	public void SetProjectilePrefab(Projectile projectile) => projectilePrefab = projectile;

	public void Spawn(bool fireEvent) {
		if (Time.time - spawnTimestamp < SpawnCooldown)
			return;	
			
		spawnTimestamp = Time.time;
		
		// The fallback is written to the field, so later calls keep using this transform until
		// SetProjectileStart changes it.
		if (!projectileStart)
			projectileStart = transform;

		Transform target = null;
		Vector3 forward;
		if (targetReceiver && targetReceiver.Target) {
			target = targetReceiver.Target;
			// This direction is not normalized; its length is the distance from the start point to
			// the target.
			forward = targetReceiver.Target.position - projectileStart.position;
		}
		else {
			forward = transform.forward;
		}
		
		var projectile = Instantiate(projectilePrefab, projectileStart.position, projectileStart.rotation, TempObjects.ActiveParent);
		projectile.Initialize(origin, forward, DamageMultiplier, target, hitSource);

		// Non-short-circuit & on two bools; the projectile converts to bool through Unity's object
		// existence check. The event fires only when an instance exists and fireEvent is set.
		if (projectile & fireEvent)
			SpawnEvent.Invoke(this);
	}
	
	public void UnityEvent_SpawnProjectile() => Spawn(true);
}
