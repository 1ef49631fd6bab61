/*
 * A projectile that flies along a set direction and can steer toward a target. It explodes on
 * contact or when its lifetime runs out: it plays its effects, turns its hitbox off a few frames
 * later and destroys itself after a delay. Initialize must be called after spawning to set the
 * direction and arm the hitbox with damage scaled for its source. Update handles movement and
 * lifetime, while OnCollisionEnter and Explode share didExplode and effectCooldown so that effects
 * are not doubled. The static ignoredColliders set is shared by every projectile.
 */
using UnityEngine;
using HitDetection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;

public class Projectile : ProjectileBase
{
   #region variables
   [SerializeField]
   float force = 100;
   [SerializeField]
   float lifeTime = 3;
   [SerializeField]
   float activationDelay = 0;
   [SerializeField]
   float deactivateTime = 5;
   [SerializeField]
   float arcRotationSpeed = -1;
   [SerializeField]
   float startYOffset = 0;
   [SerializeField]
   float arcAngleOffset = 0;
   
   [SerializeField]
   PlayerLogic.EffectsPlayer onHitEffectsPlayer;
   [SerializeField]
   Collider projectileCollider = null;
   [SerializeField]
   Behaviour[] componentsToDisable;
   [SerializeField]
   GameObject[] gameObjectsToDisable;
   [SerializeField]
   SfxGroup hitSfx;
   [SerializeField]
   bool instant;
   [SerializeField]
   bool freezes;
   [SerializeField]
   bool lingers;
   [SerializeField]
   bool contactStop;

   Rigidbody projectileRigidbody;
   Transform target;

   /// <summary>
   /// Static, so a collider registered through IgnoreCollision is ignored by every projectile until
   /// it is removed. contacts is one reusable buffer that each collision overwrites.
   /// </summary>
   static HashSet<Collider> ignoredColliders = new HashSet<Collider>();
   static List<ContactPoint> contacts = new List<ContactPoint>();

   float currentLife = 0;
   bool didExplode = false;
   bool effectCooldown = false;
   /// <summary>
   /// Set on the first collision that is not ignored; together with contactStop it halts movement
   /// in Update.
   /// </summary>
   bool hasContact = false;

   Vector3 startPos;
   Vector3 fixedDirection;

   /// <summary>
   /// Invoked from OnDestroy. Its default is a no-op so that invoking it never needs a subscriber.
   /// </summary>
   public Action ProjectileDestroyAction = () => {};
   #endregion

   #region cached references
   HitSource HitSource { get; set; }
   #endregion

   public static void IgnoreCollision(Collider collider, bool ignore)
   {
      if (ignore)
      {
         ignoredColliders.Add(collider);
      }
      else
      {
         ignoredColliders.Remove(collider);
      }
   }

   void Awake()
   {
      projectileRigidbody = GetComponentInParent<Rigidbody>();
      // The collider starts disabled when there is a delay. Update enables it once currentLife
      // passes activationDelay.
      if (activationDelay > 0)
      {
         projectileCollider.enabled = false;
      }
   }

   void OnDestroy()
   {
      ProjectileDestroyAction?.Invoke();
      DelayedActionController.StopOwnerActions(this);
      UI.DirectionalIndicatorUI.RemoveChargeIndicator(this);
   }

   void OnDisable()
   {
      // Disabling the object ends the projectile: it is destroyed rather than kept inactive.
      Destroy(gameObject);
   }

   void EndEffectCooldown()
   {
      effectCooldown = false;
   }

