/*
 * Turns perk procs and enemy effects into spawned projectiles, explosions, freezes and hitbox
 * bursts for a singleton controller. Static entry points check for the live instance and forward
 * to private Do methods, which apply per-proc cooldowns, spend perk durability and start
 * coroutines or delayed actions. Player projectiles flow from DelayedProjectile into
 * FirePlayerProjectile, then StartProcessPlayerProjectile (one crit roll plus an optional Echo
 * repeat), and finally ProcessPlayerProjectile (optional Fracture spread). Quake and Judgment are
 * limited to one proc per player action through flags that OnTriggerAction clears when an attack
 * or bash starts. The two parry hitboxes are reused scene objects whose active flags and pending
 * delayed actions must stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using EnemyLogic;
using HitDetection;
using PlayerActionLogic;
using PlayerLogic;
using StatusLogic;
using UnityEngine;
using SpecialProjectiles;
using Random = UnityEngine.Random;

/// <summary>
/// Instance and Exists come from the base class; each static wrapper tests one of them before
/// forwarding, so a call made while no controller is present does nothing.
/// </summary>
public class ProcController : ProtectedSingletonBehavior<ProcController>
{
    // Prefabs
    [SerializeField] private Projectile fireballProjectile;
    [SerializeField] private Projectile bloodOrbProjectile;
    [SerializeField] private Projectile spookProjectile;
    [SerializeField] private Projectile waveBladeProjectile;
    [SerializeField] private Projectile soulCleaveProjectile;
    [SerializeField] private Projectile soulCleaveManifestProjectile;
    [SerializeField] private Projectile explosionProjectile;
    [SerializeField] private Projectile lastStandExplosionProjectile;
    [SerializeField] private Projectile freezeProjectile;
    /// <summary>
    /// Handed to EnemyFreeze.Freeze on every freeze proc.
    /// </summary>
    [SerializeField] private PlayerLogic.EffectsPlayer freezeEffectsPlayer;
    /// <summary>
    /// Instantiated at most once while Sin Ward is equipped and kept in sinWardBloodCrossInstance.
    /// </summary>
    [SerializeField] private BloodCross bloodCrossSinWardProjectile;

    /// <summary>
    /// Must carry a StatusTriggerSlow on itself or a child, because DoActivateTemporalRift sets its
    /// SlowFactor without checking for null.
    /// </summary>
    [SerializeField] private GameObject temporalRiftAura;
    /// <summary>
    /// The ground and jump-scare prefabs are only read through the static properties below, which
    /// yield null when no controller exists.
    /// </summary>
    [SerializeField] private GameObject frozenGroundSpawn;
    [SerializeField] private GameObject corrosiveGroundSpawn;
    [SerializeField] private GameObject jumpScareSpawn;
    
    // Internal vars
    private int frenzyHits = 0;
    /// <summary>
    /// Time of the last counted Frenzy hit; further hits within 0.1 seconds of it are ignored.
    /// </summary>
    private float frenzyTimestamp = 0f;
    /// <summary>
    /// Each timestamp holds Time.time from the last accepted proc and starts at 0, so a proc
    /// arriving before Time.time reaches 0.25 is rejected.
    /// </summary>
    private float trapperTimestamp = 0f;
    /// <summary>
    /// Checked against TrapperCooldown, but with its own timestamp, so Dragon Punch and Trapper
    /// never block each other.
    /// </summary>
    private float dragonPunchTimestamp = 0f;
    private float chainsOfIceTimestamp = 0f;
    private float volatilityTimestamp = 0f;
    private float sharedMiseryTimeStamp = 0f;

    /// <summary>
    /// Every proc cooldown is 0.25 seconds; at most four procs of one kind are accepted per second.
    /// </summary>
    private const float TrapperCooldown = 0.25f;
    private const float ChainsOfIceCooldown = 0.25f;
    private const float VolatilityCooldown = 0.25f;
    private const float SharedMiseryCooldown = 0.25f;
    
    // Permanent Instance
    private BloodCross sinWardBloodCrossInstance = null;

    // Properties
    public static GameObject FrozenGroundSpawn => Instance ? Instance.frozenGroundSpawn : null;
    public static GameObject CorrosiveGroundSpawn => Instance ? Instance.corrosiveGroundSpawn : null;
    public static GameObject JumpScareSpawn => Instance ? Instance.jumpScareSpawn : null;

    #region Hitboxes

    /// <summary>
    /// Both parry hitboxes are reused scene objects, repositioned and re-armed on each proc instead
    /// of being instantiated.
    /// </summary>
    [SerializeField] private Hitbox parryStunHitbox;
    [SerializeField] private Hitbox parryExplosionHitbox;

    /// <summary>
    /// True from the start of a perfect parry explosion until StopParryExplosion; it blocks a
    /// second explosion from restarting the hitbox mid-swing.
    /// </summary>
    private bool perfectParryExplosionActive = false;
    private bool parryStunActive = false;
    
    #endregion

    #region Awake / Start

    /// <summary>
    /// Subscribed here and removed in ProcessDestroy, so a destroyed controller stops receiving
    /// action events.
    /// </summary>
    protected override void ProcessAwake()
    {
        PlayerActionBase.TriggerEvent += OnTriggerAction;
    }

    protected override void ProcessDestroy()
    {
        PlayerActionBase.TriggerEvent -= OnTriggerAction;
    }
    
    protected override void ProcessStart()
    {
        // The hitboxes are switched off only after the player has started, so they begin inactive
        // until a parry proc enables them.
        Player.DoAfterStart(() =>
        {
            parryStunHitbox.gameObject.SetActive(false);
            parryExplosionHitbox.gameObject.SetActive(false);
        });
    }

    #endregion

    /// <summary>
    /// Each flag allows one proc per player action; once set, the proc is skipped until the next
    /// attack or bash resets it.
    /// </summary>
    private bool quakeProc = false;
    private bool judgementProc = false; 
    
    private void OnTriggerAction(PlayerActionBase playerAction)
    {
        // Other action types leave the flags set, so one attack or bash cannot fire Quake or
        // Judgment twice.
        if (playerAction is PlayerActionAttack or PlayerActionBash)
        {
            quakeProc = false;
            judgementProc = false;
        }
    }

    public static void DragonPunchProc(Vector3 targetPos)
    {
        if (Exists)
        {
            Instance.DoDragonPunchProc(targetPos);
        }
    }

    private void DoDragonPunchProc(Vector3 targetPos)
    {
        // Uses the Trapper cooldown value; the 0.05 second delay below is fixed, unlike the
        // randomized delays of the other explosions.
        if (Time.time - dragonPunchTimestamp <  TrapperCooldown)
        {
            return;
        }

        dragonPunchTimestamp = Time.time;

        // Scaled by the current overall level rather than a perk item level, and spends no
        // durability.
        StartCoroutine(DelayedPlayerExplosion(explosionProjectile,
            targetPos,
            GameSession.CurrentOverallLevel,
            0.05f
        ));
    }

    public static void TrapperProc(Vector3 targetPos)
    {
        if (Instance)
        {
            Instance.DoTrapperProc(targetPos);
        }
    }

    private void DoTrapperProc(Vector3 targetPos)
    {
        if (Time.time - trapperTimestamp <  TrapperCooldown)
        {
            return;
        }

        trapperTimestamp = Time.time;

        // Durability is spent only when the cooldown check passes; rejected procs cost nothing.
        StartCoroutine(DelayedPlayerExplosion(explosionProjectile,
            targetPos,
            Player.PlayerInventory.GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType.Trapper),
            Random.Range(0.075f, 0.1f)
        ));
        
        Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Trapper, 1f);
    }

    public static void WaveBladeProc(Vector3 targetPos, Vector3 deltaInput)
    {
        if (Instance)
        {
            Instance.DoWaveBladeProc(targetPos, deltaInput);
        }
    }
    
    /// <summary>
    /// No cooldown: every call schedules a wave blade and spends one durability.
    /// </summary>
    private void DoWaveBladeProc(Vector3 targetPos, Vector3 deltaInput)
    {
        StartCoroutine(
            DelayedProjectile(
                waveBladeProjectile,
                targetPos,
                Player.PlayerInventory.GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType.Waveblade),
                deltaInput
            )
        );
        
        Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Waveblade, 1f);
    }

    public static void ChainsOfIceProc(Vector3 targetPos)
    {
        if (Instance)
        {
            Instance.DoChainsOfIceProc(targetPos);
        }
    }
    
    private void DoChainsOfIceProc(Vector3 targetPos)
    {
        if (Time.time - chainsOfIceTimestamp <  ChainsOfIceCooldown)
        {
            return;
        }

        chainsOfIceTimestamp = Time.time;
        
        // Chains of Ice uses the freeze projectile at the current overall level and spends no
        // durability.
        StartCoroutine(
            DelayedPlayerExplosion(
                freezeProjectile,
                targetPos,
                GameSession.CurrentOverallLevel,
                Random.Range(0.075f, 0.1f)
            )
        );
    }

    private IEnumerator DelayedPlayerExplosion(Projectile projectile,
        Vector3 targetPos,
        int itemLevel,
        float delay
    )
    {
        // The crit is rolled before the delay, so the outcome is fixed when the proc fires; the
        // explosion is only spawned after the wait.
        float critMultiplier = 1f;
        bool crit = PlayerStats.RollAndProcessCrit(ref critMultiplier);

        yield return new WaitForSeconds(delay);
        
        var explosion = Instantiate(projectile, TempObjects.ActiveParent);
        explosion.transform.position = targetPos;

        // Whatever RollAndProcessCrit leaves in critMultiplier scales the level multiplier, so a
        // crit and a higher item level stack multiplicatively.
        float levelMultiplier = MathFormulas.StandardLevelMultiplier(itemLevel);
        levelMultiplier *= critMultiplier;

        // The player transform is passed as owner with a zero direction, and the crit flag travels
        // with the projectile.
        explosion.Initialize(Player.Transform, Vector3.zero, levelMultiplier, null, HitSource.Player, crit);
    }

    public static void VolatilityProc(Vector3 targetPos)
    {
        if (Instance)
        {
            Instance.DoVolatilityProc(targetPos);
        }
    }
    
    private void DoVolatilityProc(Vector3 targetPos)
    {
        if (Time.time - volatilityTimestamp < VolatilityCooldown)
        {
            return;
        }

        volatilityTimestamp = Time.time;
        StartCoroutine(
            DelayedPlayerExplosion(explosionProjectile,
                targetPos,
                Player.PlayerInventory.GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType.Volatility),
                Random.Range(0.075f, 0.1f)
            )
        );
        
        Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Volatility, 1f);
    }
    
    public static void JumpScareProjectile(Transform startTransform)
    {
        if (Instance)
        {
            Instance.DoJumpScareProjectile(startTransform);
        }
    }
    
    private void DoJumpScareProjectile(Transform startTransform)
    {
        // Runs as a coroutine on this controller, so the volley stops if the controller's
        // GameObject is destroyed or deactivated.
        StartCoroutine(DelayedJumpScareProjectile(startTransform));
    }

    public static void SpellweaveWaveBladeProc(Vector3 targetPos, Vector3 deltaInput, int itemLevel)
    {
        if (Instance)
        {
            Instance.DoSpellweaveWaveBladeProc(targetPos, deltaInput, itemLevel);
        }
    }
    
    private void DoSpellweaveWaveBladeProc(Vector3 targetPos, Vector3 deltaInput, int itemLevel)
    {
        // The caller supplies the item level, and no perk durability is spent here.
        StartCoroutine(DelayedProjectile(waveBladeProjectile, targetPos, itemLevel, deltaInput));
    }

    public static void FireballProc(Vector3 targetPos)
    {
        if (Instance)
        {
            Instance.DoFireballProc(targetPos);
        }
    }
    
    private void DoFireballProc(Vector3 targetPos)
    {
        StartCoroutine(DelayedProjectile(fireballProjectile,
            targetPos,
            Player.PlayerInventory.GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType.InnerFire)));
        
        // Inner Fire spends half a durability point per fireball, against one for most other
        // perks.
        Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.InnerFire, 0.5f);
    }

    public static void BloodOrbProc(Vector3 targetPos)
    {
        if (Instance)
        {
            Instance.DoBloodOrbProc(targetPos);
        }
    }
    
    private void DoBloodOrbProc(Vector3 targetPos)
    {
        // The Bloody Palm cost is hurt to the player, sized by GetHealthRatioDamage(0.05f), and
        // the orb's heal is based on the amount TakeDamage reports.
        HitData bloodyPalmHitData = new HitData
        {
            Damage = Player.PlayerHealth.GetHealthRatioDamage(0.05f),
            SourceName = "Bloody Palm"
        };

        int damageTaken = Player.TakeDamage(bloodyPalmHitData);
        // Captured by the destroy callback; Fracture and Echo copies share the same callback, so
        // this one flag covers every orb from this proc.
        bool healGiven = false;

        FirePlayerProjectile(bloodOrbProjectile,
            targetPos,
            Player.PlayerInventory.GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType.BloodyPalm),
            null,
            null,
            () =>
            {
                // Only the first orb to be destroyed gives the heal.
                if (healGiven)
                {
                    return;
                }
                healGiven = true;

                // Heals 80% of the damage taken, floored, with a minimum of 1 whenever any damage
                // was taken: 7 damage heals floor(5.6) = 5, and 1 damage gives floor(0.8) = 0,
                // which is raised to 1.
                int healthToGive = Mathf.FloorToInt(damageTaken * 0.8f);
                if (damageTaken > 0 && healthToGive == 0)
                {
                    healthToGive = 1;
                }
                
                // The orb can be destroyed well after the proc, so the player is checked again;
                // negative damage is the heal.
                if (Player.Exists)
                {
                    Player.PlayerHealth.TakeDamage(-healthToGive);
                }
            });
    }
    
    public static void SoulCleaveProc(Vector3 targetPos)
    {
        if (Instance)
        {
            Instance.DoSoulCleaveProc(targetPos);
        }
    }
    
    private void DoSoulCleaveProc(Vector3 targetPos)
    {
        StartCoroutine(DelayedProjectile(soulCleaveProjectile,
            targetPos,
            Player.PlayerInventory.GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType.SoulCleave)));
        
        // Soul Cleave spends one durability per cleave, while the Manifest Weapon variant below
        // spends none.
        Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.SoulCleave, 1f);
    }

    public static void ManifestWeaponSoulCleaveProc(Vector3 targetPos)
    {
        if (Instance)
        {
            Instance.DoManifestWeaponSoulCleaveProc(targetPos);
        }
    }
    
    private void DoManifestWeaponSoulCleaveProc(Vector3 targetPos)
    {
        StartCoroutine(DelayedProjectile(soulCleaveManifestProjectile,
            targetPos,
            Player.PlayerInventory.GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType.ManifestWeapon)));
    }
    
    public static void EnemyExplosion(Vector3 pos)
    {
        if (Instance)
        {
            Instance.DoEnemyExplosion(pos);
        }
    }
    
    private void DoEnemyExplosion(Vector3 pos)
    {
        // Enemy-side explosion: no owner, HitSource.None, and damage scaled by the enemy
        // multiplier instead of the player's level.
        var explosion = Instantiate(lastStandExplosionProjectile, pos, Quaternion.identity, TempObjects.ActiveParent);
        explosion.Initialize(null, Vector3.zero, MathFormulas.EnemyDamageMultiplier, null, HitSource.None);
    }

    public static void FreezeProc(Transform targetTransform, bool icyVeins)
    {
        if (Instance)
        {
            Instance.DoFreezeProc(targetTransform, icyVeins);
        }
    }
    
    private void DoFreezeProc(Transform targetTransform, bool icyVeins)
    {
        // Icy Veins is charged durability only when the caller flags it; other freeze sources
        // freeze for free.
        EnemyFreeze.Freeze(targetTransform, freezeEffectsPlayer);

        if (icyVeins)
        {
            Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.IcyVeins, 1f);
        }
    }

    public static void ShootReaperDeathProjectile(Vector3 startPos, bool massive)
    {
        if (Instance)
        {
            Instance.DoShootReaperDeathProjectile(startPos, massive);
        }
    }
    
    private void DoShootReaperDeathProjectile(Vector3 startPos, bool massive)
    {
        Projectile instance = Instantiate(spookProjectile, startPos, Quaternion.identity, TempObjects.ActiveParent);
        // Aimed at the player's offset position with the vertical component zeroed, so the
        // projectile travels level with the ground.
        Vector3 heading = Player.OffsetPos - startPos;
        heading.y = 0f;
        instance.Initialize(null, heading, MathFormulas.EnemyDamageMultiplier, null, HitSource.None);
        if (massive)
        {
            // Scaled after Initialize; a massive shot ends up at 1.5 times the prefab's local
            // scale, for example 2 becomes 3.
            instance.transform.localScale *= 1.5f;
        }
    }
    
    public static void ActivateTemporalRiftAura()
    {
        if (Instance)
        {
            Instance.DoActivateTemporalRift();
        }
    }
    
    private void DoActivateTemporalRift()
    {
        // Parented under the player's persistent spell parent and placed 0.4 units back along
        // local Z.
        var instance = Instantiate(temporalRiftAura, Player.PersistentSpellParent);
        var t = instance.transform;
        t.localPosition = new Vector3(0f, 0f, -0.4f);
        t.localRotation = Quaternion.identity;
        var slowTrigger = instance.GetComponentInChildren<StatusTriggerSlow>();
        var data = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.TemporalRift);
        // The slow strength comes from the first value of the Temporal Rift permanent perk data,
        // converted by SubtractivePercentMultiplier.
        slowTrigger.SlowFactor = MathFormulas.SubtractivePercentMultiplier(data.GetValue(0));
    }
    
    public static void UpdateEquippedPlayerProcs(int itemLevel)
    {
        if (Instance)
        {
            Instance.DoUpdateEquippedPlayerProcs(itemLevel);
        }
    }

    public void DoUpdateEquippedPlayerProcs(int itemLevel)
    {
        // Keeps at most one Sin Ward cross alive; the item level is only applied when the cross is
        // created, so later calls while the perk stays equipped leave its multiplier unchanged.
        if (Player.HasPerkType(PerkDataEquip.EquipPerkType.SinWard))
        {
            // Unity's bool test is also false for a destroyed object, so a cross destroyed
            // elsewhere is recreated on the next call.
            if (sinWardBloodCrossInstance)
            {
                return;
            }
            
            sinWardBloodCrossInstance = Instantiate(bloodCrossSinWardProjectile, Player.PersistentSpellParent);
            float multiplier = MathFormulas.StandardLevelMultiplier(itemLevel);
            sinWardBloodCrossInstance.Activate(Player.Transform, 0.25f, multiplier, null);
        }
        else if (sinWardBloodCrossInstance != null)
        {
            sinWardBloodCrossInstance.DestroyBloodCross();
            sinWardBloodCrossInstance = null;
        }
    }

    public static void ParryStun()
    {
        if (Instance)
        {
            Instance.DoParryStun();
        }
    }

    private void DoParryStun()
    {
        // Only one stun burst at a time; calls during the 0.25 second window are dropped.
        if (parryStunActive)
        {
            return;
        }
        
        // Cancels any pending end action and disables the hitbox before re-arming, so an old timer
        // cannot cut the new burst short.
        EndParryStun();
        parryStunActive = true;
        
        parryStunHitbox.transform.position = Player.OffsetPos;
        parryStunHitbox.transform.forward = Player.PlayerCam.transform.forward;

        // Base damage 1 with a 0.1 attack coefficient at the current overall level, made
        // unblockable with knockback 2.
        var hitData = GetProcHitData(1, GameSession.CurrentOverallLevel, 0.1f);
        hitData.Unblockable = true;
        hitData.Knockback = 2f;
        
        parryStunHitbox.Activate(hitData); 
        parryStunHitbox.gameObject.SetActive(true);

        SoundBridge.Hooks.ParryExplosionSfx.Play(Player.OffsetPos);

        // The hitbox deactivates through EndParryStun 0.25 seconds later.
        DelayedActionController.StartAction(EndParryStun, 0.25f, this);
    }

    public static void TryPerfectParryExplosion()
    {
        // Only a parry the player has just completed triggers the explosion, at base damage 35.
        if (Player.JustParried == false)
        {
            return;
        }
        
        PerfectParryExplosion(35);
    }
    
    public static void PerfectParryExplosion(int baseDamage)
    {
        if (Instance)
        {
            Instance.DoPerfectParryExplosion(baseDamage);
        }
    }

    public static HitData GetProcHitData(int baseDamage, int itemLevel, float attackCoefficient)
    {
        // Damage is (baseDamage + attack bonus) times the level multiplier times the global
        // multiplier; the crit roll then scales that value in place before it is floored. Example:
        // base 1 plus bonus 2 is 3, times 1.5 and 1 is 4.5, and with no crit it floors to 4.
        float levelMultiplier = MathFormulas.StandardLevelMultiplier(itemLevel);
        
        float damage = baseDamage + PlayerStats.GetAttackBonus(attackCoefficient);
        damage *= levelMultiplier * PlayerStats.GlobalDamageMultiplier();
        
        HitData hitData = HitData.Default;
        hitData.Source = HitSource.Player;
        hitData.Force = 1f;
        hitData.Crit = PlayerStats.RollAndProcessCrit(ref damage);
        hitData.Damage = Mathf.FloorToInt(damage);
        // Hitstop is zeroed and force set to 1 on top of HitData.Default.
        hitData.Hitstop = 0f;

        return hitData;
    }
    
    private void DoPerfectParryExplosion(int baseDamage)
    {
        if (perfectParryExplosionActive)
        {
            return;
        }

        // Clears a GameObject still shown from a previous explosion and cancels its pending 3
        // second end before re-arming.
        EndParryExplosion();
        perfectParryExplosionActive = true;
        
        var hitData = GetProcHitData(baseDamage, GameSession.CurrentOverallLevel, 0.5f);
        hitData.Knockback = 4f;
        hitData.Unblockable = true;
        
        // The hitbox is armed before it is moved to the player and faced along the camera.
        parryExplosionHitbox.Activate(hitData); 
        parryExplosionHitbox.transform.position = Player.OffsetPos;
        parryExplosionHitbox.transform.forward = Player.PlayerCam.transform.forward;
        parryExplosionHitbox.gameObject.SetActive(true);
        
        // After 0.25 seconds StopParryExplosion stops the hitting, and EndParryExplosion hides the
        // object 3 seconds after that.
        DelayedActionController.StartAction(StopParryExplosion, 0.25f, this);        
    }
    
    private void EndParryStun()
    {
        // Stopping the pending action first means a manual end also cancels the timed one.
        DelayedActionController.StopAction(EndParryStun, this);
        parryStunHitbox.gameObject.SetActive(false);
        parryStunActive = false;
    }

    private void StopParryExplosion()
    {
        // Returns when the explosion already stopped, so the 3 second end is not scheduled twice.
        if (perfectParryExplosionActive == false)
        {
            return;
        }
        
        DelayedActionController.StopAction(StopParryExplosion, this);

        parryExplosionHitbox.Deactivate();
        perfectParryExplosionActive = false;
        // The flag is already false, so a new explosion can start during these 3 seconds; it calls
        // EndParryExplosion itself to reset first.
        DelayedActionController.StartAction(EndParryExplosion, 3f, this);
    }

    private void EndParryExplosion()
    {
        DelayedActionController.StopAction(EndParryExplosion, this);
        parryExplosionHitbox.gameObject.SetActive(false);
        perfectParryExplosionActive = false;
    }

    /// <summary>
    /// One cached 0.1 second wait shared by every DelayedProjectile coroutine.
    /// </summary>
    private WaitForSeconds procDelay = new WaitForSeconds(0.1f);
    
    private IEnumerator DelayedJumpScareProjectile(Transform startTransform)
    {
        // Four shots, 0.25 seconds apart, with the first after 0.25 seconds; the last leaves 1
        // second after the call.
        for (int i = 0; i < 4; i++)
        {
            yield return new WaitForSeconds(0.25f);
            ShootJumpScareProjectile(startTransform);
        }
    }
    
    private void ShootJumpScareProjectile(Transform startTransform)
    {
        // The source may be destroyed during the volley; Unity's null comparison also catches a
        // destroyed transform, so the remaining shots are skipped.
        if (startTransform == null)
        {
            return;
        }

        Projectile instance = Instantiate(spookProjectile, startTransform.position, Quaternion.identity, TempObjects.ActiveParent);
        Vector3 heading = Player.OffsetPos - startTransform.position;
        // Unlike the reaper shot, the heading keeps its vertical component, so the projectile can
        // travel up or down toward the player.
        instance.Initialize(null, heading, MathFormulas.EnemyDamageMultiplier, null, HitSource.None);
    }
    
    public static void IncrementFrenzyProc()
    {
        if (Instance)
        {
            Instance.DoIncrementFrenzyProc();
        }
    }

    private void DoIncrementFrenzyProc()
    {
        // Hits closer than 0.1 seconds apart, or made without the Frenzy permanent perk, neither
        // count nor reset the timer.
        if (Time.time - frenzyTimestamp <  0.1f
            || Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.Frenzy) == false)
        {
            return;
        }

        frenzyTimestamp = Time.time;
        
        ++frenzyHits;

        // With a required value of 5, the fifth counted hit resets the counter and fires a base-25
        // explosion; a value of 0 or less fires on every counted hit.
        int requiredHits = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Frenzy).GetValue(0);

        if (frenzyHits < requiredHits)
        {
            return;
        }
        
        frenzyHits = 0;
        PerfectParryExplosion(25);
    }

    public static void FirePlayerProjectile(Projectile projectilePrefab, 
        Vector3 targetPos, 
        int itemLevel, 
        Vector3? deltaInput = null,
        Action<Projectile> projectileSpawnCallback = null,
        Action projectileDestroyCallback = null)
    {
        if (Exists)
        {
            Instance.StartProcessPlayerProjectile(projectilePrefab, 
                targetPos, 
                itemLevel, 
                deltaInput, 
                projectileSpawnCallback,
                projectileDestroyCallback);
        }
    }

    private void StartProcessPlayerProjectile(Projectile projectilePrefab, 
        Vector3 targetPos, 
        int itemLevel, 
        Vector3? deltaInput = null,
        Action<Projectile> projectileSpawnCallback = null,
        Action projectileDestroyCallback = null)
    {
        float critMultiplier = 1f;
        // Rolled once per proc, so the Echo copy repeats the same crit result and multiplier as
        // the original.
        bool crit = PlayerStats.RollAndProcessCrit(ref critMultiplier);

        ProcessPlayerProjectile(projectilePrefab, 
            targetPos, 
            itemLevel, 
            deltaInput, 
            projectileSpawnCallback,
            projectileDestroyCallback,
            critMultiplier,
            crit);

        if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Echo))
        {
            // The coroutine spends Echo durability right away, before its first yield, and fires
            // the copy 0.33 seconds later with the original target position and callbacks.
            StartCoroutine(HandleDelayedProjectile());
        }

        IEnumerator HandleDelayedProjectile()
        {
            Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Echo, 0.1f);
            yield return new WaitForSeconds(0.33f);
            ProcessPlayerProjectile(projectilePrefab, 
                targetPos, 
                itemLevel, 
                deltaInput, 
                projectileSpawnCallback,
                projectileDestroyCallback,
                critMultiplier,
                crit);
        }
    }
    
    private void ProcessPlayerProjectile(Projectile projectilePrefab, 
        Vector3 targetPos, 
        int itemLevel, 
        Vector3? deltaInput,
        Action<Projectile> projectileSpawnCallback,
        Action projectileDestroyCallback,
        float critMultiplier,
        bool crit)
    {
        // Fracture adds two shots at plus and minus 15 degrees of yaw beside the centre shot and
        // spends 0.1 durability per call, so an Echo repeat spends it again.
        if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Fracture))
        {
            SpawnProjectile(UnityEngine.Quaternion.Euler(0f, -15f, 0f));
            SpawnProjectile(UnityEngine.Quaternion.Euler(0f, 15f, 0f));
            Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Fracture, 0.1f);
        }

        SpawnProjectile(Quaternion.identity);

        void SpawnProjectile(Quaternion rotationOffset)
        {
            Projectile projectile = Instantiate(projectilePrefab, TempObjects.ActiveParent);
            // The spawn callback sees each projectile before it is positioned or initialized.
            projectileSpawnCallback?.Invoke(projectile);
            if (projectileDestroyCallback != null)
            {
                // Assigned only when given, so a prefab's own destroy action stays in place
                // otherwise.
                projectile.ProjectileDestroyAction = projectileDestroyCallback;
            }
            
            Transform playerCamTransform = Player.PlayerCam.transform;
            
            // Spawned 0.15 units in front of the camera, while the direction is measured from the
            // camera itself to the target and then rotated about world Y.
            projectile.transform.position = playerCamTransform.position + playerCamTransform.transform.forward * 0.15f;
            
            Vector3 targetDirection = rotationOffset * (targetPos - playerCamTransform.transform.position);
            
            float levelMultiplier = MathFormulas.StandardLevelMultiplier(itemLevel);
            
            // Damage splits across copies: with Fracture and Echo both equipped, six projectiles
            // fire, each at 0.5 × 0.75 = 0.375 of the level multiplier before the crit.
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Fracture))
            {
                levelMultiplier *= 0.5f;
            }
            
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Echo))
            {
                levelMultiplier *= 0.75f;
            }
            
            levelMultiplier *= critMultiplier;

            projectile.Initialize(Player.Transform, targetDirection, levelMultiplier, null, HitSource.Player, crit);

            if (deltaInput != null)
            {
                // Overrides the rotation set by Initialize, facing the camera's forward with
                // deltaInput as the up vector to set the projectile's roll.
                projectile.transform.rotation = UnityEngine.Quaternion.LookRotation(playerCamTransform.forward, deltaInput.Value);
            }
        }
    }
    
    private void DoProcBashOnHitEffect()
    {
        // Quake fires from bash hits only while a bash action is running.
        if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Quake) == false
            || PlayerActionController.InAction<PlayerActionBash>() == false)
        {
            return;
        }

        ProcQuake();
    }

    public static void ProcBashOnHitEffect()
    {
        if (Instance)
        {
            Instance.DoProcBashOnHitEffect();
        }
    }
    
    private void DoProcPowerStrikeOnHitEffect()
    {
        // Judgment fires one base-25 explosion per action and spends one durability; further power
        // strike hits in the same action only reach Quake.
        if (judgementProc == false && Player.HasPerkType(PerkDataEquip.EquipPerkType.Judgment))
        {
            Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Judgment, 1f);
            PerfectParryExplosion(25);
            judgementProc = true;
        }

        if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Quake))
        {
            ProcQuake();
        }
    }
    
    public static void ProcPowerStrikeOnHitEffect()
    {
        if (Instance)
        {
            Instance.DoProcPowerStrikeOnHitEffect();
        }
    }

    private void ProcQuake()
    {
        // Once set, Quake is skipped until OnTriggerAction clears the flag at the next attack or
        // bash.
        if (quakeProc)
        {
            return;
        }
        
        Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Quake, 1f);
        // The Quake burst reuses the parry stun hitbox.
        ParryStun();
        quakeProc = true;
    }
    
    private IEnumerator DelayedProjectile(Projectile projectilePrefab, 
        Vector3 targetPos, 
        int itemLevel, 
        Vector3? deltaInput = null,
        Action<Projectile> projectileSpawnCallback = null,
        Action projectileDestroyCallback = null)
    {
        // Waits 0.1 seconds before firing, so a proc with Echo lands its copy about 0.43 seconds
        // after the call.
        yield return procDelay;

        FirePlayerProjectile(projectilePrefab, 
            targetPos, 
            itemLevel, 
            deltaInput, 
            projectileSpawnCallback,
            projectileDestroyCallback);
    }

    public static void SharedMisery(EnemyHitReceiver source, int maxEnemies)
    {
        // The cooldown timestamp is only updated when a body part is actually severed, so a call
        // that affects no enemy does not start the cooldown.
        if (Exists == false || source == null || Time.time - Instance.sharedMiseryTimeStamp < SharedMiseryCooldown)
        {
            return;
        }

        int enemiesToEffect = 0;
        for (int i = EnemyObserver.AllEnemies.Count - 1; i >= 0; i--)
        {
            var enemyBehaviour = EnemyObserver.AllEnemies[i];
            // Only living enemies within 0.5 units of the source, other than the source itself,
            // are affected.
            if (enemyBehaviour == null || enemyBehaviour.gameObject == source.gameObject || enemyBehaviour.IsDead || Vector3.Distance(source.transform.position, enemyBehaviour.transform.position) > 0.5f)
            {
                continue;
            }

            var enemyHitReceiver = enemyBehaviour.GetComponent<EnemyHitReceiver>();
            if (enemyHitReceiver)
            {
                enemyHitReceiver.SeverRandomBodyPart();
                Instance.sharedMiseryTimeStamp = Time.time;
                
                // Stops after maxEnemies severs; because the counter is incremented before the
                // test, a maxEnemies of 0 or less still affects one enemy.
                if (++enemiesToEffect >= maxEnemies)
                {
                    return;
                }
            }
        }
    }
}
