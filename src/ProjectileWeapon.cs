/*
 * Fires the configured projectile for the player. While initialized, it listens to player action
 * events: an attack trigger readies the projectile and an attack cancel stops the cast. FireWeapon
 * either spawns a Projectile through ProcController, with its hit colliders resized to the
 * weapon's range, or activates some other ProjectileBase directly. Live projectiles are tracked in
 * a set so that maxProjectiles can be enforced.
 */
using System.Collections.Generic;
using System.Linq;
using HitDetection;
using PlayerActionLogic;
using UnityEngine;
using Utility.Attribute;

public class ProjectileWeapon : MonoBehaviour
{
    #region variables
    [GetComponent(SearchMode.Parent)]
    [SerializeField]
    WeaponPickUp weaponPickUp;
    [SerializeField]
    float range = 3;
    [SerializeField]
    ProjectileBase projectileBase;
    [SerializeField]
    int maxProjectiles;
    [SerializeField]
    bool spawnAndPersist;
    [SerializeField]
    bool useActiveFrames;
    [SerializeField, TextArea]
    string descriptionText;

    /// <summary>
    /// Destroyed projectiles stay in the set as Unity-null entries; FireWeapon skips them when
    /// counting.
    /// </summary>
    HashSet<ProjectileBase> activeProjectiles = new HashSet<ProjectileBase>();
    bool initialized = false;
    #endregion

    #region cached references
    public WeaponPickUp WeaponPickUp => weaponPickUp;
    /// <summary>
    /// The level multiplier is clamped to the range 1 to 4. With range 3, a multiplier of 2.5 gives
    /// 7.5 and a multiplier of 6 caps at 12.
    /// </summary>
    public float Range => range * Mathf.Clamp(MathFormulas.HalfLevelMultiplier(weaponPickUp.ItemLevel), 1f, 4f);
    public bool UseActiveFrames => useActiveFrames;
    public string DescriptionText => descriptionText;
    #endregion

    #region scripting

    /// <summary>
    /// The damage a player hit would do at the item's level, without crit or hitstop.
    /// </summary>
    public int GetDamage()
    {
        float modifier = MathFormulas.StandardLevelMultiplier(weaponPickUp.ItemLevel);
        HitData hitData = projectileBase.GetHitDataWithPlayerModifiers(modifier);
        return hitData.Damage;
    }

    public int ProjectileBaseDamage => Mathf.FloorToInt(projectileBase.HitData.Damage);

    public void Initialize()
    {
        // The guard stops the event handlers from being subscribed twice.
        if (initialized) return;
        PlayerActionBase.TriggerEvent += OnTrigger;
        PlayerActionBase.CancelEvent += OnCancel;
        initialized = true;
        enabled = true;
    }

    public void DeInitialize()
    {
        if (!initialized) return;
        PlayerActionBase.TriggerEvent -= OnTrigger;
        PlayerActionBase.CancelEvent -= OnCancel;
        // initialized is cleared before enabled is set to false, so the OnDisable call this
        // triggers returns early from DeInitialize.
        initialized = false;
        enabled = false;
    }

    void OnDestroy()
    {
        projectileBase.CleanUp();
    }

    void OnDisable()
    {
        DeInitialize();
    }

    public void FireWeapon(bool freeCast = false)
    {
        // Only live projectiles count toward the cap. A maxProjectiles of 0 or less means no cap.
        int activeCount = 0;
        foreach (var weapon in activeProjectiles.Where(w => w != null))
        {
            activeCount++;
        }
        if (maxProjectiles > 0 && activeCount >= maxProjectiles)
        {
            return;
        }

        // A free cast passes null durability, so neither path below charges durability.
        DurabilityStats durabilityStats = freeCast ? null : weaponPickUp.DurabilityStats;
        if (projectileBase is Projectile projectile)
        {
            Transform playerCamTransform = PlayerLogic.Player.PlayerCam.transform;
            // Spawns one unit in front of the player camera.
            Vector3 spawnPosition = playerCamTransform.position + playerCamTransform.forward;
            ProjectileBase.ConsumeDurability(durabilityStats);
            ProcController.FirePlayerProjectile(projectile, spawnPosition, weaponPickUp.ItemLevel, null, spawnedProjectile => {
                foreach (var hitDetectionCollider in spawnedProjectile.Hitbox.MyColliders)
                {
                    // A sphere gets radius Range. A capsule gets height Range with its center at
                    // Range/2 on z, so with a z-aligned capsule and Range 4 it spans z from 0 to
                    // 4.
                    if (hitDetectionCollider is SphereCollider sphere)
                    {
                        sphere.radius = Range;
                    }
                    else if (hitDetectionCollider is CapsuleCollider capsule)
                    {
                        Vector3 capCenter = capsule.center;
                        capCenter.z = Range * 0.5f;
                        capsule.center = capCenter;
                        capsule.height = Range;
                    }
                }
                activeProjectiles.Add(spawnedProjectile);
            });
        }
        else
        {
            // Unless spawnAndPersist is set, the prefab itself is activated and added, so every
            // cast reuses one object, live until StopCast takes it out.
            ProjectileBase instantiatedProjectile = spawnAndPersist ? Instantiate(projectileBase, PlayerLogic.Player.PersistentSpellParent) : projectileBase;
            float modifier = MathFormulas.StandardLevelMultiplier(weaponPickUp.ItemLevel);
            instantiatedProjectile.Activate(PlayerLogic.Player.Transform, Range, modifier, durabilityStats);
            activeProjectiles.Add(instantiatedProjectile);
        }

    }

    /// <summary>
    /// Deactivates and removes only the projectileBase reference itself, which is the object the
    /// non-spawning path adds.
    /// </summary>
    public void StopCast()
    {
        if (projectileBase)
        {
            projectileBase.Deactivate();
            activeProjectiles.Remove(projectileBase);
        }
    }

    void OnTrigger(PlayerActionBase action)
    {
        // Only attack actions matter. Triggers ready the projectile, and cancels (below) stop the
        // cast.
        if (action is PlayerActionAttack)
        {
            projectileBase.Ready();
        }
    }

    void OnCancel(PlayerActionBase action)
    {
        if (action is PlayerActionAttack)
        {
            StopCast();
        }
    }
    #endregion

}