   /// <summary>
   /// Player hits go through the base class's player modifiers. Other sources scale the base damage
   /// by damageMultiplier and floor it, e.g. 10 × 1.25 = 12.5 gives 12.
   /// </summary>
   public void Initialize(Transform originTransform, Vector3 newFixedDirection, float damageMultiplier, Transform targetTransform = null, HitSource hitSource = HitSource.None, bool crit = false)
   {
      fixedDirection = newFixedDirection;
      HitSource = hitSource;

      if (hitSource == HitSource.Player)
      {
         ActivateHitboxWithPlayerModifiers(damageMultiplier, crit, false);
      }
      else
      {
         HitData hitData = HitData;
         float modifiedDamage = hitData.Damage;
         modifiedDamage = modifiedDamage * damageMultiplier;
         hitData.Damage = Mathf.FloorToInt(modifiedDamage);
         hitData.Source = hitSource;
         if (originTransform)
         {
            hitData.SourceName = originTransform.name;
         }
         Hitbox.Activate(hitData);
      }
      
      if (fixedDirection != Vector3.zero)
      {
        if (arcRotationSpeed > -1 && targetTransform)
        {
            // The arc offset gets a random sign, so with arcAngleOffset 20 the direction is turned
            // +20° or -20° around Y, and homing shots curve in from either side.
            float arcRandom = arcAngleOffset * (UnityEngine.Random.value > 0.5f ? 1 : -1);
            Quaternion arcAngle = Quaternion.Euler(0, arcRandom, 0);
            fixedDirection = arcAngle * fixedDirection;
            target = targetTransform;
        }
         // Guarded by the non-zero check, since LookRotation cannot build a rotation from a zero
         // vector.
         transform.rotation = Quaternion.LookRotation(fixedDirection);
      }
      if (originTransform)
      {
         // Turns off collision between the projectile and every collider under the origin, so the
         // shot does not strike whoever fired it.
         Collider[] colliders = originTransform.GetComponentsInChildren<Collider>();
         foreach (Collider collider in colliders)
         {
            Physics.IgnoreCollision(collider, projectileCollider);
         }
      }
      transform.position += Vector3.up * startYOffset;
      // Recorded after the vertical offset is applied. Instant projectiles are snapped back to
      // this point when they fire.
      startPos = transform.position;
   }

   void Update()
   {
      // Shows the charge indicator only while this projectile still exists, has not exploded and
      // is within 0.5 units of its target; otherwise it removes the indicator. `!this` catches a
      // destroyed Unity object.
      void CheckProximity()
      {
         if (!this || didExplode || Vector3.Distance(transform.position, target.position) > 0.5f)
         {
            UI.DirectionalIndicatorUI.RemoveChargeIndicator(this);
            return;
         }
         UI.DirectionalIndicatorUI.AddChargeIndicator(this, transform.position);
      }

      // Instant projectiles never move: they wait for activationDelay, then enable their collider
      // and explode at startPos once. didExplode stops any repeat.
      if (instant)
      {
         if (didExplode)
         {
            return;
         }
         if (currentLife >= activationDelay)
         {
            transform.position += Vector3.up * 1000;
            transform.position = startPos;
            projectileCollider.enabled = true;
            Explode();
         }
         else
         {
            currentLife += Time.deltaTime;
         }
         return;
      }

      currentLife += Time.deltaTime;
      // After the lifetime runs out this runs every frame, but Explode returns at once after its
      // first call.
      if (currentLife > lifeTime)
      {
         Explode();
      }
      else if (activationDelay > 0 && currentLife > activationDelay)
      {
         projectileCollider.enabled = true;
      }

      // Movement stops after the explosion, when there is no rigidbody, or after contact when
      // contactStop is set.
      if (projectileRigidbody == null || didExplode || (hasContact && contactStop))
      {
         return;
      }

      if (target)
      {
         // The turn limit in degrees per frame grows linearly with age. With lifeTime 3 and
         // arcRotationSpeed 6, at 1.5 s the projectile may turn up to 3° toward the target this
         // frame.
         float arcRotation = currentLife / lifeTime * arcRotationSpeed;
         Quaternion lookToTarget = Quaternion.LookRotation(target.transform.position - transform.position);
         projectileRigidbody.MoveRotation(Quaternion.RotateTowards(transform.rotation, lookToTarget, arcRotation));
         // fixedDirection follows the new facing, so the movement below goes where the projectile
         // turned.
         fixedDirection = projectileRigidbody.transform.forward;

         if (HitSource == HitSource.Enemy)
         {
            CheckProximity();
         }
      }

      // Force is scaled by 0.025, so the default 100 gives a speed of 2.5 units per second.
      float modifiedForce = force * 0.025f;

      // A kinematic body is moved by shifting its transform each frame. A dynamic body has its
      // velocity overwritten every frame, which replaces whatever velocity physics gave it.
      if (projectileRigidbody.isKinematic)
      {
         projectileRigidbody.transform.position += modifiedForce * Time.deltaTime * fixedDirection.normalized;
      }
      else
      {
         projectileRigidbody.velocity = modifiedForce * fixedDirection.normalized;
      }
   }

