/*
 * Turns hits on an enemy's body parts into damage, blocking, poise breaks, severing and death.
 * Initialize gives each BodyPart its health and subscribes to the events of its hurtbox and to its
 * sever event. Each incoming hit first passes through OnProcessHitData, which rewrites its
 * HitData, and later through OnConfirmHit, which spawns blood and runs ConfirmHit for player
 * feedback and HitReceivedEvent. OnBodyPartSevered counts severed parts, can lower the body and
 * shorten the nav agent once every leg is gone, and calls Die when a kill condition holds. Die
 * severs the parts, applies kill perks, raises both death events and schedules destruction.
 */
using EnemyLogic.Data;
using System;
using HitDetection;
using PlayerLogic;
using UI;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;
using SpecialAbilities;
using Utility.Attribute;

namespace EnemyLogic
{
    public class EnemyHitReceiver : MonoBehaviour
    {
        [SerializeField] private float leglessOffset;
        /// <summary>
        /// Number of severed parts that kills the enemy in OnBodyPartSevered; with the default 4,
        /// the fourth sever triggers Die even if the torso is intact.
        /// </summary>
        [SerializeField] private int bodyPartsToKill = 4;
        [GetComponent, SerializeField] private UnityEngine.AI.NavMeshAgent navMeshAgent;
        [SerializeField] private TransformMover bodyRootMover;
        [SerializeField] private HitColorData hitColorData;
        [SerializeField] private BloodData bloodData;
        [SerializeField] private BodyPart torso;
        [SerializeField] private BodyPart head;
        [SerializeField] private BodyPart[] legs;
        [SerializeField] private BodyPart[] bodyParts;
        [SerializeField] private float freezeMultiplier = 1f;
        [SerializeField]
        private UnityEvent DeathUnityEvent;
        /// <summary>
        /// True while this enemy is frozen by Freeze or while the player's TimeStop ability is
        /// active; the setter only changes the enemy's own flag.
        /// </summary>
        public bool IsFrozen { get => isFrozen || Player.SpecialAbility.IsActive<TimeStop>(); private set => isFrozen = value; }
        public bool PoiseBroken { get; private set; }
        public int MaxHealth { get; private set; }
        public bool IsDead { get; private set; }
        public bool Headless => head && head.IsSevered;
        /// <summary>
        /// Counts every severed part, legs and head included, as tracked by OnBodyPartSevered.
        /// </summary>
        public bool AnyBodyPartSevered => bodyPartsSevered > 0;
        /// <summary>
        /// Fraction of legs still attached, from 1 down to 0; it stays 1 until a leg is severed.
        /// </summary>
        public float LegsRatio { get; private set; } = 1f;
        public event Action<HitData> HitReceivedEvent = delegate { };
        public event Action<EnemyHitReceiver> DeathEvent = delegate {  };
        public event Action<BodyPart> BodyPartSeveredEvent = delegate {  };
        public float FreezeMultiplier { get => freezeMultiplier; set => freezeMultiplier = value; }

        private GuardData GuardData { get; set; }

        private bool isFrozen;
        private int bodyPartsSevered;
        /// <summary>
        /// A single args object reused by DamageAllBodyParts for every part, so that call allocates
        /// no new args per part.
        /// </summary>
        private readonly ProcessHitDataEventArgs damageAllArgs = new ProcessHitDataEventArgs();
        /// <summary>
        /// Accumulated chance, from 0 upward, that the next hit breaks poise; ResetPoise sets it
        /// back to zero.
        /// </summary>
        private float poiseValue;
        /// <summary>
        /// Buffer for Collision.GetContacts in OnConfirmHit; only whether it receives any contact
        /// is checked.
        /// </summary>
        private UnityEngine.ContactPoint[] contacts = new UnityEngine.ContactPoint[8];


        /// <summary>
        /// When the navmeshagent is given a height, this value represents the difference between the navmeshagents top and bottom.
        /// </summary>
        private float initialTopToBottomDistance;

        /// <summary>
        /// The initial height of the navmeshagent, represents both the top and bottom of its capsule. ex: the navmeshagent is at 0,0,0 and has a total height is 2.
        /// </summary>

        private float initialNavMeshAgentHeight;
        private SpawnBlood spawnBlood;

        /// <summary>
        /// In the editor, bodyParts is refilled from every BodyPart in this object's children, so
        /// any hand-edited list is replaced.
        /// </summary>
        private void OnValidate() => bodyParts = GetComponentsInChildren<BodyPart>();

