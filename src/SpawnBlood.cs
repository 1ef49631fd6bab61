/*
 * Spawns a randomly chosen, randomly scaled blood effect prefab at a surface point, turned about Y
 * to face away from the surface normal. Every instance is recorded so CleanUp can remove the ones
 * still alive. SpawnForHit adds a half-second throttle and passes the contact to a BloodSplatter
 * component when the prefab has one; Spawn has no throttle.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnBlood {
    readonly List<GameObject> spawnedBlood = new();
    BloodData BloodData { get; }

    const float SpawnCooldown = 0.5f;
    float currentCooldownTimeStamp;

    public SpawnBlood(BloodData bloodData) {
        BloodData = bloodData;
    }

    /// <summary>
    /// Spawn Blood Effect.
    /// </summary>
    public void Spawn(Vector3 point, Vector3 normal) {
	    DoSpawn(point, normal);
    }

    public void SpawnForHit(ContactPoint contactPoint) {
	    // Hits that come less than SpawnCooldown after the last accepted one are dropped. The
	    // timestamp starts at 0, so hits in the first half second of play time are dropped too.
	    if (Time.time - currentCooldownTimeStamp < SpawnCooldown) return;
	    currentCooldownTimeStamp = Time.time;

	    BloodSplatter spawnedBloodSplatter = DoSpawn(contactPoint.point, contactPoint.normal).transform.GetComponent<BloodSplatter>();
	    if (spawnedBloodSplatter != null) {
		    spawnedBloodSplatter.Initialize(contactPoint);
	    }
    }

    GameObject DoSpawn(Vector3 point, Vector3 normal) {
	    // Yaw comes only from the normal's XZ direction: a normal of (0,0,1) gives 0° + 180 =
	    // 180°, and the instance is then placed at 270° after the +90 below.
	    float angle = Mathf.Atan2(normal.x, normal.z) * Mathf.Rad2Deg + 180;

	    GameObject[] bloodPrefabs = BloodData.BloodEffects;
	    var randomPrefab = bloodPrefabs[Random.Range(0, bloodPrefabs.Length)];

	    // spawn blood particle effect.
        GameObject bloodEffect = Object.Instantiate(randomPrefab, point, Quaternion.Euler(0, angle + 90, 0), TempObjects.ActiveParent);
	    // Each instance shrinks to 20–30% of the prefab's scale.
	    bloodEffect.transform.localScale *= Random.Range(.2f, .3f);

	    spawnedBlood.Add(bloodEffect);
	    Object.Destroy(bloodEffect, 3);

	    return bloodEffect;
    }

    public void CleanUp() {
	    foreach (GameObject blood in spawnedBlood)
	    {
            // Unity's overloaded null check is true for entries already removed by the 3-second
            // timed Destroy, so those are skipped.
            if(blood != null)
		        Object.DestroyImmediate(blood);
	    }
    }

}
