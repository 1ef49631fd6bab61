/*
 * Instantly kills the player on contact. Awake ensures there is a kinematic Rigidbody so
 * collisions are reported, and only objects with a Player component count.
 */
using PlayerLogic;
using UnityEngine;

public class KillTrigger : MonoBehaviour
{
	private void Awake()
	{
		var myRigidbody = GetComponent<Rigidbody>();
		if (!myRigidbody)
		{
			myRigidbody = gameObject.AddComponent<Rigidbody>();
		}
		myRigidbody.isKinematic = true;
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (collision.gameObject.GetComponent<Player>() == null)
		{
			return;
		}
		Player.TakeDamage(new HitDetection.HitData { InstantKill = true, SourceName = name });
	}
}