        private void Awake()
        {
            initialNavMeshAgentHeight = navMeshAgent ? navMeshAgent.height : 0f;
            float navMeshAgentBottomOffset = bodyRootMover ? bodyRootMover.transform.localPosition.y : 0f;
            // Example: agent height 2 with the body root at local y 0 gives a distance of 2;
            // OnBodyRootMovementComplete divides by this value.
            initialTopToBottomDistance = initialNavMeshAgentHeight - navMeshAgentBottomOffset;
            initialNavMeshAgentHeight = navMeshAgent ? navMeshAgent.height : 0f;
            if (bloodData)
            {
                spawnBlood = new SpawnBlood(bloodData);
            }
        }

        private void OnDestroy()
        {
            spawnBlood?.CleanUp();
            UnsubscribeEvents();
        }

        /// <summary>
        /// Must run before hits arrive, because it sets MaxHealth, which the poise formula divides
        /// by, and subscribes the hit and sever handlers. The torso gets the full baseHealth and
        /// every other part a quarter of it, rounded down: 100 gives limbs 25, and 3 gives limbs 0.
        /// </summary>
        public void Initialize(int baseHealth, GuardData guardData = null, HitColorData hitColorDataOverride = null)
        {
            MaxHealth = baseHealth;
            GuardData = guardData;
            if (hitColorDataOverride)
            {
                hitColorData = hitColorDataOverride;
            }
            
            foreach (BodyPart bodyPart in bodyParts)
            {
                if (bodyPart == torso)
                {
                    bodyPart.Initialize(baseHealth, hitColorData);
                }
                else
                {
                    int limbHealth = Mathf.FloorToInt(baseHealth * 0.25f);
                    bodyPart.Initialize(limbHealth, hitColorData);
                }
                
                bodyPart.Hurtbox.ProcessHitDataEvent += OnProcessHitData;
                bodyPart.Hurtbox.ConfirmHitEvent += OnConfirmHit;
                bodyPart.SeverEvent += OnBodyPartSevered;
            }
        }