   void OnCollisionEnter(Collision other)
   {
      if (ignoredColliders.Contains(other.collider))
      {
         return;
      }
      hasContact = true;
      // Fills the shared contacts buffer, which is used below to pick a random contact point for
      // the effect.
      other.GetContacts(contacts);
      // Lingering projectiles survive contacts and keep hitting; the others explode on their first
      // contact.
      if (!lingers)
      {
         Explode();
      }

      // effectCooldown limits hit effects to one per 0.05 s; freezing projectiles skip this limit.
      // When a non-instant projectile with an effects player explodes on this contact, Explode has
      // already played the effect and set the cooldown, so this return skips the contact-point
      // effect.
      if (effectCooldown && !freezes)
      {
         return;
      }

      if (!freezes)
      {
         if (onHitEffectsPlayer)
         {
            // Instant projectiles play the effect at the struck object's position; the others use
            // a random point from this collision's contacts.
            onHitEffectsPlayer.PlayEffect(instant ? other.transform.position : contacts[UnityEngine.Random.Range(0, contacts.Count)].point);
         }
      }
      else
      {
         EnemyLogic.EnemyFreeze.Freeze(other.transform, onHitEffectsPlayer);
      }

      if (hitSfx)
      {
         hitSfx.Play(transform.position);
      }
      effectCooldown = true;
      // The cooldown is cleared after 0.05 s through an action owned by this projectile. OnDestroy
      // stops that action if the projectile dies first.
      DelayedActionController.StartAction(EndEffectCooldown, 0.05f, this);
   }

   /// <summary>
   /// Runs only once per projectile. It plays its own effect only when no hit effect has just
   /// played and the projectile is not instant, then starts the staged shutdown.
   /// </summary>
   public void Explode()
   {
      if (didExplode)
      {
         return;
      }
      didExplode = true;
      if (!effectCooldown && onHitEffectsPlayer && !instant)
      {
         onHitEffectsPlayer.PlayEffect(transform.position);
         if (hitSfx)
         {
            hitSfx.Play(transform.position);
         }
         effectCooldown = true;
      }
      StartCoroutine(EndHit());
      UI.DirectionalIndicatorUI.RemoveChargeIndicator(this);
   }

   IEnumerator EndHit()
   {
      // Waits six frames so the hitbox stays live briefly after the explosion before it is turned
      // off.
      for (int i = 0; i < 6; i++)
      {
         yield return null;
      }
      foreach (var behaviour in componentsToDisable)
      {
         behaviour.enabled = false;
      }
      projectileCollider.enabled = false;
      Hitbox.Deactivate();
      foreach (var gameObject in gameObjectsToDisable)
      {
         gameObject.SetActive(false);
      }
      StartCoroutine(DestroyAfterTime());
   }

   IEnumerator DestroyAfterTime()
   {
      // Particles are stopped at once, and the object survives deactivateTime seconds before it is
      // destroyed.
      var particles = GetComponentsInChildren<ParticleSystem>();
      foreach (var particle in particles)
      {
         particle.Stop();
      }
      yield return new WaitForSeconds(deactivateTime);
      Destroy(gameObject);
   }
}
