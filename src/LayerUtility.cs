/*
 * Keeps the project's layer masks on a scene singleton and exposes them, with layer indices looked
 * up by name, through static properties. Its physics helpers snap a point to the floor, first
 * through the navmesh and then with a short downward raycast. They also test whether walls or
 * doors lie between two points, which JumpScare uses before warning or grabbing. Combined masks at
 * the end merge the serialized masks for these tests.
 */
using UnityEngine;
using UnityEngine.AI;

public class LayerUtility : ProtectedSingletonBehavior<LayerUtility>
{
	/// <summary>
	/// Only bit 0 is set, which is Unity's built-in Default layer.
	/// </summary>
	public static LayerMask DefaultLayerMask => (LayerMask)1;

	[SerializeField]
	private LayerMask enemyLayerMask;

	[SerializeField]
	private LayerMask wallLayerMask;

	[SerializeField]
	private LayerMask staticNotWallLayerMask;

	[SerializeField]
	private LayerMask doorLayerMask;
	[SerializeField]
	private LayerMask solidDoorLayerMask;

	[SerializeField]
	private LayerMask interactiveLayerMask;

	[SerializeField]
	private LayerMask floorLayerMask;

	public static LayerMask EnemyLayerMask => Instance.enemyLayerMask;

	public static LayerMask WallLayerMask => Instance.wallLayerMask;

	public static LayerMask StaticNotWallLayerMask => Instance.staticNotWallLayerMask;

	/// <summary>
	/// Includes solid doors, so the door checks and WallOrDoor cover both kinds.
	/// </summary>
	public static LayerMask DoorLayerMask => Instance.doorLayerMask | Instance.solidDoorLayerMask;

	public static LayerMask SolidDoorLayerMask => Instance.solidDoorLayerMask;

	public static LayerMask InteractiveLayerMask => Instance.interactiveLayerMask;

	public static LayerMask FloorLayerMask => Instance.floorLayerMask;

	/// <summary>
	/// NameToLayer returns -1 when no layer has that name.
	/// </summary>
	public static int PlayerLayer => LayerMask.NameToLayer("Player");

	public static int EnemyLayer => LayerMask.NameToLayer("Enemy");

	public static int WallLayer => LayerMask.NameToLayer("Wall");

	public static int DoorLayer => LayerMask.NameToLayer("Door");

	public static int SolidDoorLayer => LayerMask.NameToLayer("SolidDoor");

	public static int ProjectileLayer => LayerMask.NameToLayer("Projectile");

	public static int InteractiveLayer => LayerMask.NameToLayer("Interactive");

	public static int IgnorePostProcessingLayer => LayerMask.NameToLayer("Ignore Post-Processing");

	public static int PlayerIgnorePostProcessingLayer => LayerMask.NameToLayer("Player Ignore Post-Processing");

	public static bool GetFloorTrackingHit(Vector3 origin, out RaycastHit floorHit)
	{
		// The navmesh is tried first, searching within 0.25 units of the origin.
		if (NavMesh.SamplePosition(origin, out var hit, 0.25f, NavMesh.AllAreas))
		{
			// Only point and normal are filled in; callers must not rely on collider, distance or
			// any other field of this hit.
			floorHit = new RaycastHit() { point = hit.position, normal = hit.normal};
			return true;
		}
		// The ray starts 0.25 above the origin and travels 1 unit down, so it reaches floors up to
		// 0.75 below.
		return Physics.Raycast(origin + (Vector3.up * 0.25f), Vector3.down, out floorHit, 1f, FloorLayerMask);
	}

	public static bool WallIsBlocking(Vector3 startPos, Vector3 endPos)
    {
        return IsBlockingLineOfSight(WallOrDoor, startPos, endPos);
    }
		// creates a raycast (linecast) between the start and end points calculates if it hits any of the following walls and returns a bool
		// NOTE it will not return true if the start position is within a wall	
	public static bool IsBlockingLineOfSight(int layerMask, Vector3 startPos, Vector3 endPos, GameObject selfGameObject = null, RaycastHit[] hitsForSelfCheck = null, bool debug = false)
	{
		RaycastHit hit;
		// With a self object and a buffer, hits on that object or its children are ignored;
		// otherwise a plain linecast is used.
		if (selfGameObject != null && hitsForSelfCheck != null)
		{
			for (var i = 0; i < hitsForSelfCheck.Length; i++)
			{
				// Clearing the buffer keeps leftover entries from an earlier call from being read
				// as hits, because FilterSelfHits skips entries with no transform.
				hitsForSelfCheck[i] = new RaycastHit();
			}

			var dir = endPos - startPos;
			if (Physics.RaycastNonAlloc(new Ray(startPos, dir), hitsForSelfCheck, dir.magnitude, layerMask) < 1 || !FilterSelfHits(selfGameObject, hitsForSelfCheck, out hit)) return false;
		}
		else if (!Physics.Linecast(startPos, endPos, out hit, layerMask))
        {
            return false;
        }

		if (debug)
        {
			Debug.DrawLine(startPos, endPos, Color.red);
        }

		Vector3 Desired = endPos - startPos;
		float desiredSqr = Desired.sqrMagnitude;
		float hitPointSqr = (hit.point - startPos).sqrMagnitude;
		// The comparison is strict, so a hit exactly at the end point does not count as blocking.
		return desiredSqr > hitPointSqr;
	}

	/// <summary>
	/// Returns the first entry, in array order, that has a transform and is neither the self object
	/// nor one of its children.
	/// </summary>
	private static bool FilterSelfHits(GameObject selfGameObject, RaycastHit[] hits, out RaycastHit hit)
	{
		foreach (RaycastHit testHit in hits)
		{
			if(testHit.transform == null || testHit.transform.gameObject == selfGameObject || testHit.transform.IsChildOf(selfGameObject.transform)) {
				continue;
			}

			hit = testHit;
			return true;
		}
		hit = default;
		return false;
	}

	public static int WallOrFloor => WallLayerMask | FloorLayerMask;

	public static int WallOrDoor => WallLayerMask | DoorLayerMask;

	public static int WallOrFloorOrDoor => WallLayerMask | FloorLayerMask | DoorLayerMask;
}