        /// <summary>
        /// Enables or disables every hurtbox collider on every part, turning hit detection on or
        /// off for the whole enemy.
        /// </summary>
        public void AllowHits(bool allow)
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                foreach (Collider hurtboxCollider in bodyPart.Hurtbox.MyColliders)
                {
                    hurtboxCollider.enabled = allow;
                }
            }
        }

        /// <summary>
        /// Each part's copy of the hit passes through OnProcessHitData on its own, so poise and
        /// blocking are rolled once per part. ConfirmHit then runs a single time with the HitData
        /// as processed for the last part.
        /// </summary>
        public void DamageAllBodyParts(HitData hitData)
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                damageAllArgs.HitData = hitData;
                OnProcessHitData(damageAllArgs);
                bodyPart.TakeDamage(damageAllArgs.HitData);
            }

            ConfirmHit(damageAllArgs.HitData);
        }

        /// <summary>
        /// Flashes every part in the warning colour from hitColorData, which Initialize may have
        /// replaced with an override.
        /// </summary>
        public void WarningFlash()
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                bodyPart.Flash(hitColorData.WarningFlashColor);
            }
        }

        public void SetBodyPartsColor(Color color)
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                bodyPart.SetColor(color);
            }
        }

        public void ReplenishHealth()
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                bodyPart.ReplenishHealth();
            }
        }

        /// <summary>
        /// After Shuffle, severs the first part in bodyParts that is neither already severed nor
        /// the torso. If no such part is left, nothing happens, so this alone never severs the
        /// torso.
        /// </summary>
        public void SeverRandomBodyPart()
        {
            bodyParts.Shuffle();
            foreach (BodyPart bodyPart in bodyParts)
            {
                if (bodyPart.IsSevered || bodyPart == torso)
                {
                    continue;
                }

                bodyPart.Sever();
                break;
            }
        }

        /// <summary>
        /// Player-caused hits apply hitstop slow motion when Hitstop is positive, and allow a
        /// hit-cancel only if the hit was not blocked. They also update the hit marker, combo timer
        /// and frenzy proc. A pending BloodBoil flag is cleared here, so the 0.25 heal is applied
        /// once per attack. Subscribers to HitReceivedEvent still see PoiseBroken as true before it
        /// is reset at the end.
        /// </summary>
        private void ConfirmHit(HitData hitData)
        {
            if (hitData.Source == HitSource.Player)
            {
                if (hitData.Hitstop > 0f)
                {
                    TimeScaleController.SlowMo(hitData.Hitstop);

                    if (!hitData.Blocked)
                    {
                        Player.FrameDelayAllowHitCancel();
                    }
                }
                
                HitMarkerUI.ActivateHitMarker(hitData);
                ComboIndicator.ResetComboTimer();
                ProcController.IncrementFrenzyProc();
                
                if (Player.SpecialAbility is BloodBoil {JustAttackedFromBloodBoil: true} bloodBoil)
                {
                    bloodBoil.JustAttackedFromBloodBoil = false;
                    Player.PlayerHealth.ReplenishHealth(0.25f);
                }
            }
            
            HitReceivedEvent(hitData);
            if (PoiseBroken)
            {
                ResetPoise();
            }
        }

        /// <summary>
        /// Reverses each subscription made in Initialize; it is called from both Die and OnDestroy.
        /// </summary>
        private void UnsubscribeEvents()
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                bodyPart.Hurtbox.ProcessHitDataEvent -= OnProcessHitData;
                bodyPart.Hurtbox.ConfirmHitEvent -= OnConfirmHit;
                bodyPart.SeverEvent -= OnBodyPartSevered;
            }
        }

        public void ResetPoise()
        {
            PoiseBroken = false;
            poiseValue = 0f;
        }

        public void Freeze(bool freeze) => IsFrozen = freeze;

        /// <summary>
        /// A second call does nothing, and neither does a call while MaxHealth is negative. IsDead
        /// is set before the parts are severed, so any Die call nested inside the sever handlers
        /// returns at once.
        /// </summary>
        public void Die()
        {
            if (IsDead || MaxHealth < 0) return;
            IsDead = true;

            // Errors in the severing, navigation and perk steps are logged as warnings, so the
            // death events and delayed destruction below still run.
            try
            {
                foreach (BodyPart bodyPart in bodyParts)
                {
                    bodyPart.Sever();
                }

                if (navMeshAgent)
                    navMeshAgent.enabled = false;

                if (Player.HasPerkType(PerkDataEquip.EquipPerkType.ManaBattery))
                {
                    PotionUI.UpdateWizardOilFill(5);
                }

                if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Volatility))
                {
                    // Volatility procs on half of kills. Its position is the floor point under the
                    // enemy when the floor query hits, otherwise the enemy's own position, raised
                    // 0.025 units.
                    if (Random.value < 0.5f)
                    {
                        Vector3 proccPos = LayerUtility.GetFloorTrackingHit(transform.position, out UnityEngine.RaycastHit hit) ? hit.point : transform.position;
                        proccPos += Vector3.up * 0.025f;
                        ProcController.VolatilityProc(proccPos);
                    }
                }

                if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.Bloodthirst))
                {
                    float percent = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Bloodthirst).PercentValue;
                    Player.PlayerHealth.ReplenishHealth(percent);
                }

                Player.TotalKills++;
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
            }

            DeathEvent(this);
            DeathUnityEvent.Invoke();

            // The GameObject lingers for 10 seconds after death before it is destroyed.
            Object.Destroy(gameObject, 10f);
            UnsubscribeEvents();
        }

        /// <summary>
        /// Returns true as soon as the hitbox reports that it ignores any hurtbox collider on any
        /// of this enemy's parts.
        /// </summary>
        public bool AlreadyHit(Hitbox hitbox)
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                foreach (Collider hurtboxCollider in bodyPart.Hurtbox.MyColliders)
                {
                    if (hitbox.IsIgnoringCollider(hurtboxCollider))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        
        private void OnConfirmHit(UnityEngine.Collision hitboxCollision, Hitbox hitbox, HitData hitData)
        {
            // A hitbox that already ignores one of this enemy's colliders gets no blood and no
            // confirmation, even when it touches another part.
            if (AlreadyHit(hitbox)) return;

            // Blood needs positive damage and at least one contact; the count check ensures
            // GetContact(0) has a contact to return.
            if (hitData.Damage > 0 && hitboxCollision.GetContacts(contacts) > 0)
            {
                UnityEngine.ContactPoint contactPoint = hitboxCollision.GetContact(0);
                spawnBlood?.SpawnForHit(contactPoint);
            }

            ConfirmHit(hitData);
        }

        /// <summary>
        /// Works from the unmodified hit damage. Frozen hits deal 1.5 times as much and skip
        /// blocking entirely. While poise is intact, each hit adds Damage*2/MaxHealth to the break
        /// chance: with MaxHealth 100 a 10-damage hit adds 0.2, so the second such hit breaks with
        /// chance 0.4.
        /// </summary>
        private void OnProcessHitData(ProcessHitDataEventArgs args)
        {
            float damageMultiplier = 1f;
            HitData hitData = args.HitData;
            float damage = hitData.Damage;

            if (IsFrozen)
            {
                damage *= 1.5f;
            }
            
            if (!PoiseBroken)
            {
                poiseValue += hitData.Damage * 2f / MaxHealth;
                if (Random.value < poiseValue)
                {
                    PoiseBroken = true;
                }
            }

            if (GuardData != null && !IsFrozen)
            {
                bool shouldBlock = true;
                // Blocking is attempted by default. A hit on a leg hurtbox escapes it only while
                // the guard is neither actively blocking nor invulnerable.
                if (!GuardData.IsBlocking && !GuardData.IsInvulnerable())
                {
                    foreach (BodyPart leg in legs)
                    {
                        if (args.Hurtbox == leg.Hurtbox)
                        {
                            shouldBlock = false;
                        }
                    }
                }

                if (shouldBlock && GuardData.Block(hitData))
                {
                    damageMultiplier *= GuardData.DamageRatio;
                    hitData.Blocked = true;
                }
            }

            // Example: 7 damage on a frozen enemy becomes 10.5, which is not blocked because the
            // enemy is frozen, and floors to 10. An unfrozen blocked 7 with a DamageRatio of 0.5
            // gives 3.5, which floors to 3.
            hitData.Damage = Mathf.FloorToInt(damage * damageMultiplier);
            args.HitData = hitData;
        }

        private void OnBodyPartSevered (BodyPart bodyPart)
        {
            spawnBlood?.Spawn(bodyPart.transform.position, Random.insideUnitSphere);
            bodyPartsSevered++;
            if (legs.Length > 0)
            {
                bool legSevered = false;
                int legsSevered = 0;
                // LegsRatio is recomputed at each severed leg it meets, so the last value reflects
                // the total. With 2 legs both severed it becomes 0.5 and then 0.
                foreach (BodyPart leg in legs)
                {
                    if (bodyPart == leg)
                    {
                        legSevered = true;
                    }
                    
                    if (leg.IsSevered)
                    {
                        legsSevered++;
                        int legsRemaining = legs.Length - legsSevered;
                        LegsRatio = (float)legsRemaining / legs.Length;
                    }
                }

                if (legSevered)
                {
                    int chainsOfIceChance = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.ChainsOfIce).GetValue(0);
                    // Chains of Ice procs when a 1 to 100 roll falls below the perk's chance
                    // value; a chance of 0 never procs.
                    if (bodyPart && PlayerStats.OneToHundred < chainsOfIceChance)
                    {
                        ProcController.ChainsOfIceProc(transform.position);
                    }
                    
                    // Only when every leg is gone is the body root shifted by leglessOffset over
                    // 0.25 seconds; the agent height is adjusted afterwards in the callback.
                    if (legsSevered >= legs.Length && bodyRootMover)
                    {
                        Vector3 localPosition = bodyRootMover.transform.localPosition;
                        localPosition.y += leglessOffset;
                        bodyRootMover.Move(localPosition, 0.25f, Space.Self, OnBodyRootMovementComplete);
                    }
                }
            }

            int sharedMiseryChance = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.SharedMisery).GetValue(0);
            if (PlayerStats.OneToHundred < sharedMiseryChance)
            {
                int spawnChance = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.SharedMisery).GetSecondaryValue(0);
                ProcController.SharedMisery(this, spawnChance);
            }

            BodyPartSeveredEvent(bodyPart);

            // With the Headhunter perk, severing the head kills on half of occasions and costs
            // that perk one point of durability.
            bool headhunterExecute = false;
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Headhunter) && 
                bodyPart == head && Random.value < 0.5f)
            {
                headhunterExecute = true;
                Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Headhunter, 1f);
            }
            
            // Death follows from losing the torso, from reaching bodyPartsToKill severed parts, or
            // from a Headhunter execute.
            if (bodyPart == torso || bodyPartsSevered >= bodyPartsToKill || headhunterExecute)
            {
                Die();
            }
        }

        private void OnBodyRootMovementComplete()
        {
            float localYPosition = bodyRootMover.transform.localPosition.y;
            // Scales the agent height by how far the body root has moved relative to its initial
            // top-to-bottom distance. Example: distance 2 and a root now at y -0.5 give (2 - 0.5)
            // / 2 = 0.75, so a height of 2 becomes 1.5.
            float ratio = (initialTopToBottomDistance + localYPosition) / initialTopToBottomDistance;
            if (navMeshAgent)
            {
                navMeshAgent.height = initialNavMeshAgentHeight * ratio;
            }
        }

        public bool BodyPartIsLeg(BodyPart bodyPart)
        {
            foreach (BodyPart leg in legs)
            {
                if (bodyPart == leg) return true;
            }
            return false;
        }

        /// <summary>
        /// Falls back to the enemy's own position when no torso is assigned; GetHeadPosition does
        /// the same for a missing head.
        /// </summary>
        public Vector3 GetTorsoPosition()
        {
            if (!torso) return transform.position;

            return torso.transform.position;
        }
        public Vector3 GetHeadPosition()
        {
            if (!head) return transform.position;

            return head.transform.position;
        }
    }
}
