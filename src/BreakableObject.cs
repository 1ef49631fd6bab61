/*
 * Turns a prop into something that shatters: a hurtbox hit event, or a player attack, bash or kick
 * while the player is in its trigger, calls Break. Break spawns loot, plays effects, swaps in a
 * fragments prefab flung with random force, and destroys the object. Until then the hurtbox
 * rigidbodies are held kinematic and frozen. Contact with the player or an enemy releases them to
 * physics, and releasing or breaking also releases the non-null linked objects. The isFrozen and
 * isBroken flags turn repeated freeze, release and break calls into no-ops.
 */
using System;
using HitDetection;
using PlayerActionLogic;
using UnityEngine;
using EnemyLogic;
using PlayerLogic;
using UI;
using Random = UnityEngine.Random;
using Utility.Attribute;

public class BreakableObject : MonoBehaviour
{
    [SerializeField]
    [GetComponent(SearchMode.Children)]
    public Hurtbox myHurtbox;

    [SerializeField]
    private Transform fragments;

    [SerializeField]
    private ParticleSystem breakParticles;

    [SerializeField]
    private float explosiveForce = 350f;

    [SerializeField]
    private SfxGroup breakSfx;

    private Transform fragmentsInstance;
    
    private bool isBroken;
    private bool isFrozen;
    private bool playerInTrigger = false;

    /// <summary>
    /// Objects released along with this one; null entries are skipped, and a linked object that is
    /// already released or broken ignores the call.
    /// </summary>
    public BreakableObject[] LinkedBreakableObjects;

    private void Awake()
    {
        RigidBodyFreeze();
    }

    private void OnEnable()
    {
        // Awake already froze the bodies, so on the first enable this returns through isFrozen; it
        // only acts when the object is enabled again after a release.
        RigidBodyFreeze();

        myHurtbox.ConfirmHitEvent += OnConfirmHit;
    }

    private void OnDisable()
    {
        myHurtbox.ConfirmHitEvent -= OnConfirmHit;
    }

    public void OnCollisionEnter(Collision collision)
    {
        // GetComponentInParent also checks the collider's own object, so touching any part of the
        // player or an enemy releases the bodies; other contacts leave them frozen.
        if (collision.transform.GetComponentInParent<Player>())
        {
            RigidbodyReset();
        }
        else if (collision.transform.GetComponentInParent<EnemyHitReceiver>())
        {
            RigidbodyReset();
        }
    }


    private void OnTriggerEnter(Collider other)
    {
        // The component converts to a bool, so the flag reflects only the latest collider to
        // enter; a non-player entering after the player sets it back to false.
        playerInTrigger = other.transform.GetComponentInParent<Player>();
    }

    private void OnTriggerExit(Collider other)
    {
        // Any collider leaving clears the flag, whether or not it belonged to the player.
        playerInTrigger = false;
    }

    private void OnTriggerStay(Collider other)
    {
        if (!playerInTrigger || isBroken) return;

        if (!PlayerActionController.HasActiveFrame<PlayerActionAttack>() &&
            !PlayerActionController.HasActiveFrame<PlayerActionBash>() &&
            !PlayerActionController.HasActiveFrame<PlayerActionKick>())
        {
            return;
        }

        // No hitbox reports this hit, so a default HitData is marked as player-sourced to get the
        // player feedback in Break.
        var hitData = HitData.Default;
        hitData.Source = HitSource.Player;
        Break(hitData);
    }

    private void RigidBodyFreeze()
    {
        if (isFrozen || isBroken) return;

        // iterate through each collider and if it has a rigidbody set to kinematic
        foreach (var c in myHurtbox.MyColliders)
        {
            if (c)
            {
                Rigidbody r = c.attachedRigidbody;
                if (r)
                {
                    r.Sleep();
                    r.velocity = Vector2.zero;
                    r.isKinematic = true;
                    r.constraints = RigidbodyConstraints.FreezeAll;
                }
            }
        }
        
        isFrozen = true;
    }

    private void RigidbodyReset()
    {
        // Only a frozen, unbroken object is released.
        if (!isFrozen || isBroken) return;
        
        // iterate through each collider and if it has a rigidbody reset kinematic and constraints
        foreach (var c in myHurtbox.MyColliders)
        {
            if (c)
            {
                Rigidbody r = c.attachedRigidbody;
                if (r)
                {
                    r.Sleep();
                    r.velocity = Vector2.zero;
                    r.constraints = RigidbodyConstraints.None;
                    r.isKinematic = false;
                    r.useGravity = true;
                }
            }
        }
            
        // This is cleared before the linked objects are released, so a link that points back here
        // stops at the guard instead of recursing.
        isFrozen = false;
        ResetLinkedBreakables();
    }

    public void OnConfirmHit(Collision hitboxCollision, Hitbox hitbox, HitData hitData)
    {
        Break(hitData);
    }

    private void Break(HitData hitData)
    {
        // Both the trigger path and the hurtbox event can reach this, and only the first call does
        // anything.
        if (isBroken) return;

        isBroken = true;

        var lootSpawnOptions = new LootSpawnOptions
        {
            EssenceSpawnWeight = 1f,
            EssenceValue = 150,
            MaySpawnEnemy = true
        };
        
        LootController.SpawnLoot(transform, lootSpawnOptions);

        if (hitData.Source == HitSource.Player)
        { 
            if (hitData.Hitstop > 0)
            {
                Player.FrameDelayAllowHitCancel();
            }

            HitMarkerUI.ActivateHitMarker(hitData);

            ComboIndicator.ResetComboTimer();
        }

        breakSfx.Play(transform.position);
        
        if (breakParticles != null)
        {
            var particleInstance = Instantiate(breakParticles, transform.position, transform.rotation, TempObjects.ActiveParent);
            Destroy(particleInstance.gameObject, particleInstance.main.duration);
        }
        fragmentsInstance = Instantiate(fragments, transform.position, transform.rotation, TempObjects.ActiveParent);
        fragmentsInstance.localScale = transform.localScale;

        var colliders = fragmentsInstance.GetComponentsInChildren<Collider>();
        var rigidbodies = fragmentsInstance.GetComponentsInChildren<Rigidbody>();

        foreach (var c in colliders)
        {
            PlayerPassthrough.EnablePassthrough(c, true);
        }

        foreach (var rigidbody in rigidbodies)
        {
            // Force and torque are rolled separately per rigidbody, each axis in [-explosiveForce,
            // explosiveForce]; with the default 350 a roll could be (120, -340, 15).
            rigidbody.AddForce(GetRandomForceVector());
            rigidbody.AddTorque(GetRandomForceVector());
        }

        ResetLinkedBreakables();

        Destroy(fragmentsInstance.gameObject, 10f);
        // Fragments last 10 seconds; the object itself goes at the end of this frame.
        Destroy(gameObject);
    }

    private void ResetLinkedBreakables()
    {
        foreach (var breakableObject in LinkedBreakableObjects)
        {
            if (breakableObject)
            {
                breakableObject.RigidbodyReset();
            }
        }
    }

    private float GetRandomForceValue()
    {
        return Random.Range(-explosiveForce, explosiveForce);
    }

    private Vector3 GetRandomForceVector()
    {
        return new Vector3(GetRandomForceValue(), GetRandomForceValue(), GetRandomForceValue());
    }
}
