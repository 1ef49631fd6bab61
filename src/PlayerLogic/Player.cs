/*
 * Acts as the central hub for the single live player. It wires up health, hit reception, guard and
 * a special ability, starts a new run or restores a saved one, and exposes static accessors that
 * other systems reach through the singleton Instance. Setup runs in two stages: InitializePlayer
 * after Global's awake step, then PostInitialize after the session starts, which uses the
 * inventory and stats the first stage creates. Each frame Update ticks the cancel flags, the
 * weapon infusion clock and the invulnerability visuals, while LateUpdate gates the camera and
 * movement on pause and death. On death the player either spends a sin token and reloads into the
 * graveyard scene or gets the game over screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using ch.sycoforge.Decal;
using ChallengeOrbs;
using Colorful;
using DunGen;
using PlayerActionLogic;
using Quests;
using SpecialAbilities;
using UI;
using static UI.ProgressBlock;
using UnityEngine;
using Random = UnityEngine.Random;

namespace PlayerLogic
{
    /// <summary>
    /// Static members that read Instance without an Instance check assume a live player. Those that
    /// guard with Instance or Exists return a neutral value instead when there is none.
    /// </summary>
    public class Player : ProtectedSingletonBehavior<Player>
    {
        /// <summary>
        /// Time.time of the last TriggerPerfectionist call. -1 means it has not been triggered, and
        /// PerfectionistBuffActive treats that as inactive.
        /// </summary>
        private float perfectionistTimestamp = -1;
        /// <summary>
        /// -1 means no infusion has started. Drinking a wizard oil with the unlock sets it to 0,
        /// after which Update adds deltaTime each frame and WeaponInfused compares it against
        /// WeaponInfusionTime.
        /// </summary>
        private float weaponInfusionTimer = -1;
        /// <summary>
        /// Duration passed to the last MakeInvincible call, kept so the progress bar can show
        /// remaining time as a fraction. It is reset to -1 whenever the player stops being
        /// invulnerable.
        /// </summary>
        private float invincibilityStartTimer = -1;

        /// <summary>
        /// Static, so these are shared across Player instances. They only advance while a live
        /// instance's Update calls their Update.
        /// </summary>
        private static FrameDelayedAction delayedAllowHitCancel = new FrameDelayedAction(5);
        private static FrameDelayedAction delayedAllowBlockCancel = new FrameDelayedAction(5);

        /// <summary>
        /// Shader property IDs are looked up once here, so material calls don't pass strings every
        /// time.
        /// </summary>
        public static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");
        private static readonly int OverrideColor = Shader.PropertyToID("_OverrideColor");

        [SerializeField] private Camera playerCam;
        [SerializeField] private AudioSource playerPianoRoll;
        [SerializeField] private Transform playerLightParent;
        [SerializeField] private PlayerHitReceiver playerHitReceiver;
        [SerializeField] private PlayerHealth playerHealth;
        [SerializeField] private PlayerGuard playerGuard;
        [SerializeField] private RampUpLight nearRampUpLight;
        [SerializeField] private RampUpLight farRampUpLight;
        [SerializeField] private PlayerMovementController playerMovementController;
        [SerializeField] private Transform bloodyCrossParent;
        [SerializeField] private Transform leftHandRigTransform;
        [SerializeField] private Transform rightHandRigTransform;
        [SerializeField] private Collider playerCollider;
        [SerializeField] private EmissionLerp bodyEmissionLerp;
        [SerializeField] private EmissionLerp bodyWeaponEmissionLerp;
        [SerializeField] private GameObject invulnerabilityEffect;
        [SerializeField] private AdaptableAdjacentRoomCulling adaptableAdjacentRoomCulling;
        /// <summary>
        /// Shown or hidden together by ActivatePlayerVisibleObjects, which OnDeath uses to hide
        /// them.
        /// </summary>
        [SerializeField] private GameObject[] playerVisibleObjects;
        [SerializeField] private ParticleSystem[] weaponInfusionHandParticles;
        [SerializeField] private ParticleSystem[] bloodyPalmHandParticles;
        [SerializeField] private BaseEffect[] jumpScareCameraEffects;
        /// <summary>
        /// allCameras is toggled by EnableCams. fovCameras is written by SetCamFoV, and GetCamFoV
        /// reads its first entry.
        /// </summary>
        [SerializeField] private Camera[] allCameras;
        [SerializeField] private Camera[] fovCameras;
        private SpecialAbility specialAbility;
        private bool doNotUpdatePlayerMove;
        private bool isDead;
        /// <summary>
        /// Seconds of timed invincibility left. UpdateInvulnerability counts it down, and
        /// MakeInvincible only ever raises it.
        /// </summary>
        private float invincibilityTimer;
        /// <summary>
        /// Override colour captured from the body material at setup, so the invulnerability tint
        /// can be cleared back to it.
        /// </summary>
        private Color initialMaterialColor;

        /// <summary>
        /// Seconds after a wizard oil during which WeaponInfused reports true.
        /// </summary>
        private const float WeaponInfusionTime = 10f;
        private const float VitalityInfusionTime = 3f;
        /// <summary>
        /// Fraction used by both potion types: a health flask restores this share of health, and a
        /// wizard oil restores this share of each item's total durability, before any buff
        /// multiplier.
        /// </summary>
        private const float BasePotionRestore = 0.33f;

        public static EmissionLerp BodyWeaponEmissionLerp => Instance.bodyWeaponEmissionLerp;
        public static SpecialAbility SpecialAbility => Instance.specialAbility;
        public static Camera PlayerCam => Instance.playerCam;
        public static Transform LeftHandRigTransform => Instance.leftHandRigTransform;
        public static Transform RightHandRigTransform => Instance.rightHandRigTransform;
        public static Transform PersistentSpellParent => Instance.bloodyCrossParent;
        public static Collider PlayerCollider => Instance.playerCollider;
        public static BaseEffect[] JumpScareCameraEffects => Instance.jumpScareCameraEffects;
        public static AudioSource PlayerPianoRoll => Instance.playerPianoRoll;
        public static RampUpLight NearRampUpLight => Instance.nearRampUpLight;
        public static RampUpLight FarRampUpLight => Instance.farRampUpLight;
        public static PlayerHealth PlayerHealth => Instance.playerHealth;
        /// <summary>
        /// Created fresh in InitializePlayer. The perk, orb and durability helpers below all read
        /// these two, so they must not be called before that step has run.
        /// </summary>
        public static PlayerInventory PlayerInventory { get; private set; }
        public static PlayerStats PlayerStats { get; private set; }

        public static bool AllowHitCancel { get; private set; }
        public static bool AllowBlockCancel { get; private set; }

        /// <summary>
        /// Arms the shared delayed action with a setter that turns AllowHitCancel on, so the flag
        /// goes true only when the delayed action fires. It does not go true at the time of the
        /// call.
        /// </summary>
        public static void FrameDelayAllowHitCancel()
        {
            void DelayAllowHitCancel()
            {
                AllowHitCancel = true;
            }
            
            // The delayed action is ticked from Update, so the flag never turns on while no Player
            // is updating.
            delayedAllowHitCancel.Start(DelayAllowHitCancel);
        }
        
        public static void FrameDelayAllowBlockCancel()
        {
            void DelayAllowBlockCancel()
            {
                AllowBlockCancel = true;
            }
            
            delayedAllowBlockCancel.Start(DelayAllowBlockCancel);
        }

        /// <summary>
        /// Stop comes before clearing the flag so a pending delayed setter cannot switch it back on
        /// after this call.
        /// </summary>
        public static void DisallowHitCancel()
        {
            delayedAllowHitCancel.Stop();
            AllowHitCancel = false;
        }
        
        public static void DisallowBlockCancel()
        {
            delayedAllowBlockCancel.Stop();
            AllowBlockCancel = false;
        }

        public static int TotalKills { get; set; }

        public static bool JustBlocked =>
            Instance && Instance.playerGuard.JustBlocked;

        public static bool IsDead => Instance && Instance.isDead;

        /// <summary>
        /// A point a quarter unit above the player's transform position, for callers that need a
        /// spot just off the ground.
        /// </summary>
        public static Vector3 OffsetPos => Instance.transform.position + Vector3.up * 0.25f;
        public static Transform Transform => Instance.transform;
        public static bool WeaponInfused
        {
            get
            {
                // Valid from the first frame after a wizard oil until 10 seconds have passed. The
                // value is exactly 0 at the moment of drinking, so it reads false until Update
                // first advances the timer; it stays false once the timer has passed 10.
                float weaponInfusionTimerCopy = Instance.weaponInfusionTimer;

                return weaponInfusionTimerCopy > 0f && weaponInfusionTimerCopy < WeaponInfusionTime;
            }
        }

        public static bool JustParried => 
            Instance && Instance.playerGuard.JustParried;

        /// <summary>
        /// PercentValue of the Perfectionist perk is compared against elapsed seconds. Example:
        /// triggered at Time.time 20 with a value of 2, the buff holds while Time.time is below 22.
        /// </summary>
        public static bool PerfectionistBuffActive => 
            Instance.perfectionistTimestamp > -1f && Time.time - Instance.perfectionistTimestamp <
            Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Perfectionist).PercentValue;

        /// <summary>
        /// Player is invincible to damage when invincibility or dodge timer is active
        /// </summary>
        public static bool Invulnerable
        {
            get
            {
                // Timed invincibility is checked first. The remaining checks each grant immunity
                // from a live effect: the Perfectionist window, several active special abilities,
                // Dragon Punch while its ability action runs, or perk-gated situations.
                if (Instance.invincibilityTimer > 0f) return true;
                
                //perfectionist blessing
                if (PerfectionistBuffActive) return true;
                
                if(SpecialAbility.IsActive<BloodBoil>()) return true;
                
                if(SpecialAbility.IsActive<Awaken>()) return true;
                
                if(SpecialAbility.IsActive<BoneSaw>()) return true;
                
                if(SpecialAbility.IsActive<Hoard>()) return true;
                
                if (SpecialAbility is DragonPunch)
                {
                    if(PlayerActionController.InAction<PlayerActionAbility>()) return true;
                }

                if (ScareController.SpookGrabbed && HasPerkType(PerkDataEquip.EquipPerkType.Deliverance)) return true;
                
                if(PlayerActionController.InWhirlwind && HasPerkType(PerkDataEquip.EquipPerkType.BerserkerRage)) return true;
                
                // The final rule grants immunity only while the player is dashing and also holds
                // the Quick Step perk. Every other combination falls through to false.
                if(!Instance.playerMovementController.IsDashing || !HasPerkType(PerkDataEquip.EquipPerkType.QuickStep)) return false;
                return true;
            }
        }

        /// <summary>
        /// A level of -1 means the perk is absent. RefreshPerks sets 0 for innate or special perks
        /// and adds item bonuses, so an absent perk (-1) plus a +1 item bonus reaches 0 and counts
        /// as held.
        /// </summary>
        public static bool HasPerkType(PerkDataEquip.EquipPerkType equipPerkType)
        {
            return PlayerStats.PerkLevels[equipPerkType] > -1;
        }
        
        public static bool HasPermanentPerkType(PerkDataPermanent.PermanentPerkType permanentPerk)
        {
            return PlayerStats.PermanentPerkLevels[permanentPerk] > -1;
        }
        
        public static bool MaxedPermanentPerkType(PerkDataPermanent.PermanentPerkType permanentPerk)
        {
            // Permanent perk levels are compared zero-based. With a MaxLevel of 3, a stored level
            // of 2 or more counts as maxed.
            return PlayerStats.PermanentPerkLevels[permanentPerk] >= Global.GetPermanentPerkData(permanentPerk).MaxLevel - 1;
        }

        protected override void ProcessAwake()
        {
            // Registers with the instance tracker here and removes itself in ProcessDestroy. That
            // keeps the tracker list matched to live players.
            InstanceTracker<Player>.AddInstance(this);

            // InitializePlayer builds PlayerInventory and PlayerStats, and PostInitialize reads
            // them. PostInitialize therefore depends on the Global awake callback running before
            // the session start callback.
            Global.DoAfterAwake(InitializePlayer);
            GameSession.DoAfterStart(PostInitialize);
        }

        protected override void ProcessDestroy()
        {
            InstanceTracker<Player>.RemoveInstance(this);
            // Unsubscribes the handler added in InitializePlayer, so a destroyed player no longer
            // reacts to the receiver's death event.
            playerHitReceiver.DeathEvent -= OnDeath;
        }

        private void InitializePlayer()
        {
            // An Enigma class is regenerated only when there is no valid saved session. A
            // continued run keeps the class it already had.
            if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Enigma && !Global.SessionProgressData.IsValid)
            {
                Global.PlayerClass.GenerateClass();
            }
            
            PlayerInventory = new PlayerInventory();
            PlayerStats = new PlayerStats();

            SpecialAbilityData specialAbilityData = Global.PlayerClass.SpecialAbility;

            // Fallback for a class ability with no prefab. It first tries to match the ability
            // name stored in a valid session's base stats against every SpecialAbilityData under
            // Resources. If nothing matches, it shuffles them and takes the first one that has a
            // prefab.
            if (specialAbilityData.Prefab == null)
            {
                //This is so gross....
                SpecialAbilityData[] specialAbilityDatum =
                    Resources.LoadAll<SpecialAbilityData>("SpecialAbilityData");
                
                BaseStatsSaveData baseStatsSaveData = Global.SessionProgressData.BaseStats;
                if (Global.SessionProgressData.IsValid && baseStatsSaveData.IsValid && !string.IsNullOrEmpty(baseStatsSaveData.AbilityName))
                {
                    foreach (SpecialAbilityData specialAbilityDatum1 in specialAbilityDatum)
                    {
                        if (specialAbilityDatum1.name != baseStatsSaveData.AbilityName) continue;

                        specialAbilityData = specialAbilityDatum1;

                        break;
                    }
                }

                if (specialAbilityData.Prefab == null)
                {
                    specialAbilityDatum.Shuffle();
                    
                    foreach (SpecialAbilityData specialAbilityDatum1 in specialAbilityDatum)
                    {
                        if (specialAbilityDatum1.Prefab == null) continue;
                        
                        specialAbilityData = specialAbilityDatum1;

                        break;
                    }

                    // The randomly chosen name is written to the session's base stats. A later
                    // load of this session then finds the same ability through the name lookup
                    // above instead of rolling a new one.
                    Global.SessionProgressData.BaseStats.AbilityName = specialAbilityData.name;
                }
                
                
            }

            // The ability is parented under the player with worldPositionStays set to false, so it
            // takes the player's space instead of keeping its prefab world pose.
            specialAbility = Instantiate(specialAbilityData.Prefab, transform, false);
            specialAbility.Data = specialAbilityData;

            // Stats are initialized before health because PlayerHealth.Initialize receives them.
            // The hit receiver then gets the initialized health and guard before OnDeath is
            // subscribed.
            PlayerStats.Initialize();

            playerHealth.Initialize(PlayerStats);
            
            playerHitReceiver.Initialize(playerHealth, playerGuard);
            playerHitReceiver.DeathEvent += OnDeath;

            // Both cancel windows start closed, and any delayed enable left over in the shared
            // static actions is stopped.
            DisallowHitCancel();
            DisallowBlockCancel();

            // Reads the first skinned mesh renderer's material. Through Unity's material property
            // this gives that renderer its own material instance, which UpdateInvulnerability
            // later tints.
            initialMaterialColor = bodyEmissionLerp.SkinnedMeshRenderers[0].material.GetColor(OverrideColor);
        }
        
        
        private void PostInitialize()
        {
            // Essence is zeroed before AddEssence so that the starting or saved amount replaces
            // any current value instead of stacking on it.
            PlayerInventory.Essence = 0;

            if (!Global.SessionProgressData.IsValid)
            {
                TotalKills = 0;
                
                PlayerInventory.AddEssence(Global.ActiveStoredEssence);
                CurrencyUI.SetSinTokenValue(0);
                bool isVampire = Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Vampire;
                // A new run starts with one health potion and one wizard oil, except that the
                // Vampire class starts with no health potions.
                PlayerInventory.HealthPotions = isVampire ? 0 : 1;
                PlayerInventory.WizardOils = 1;
            }
            else
            {
                TotalKills = Global.SessionProgressData.TotalKills;
                PlayerInventory.AddEssence(Global.SessionProgressData.Essence);
                CurrencyUI.SetSinTokenValue(Global.SessionProgressData.SinTokens);
                PlayerInventory.HealthPotions = Global.SessionProgressData.HealthPotions;
                PlayerInventory.WizardOils = Global.SessionProgressData.WizardOils;
            }
            
            // This runs before saved items are re-equipped below, so it only refills gear that is
            // already held at this point.
            RestoreAllEquipment();
            
            if (!Global.SessionProgressData.IsValid)
            {
                // A new run gets the starting weapon. A continued run rebuilds its gear from the
                // saved item list, matching each entry's BaseName against the spawnable loot or
                // weapon prefabs.
                PlayerWeaponController.PickUpStartingWeapon();
            }
            else
            {
                List<ItemSaveData> list = Global.SessionProgressData.ItemSaveDatum;
                bool equipedWeapon = false;
                
                foreach(ItemSaveData itemSaveData in list)
                {
                    switch(itemSaveData.ItemType)
                    {
                        case ItemSaveData.ItemSaveType.Equipment:

                            foreach(MazeSpawnableGameObject mazeSpawnableGameObject in LootController.SpawnableLoot)
                            {
                                if(mazeSpawnableGameObject.GetName() != itemSaveData.BaseName)
                                {
                                    continue;
                                }

                                // Each match is instantiated, given its saved data, set up and
                                // then equipped. The save data is assigned before SetUp so that
                                // setup can use it.
                                Equipment instantiated = Instantiate(mazeSpawnableGameObject.SpawnableTransform).GetComponent<Equipment>();
                                instantiated.ItemSaveData = itemSaveData;
                                instantiated.SetUp();

                                PlayerInventory.Equip(instantiated, false);
                            }

                            break;
                        case ItemSaveData.ItemSaveType.Weapon:
                            
                            foreach(MazeSpawnableGameObject mazeSpawnableGameObject in LootController.SpawnableWeapons)
                            {
                                if(mazeSpawnableGameObject.GetName() != itemSaveData.BaseName)
                                {
                                    continue;
                                }
                                
                                Transform spawned = Instantiate(mazeSpawnableGameObject.SpawnableTransform);
                                WeaponPickUp weaponPickUp = spawned.GetComponent<WeaponPickUp>();
                                weaponPickUp.ItemSaveData = itemSaveData;
                                weaponPickUp.SetUp();
                                
                                PlayerWeaponController.PickUpWeapon(spawned, false);
                                
                                equipedWeapon = true;
                            }
                            
                            break;
                        case ItemSaveData.ItemSaveType.None:
                            break;
                        default:
                            // An unrecognised saved item type throws, which stops the rest of the
                            // restore.
                            throw new ArgumentOutOfRangeException();
                    }
                }

                // When no saved weapon was picked up, the IK controller's active weapon is cleared
                // so the hands are not left holding one.
                if (!equipedWeapon)
                {
                    PlayerIKController.SetActiveWeapon(null);
                }
            }
            
            // Refreshes the slot and potion displays once the whole inventory is in place.
            EquipmentSlotUI.UpdateWeaponAndEquipmentSlots();
            PotionUI.UpdatePotionCount();
        }

        private void Update()
        {
            // These two ticks are what make FrameDelayAllowHitCancel and
            // FrameDelayAllowBlockCancel fire.
            delayedAllowBlockCancel.Update();
            delayedAllowHitCancel.Update();
            
            // Only counts once an oil has set the timer to 0. While it is at -1, no infusion is
            // running.
            if (weaponInfusionTimer > -1f)
            {
                weaponInfusionTimer += Time.deltaTime;
            }
            
            UpdateInvulnerability();
            
            // The Bloody Palm hand effect is re-evaluated every frame. It is on only when no
            // weapon is equipped and the perk is held.
            ActivateBloodyPalmHandEffects(!PlayerWeaponController.EquippedWeaponContainer.Equipped && HasPerkType(PerkDataEquip.EquipPerkType.BloodyPalm));
        }

        private void LateUpdate()
        {
            // Sent every frame, so the camera resumes moving as soon as the game is unpaused,
            // unless the player has died.
            CameraLook.RequestStopMovingCamera(GameSession.GamePaused || isDead);

            // While doNotUpdatePlayerMove is set, this class leaves movement activation alone for
            // other code to control.
            if (!doNotUpdatePlayerMove)
            {
                PlayerMovementController.Activate(!isDead && !GameSession.GamePaused);
            }
        }
        
        private void OnCollisionEnter(Collision other)
        {
            if (other.gameObject.layer != LayerUtility.ProjectileLayer) return;
            
            // Disables collision between this projectile's collider and the player collider for
            // good. Projectiles then pass through the player's body after first contact.
            Physics.IgnoreCollision(other.collider, playerCollider, true);
        }

        public static void SetDoNotUpdatePlayerMove(bool val)
        {
            if (Instance)
            {
                Instance.doNotUpdatePlayerMove = val;
            }
        }
        
        /// <summary>
        /// Counts down timed invincibility, then drives the health bar animator, the timer bar, the
        /// body tint and the effect object from the combined Invulnerable result.
        /// </summary>
        private void UpdateInvulnerability()
        {
            if (invincibilityTimer > 0)
            {
                invincibilityTimer -= Time.deltaTime;
            }
            
            if(Invulnerable)
            {
                bodyEmissionLerp.LerpTime = 0.25f;
                PlayerProgressBars.EnableHealthAnimator(true);

                if(invincibilityTimer > 0)
                {
                    // Shows remaining time as a fraction of the starting duration. Example:
                    // MakeInvincible(3) followed by 1.5 seconds gives 1.5 / 3 = 0.5.
                    // Invulnerability from other sources with no timer shows 0.
                    PlayerProgressBars.UpdateInvulnerabilityTimer(invincibilityTimer / invincibilityStartTimer);
                }
                else
                {
                    PlayerProgressBars.UpdateInvulnerabilityTimer(0);
                }

                // The tint is applied only when the effect object is not yet active, that is, on
                // the frame invulnerability begins. A lerp factor of 1 yields exactly the
                // high-combo colour.
                if (!invulnerabilityEffect.gameObject.activeInHierarchy)
                {
                    bodyEmissionLerp.SkinnedMeshRenderers[0].material.SetColor(OverrideColor,
                        Color.Lerp(initialMaterialColor, GlobalColorData.HighComboBodyColor, 1f));
                }

                invulnerabilityEffect.SetActive(true);

                return;
            }
            
            // Clearing the start time marks that no timed invincibility is running. Sending -1 to
            // the timer bar is distinct from the 0 sent while invulnerable without a timer.
            invincibilityStartTimer = -1f;
            PlayerProgressBars.EnableHealthAnimator(false);
            PlayerProgressBars.UpdateInvulnerabilityTimer(-1);

            // The colour is restored only on the frame invulnerability ends, while the effect is
            // still active. A lerp factor of 0 yields the initial colour.
            if (invulnerabilityEffect.gameObject.activeInHierarchy)
            {
                bodyEmissionLerp.SkinnedMeshRenderers[0].material.SetColor(OverrideColor,
                    Color.Lerp(initialMaterialColor, GlobalColorData.HighComboBodyColor, 0f));
            }
            
            invulnerabilityEffect.SetActive(false);
        }
        
        /// <summary>
        /// Only extends invincibility and never shortens it. Example: with 2 seconds left, a call
        /// with 1 is ignored, while a call with 3 restarts the timer and bar at 3.
        /// </summary>
        public static void MakeInvincible(float invincibilityTime)
        {
            if (Instance.invincibilityTimer < invincibilityTime)
            {
                Instance.invincibilityStartTimer = invincibilityTime;
                Instance.invincibilityTimer = invincibilityTime;
            }
        }

        public static void DrinkPotion(PlayerActionDrink.DrinkType drinkType)
        {
            if (Instance)
            {
                Instance.DoDrinkPotion(drinkType);
            }
        }

        /// <summary>
        /// Each drink type does nothing when its count is zero or below. Otherwise it consumes one,
        /// applies its effect, refreshes the UI and fails an active no-potions quest.
        /// </summary>
        private void DoDrinkPotion(PlayerActionDrink.DrinkType drinkType)
        {
            switch (drinkType)
            {
                case PlayerActionDrink.DrinkType.HealthFlask:
                    if (PlayerInventory.HealthPotions <= 0) break;
                    
                    PlayerInventory.HealthPotions--;

                    // The challenge buff multiplier is 1 when no orb supplies this buff, and the
                    // Martyr class halves it. Example: without a buff, a Martyr heals 0.33 * 0.5 =
                    // 0.165, passed to ReplenishHealth.
                    float boost = GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.HealthPotionHealBoost);
                    
                    if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Martyr)
                    {
                        boost *= 0.5f;
                    }
                    
                    PlayerHealth.ReplenishHealth(BasePotionRestore * boost);
                    PotionShrine.PlayPotionEffect(PotionShrine.PotionType.Red, false);
                    PotionUI.UpdatePotionCount();

                    if (UnlockState.VitalityInfusionUnlocked)
                    {
                        // With the Vitality Infusion unlock, a health flask also grants 3 seconds
                        // of invincibility through MakeInvincible, which leaves any longer
                        // remaining time untouched.
                        MakeInvincible(VitalityInfusionTime);
                    }
                    
                    // Drinking while the active quest objective forbids potions ends that quest
                    // unsuccessfully.
                    if (QuestController.ActiveQuestObjective == QuestObjectiveData.QuestObjectiveType.NoPotions)
                    {
                        QuestController.EndQuest(false);
                    }
                    break;
                
                case PlayerActionDrink.DrinkType.WizardOil:

                    if (PlayerInventory.WizardOils <= 0) break;
                    
                    PlayerInventory.WizardOils--;
                    
                    PotionShrine.PlayPotionEffect(PotionShrine.PotionType.Blue, false);
                    PotionUI.UpdatePotionCount();

                    float oilBoost = GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.WizardOilRestoreBoost);
                    
                    if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Martyr)
                    {
                        oilBoost *= 0.5f;
                    }
                    
                    // Durability is restored on every non-empty weapon container and on every
                    // inventory equipment, equipped or not. Example: total durability 50 with a
                    // multiplier of 1 restores floor(50 * 0.33) = 16.
                    foreach (WeaponContainer weaponContainer in PlayerWeaponController.AvailableWeaponContainers)
                    {
                        if(weaponContainer.IsEmpty) continue;

                        int restore = Mathf.FloorToInt(weaponContainer.WeaponPickUp.DurabilityStats.TotalDurability *
                                                       BasePotionRestore * oilBoost);
                        weaponContainer.WeaponPickUp.DurabilityStats.RestoreDurability(restore);
                    }

                    foreach (Equipment equipment in PlayerInventory.Equipment)
                    {
                        int restore = Mathf.FloorToInt(equipment.DurabilityStats.TotalDurability *
                                                       BasePotionRestore * oilBoost);
                        equipment.DurabilityStats.RestoreDurability(restore);
                    }

                    if (UnlockState.WeaponInfusionUnlocked)
                    {
                        // Restarting at 0 begins a fresh 10-second weapon infusion window even if
                        // one was already running.
                        weaponInfusionTimer = 0;
                    }

                    if (QuestController.ActiveQuestObjective == QuestObjectiveData.QuestObjectiveType.NoPotions)
                    {
                        QuestController.EndQuest(false);
                    }

                    break;
            }
        }

        /// <summary>
        /// Refills every held weapon and every inventory equipment by its full total durability,
        /// floored to an int. This is called during PostInitialize.
        /// </summary>
        public static void RestoreAllEquipment()
        {
            foreach (var weaponContainer in PlayerWeaponController.AvailableWeaponContainers)
            {
                if(weaponContainer.IsEmpty) continue;

                weaponContainer.WeaponPickUp.DurabilityStats.RestoreDurability(
                    Mathf.FloorToInt(weaponContainer.WeaponPickUp.DurabilityStats.TotalDurability));
            }

            foreach (var equipment in PlayerInventory.Equipment)
            {
                equipment.DurabilityStats.RestoreDurability(
                    Mathf.FloorToInt(equipment.DurabilityStats.TotalDurability));
            }
        }

        /// <summary>
        /// Rebuilds every equip perk level from scratch. Each perk starts at 0 if it is innate to
        /// the class or among the session's special perks, and at -1 otherwise. Bonuses from
        /// equipped equipment, then from weapons, are then added on top.
        /// </summary>
        public static void RefreshPerks()
        {
            foreach (PerkDataEquip.EquipPerkType equipPerkType in Enum.GetValues(typeof(PerkDataEquip.EquipPerkType)))
            {
                if (Global.PlayerClass.HasInnateEquipPerkType(equipPerkType) ||
                    Global.SessionProgressData.SpecialPerks.Contains(equipPerkType))
                {
                    PlayerStats.PerkLevels[equipPerkType] = 0;
                }
                else
                {
                    PlayerStats.PerkLevels[equipPerkType] = -1;
                }
            }
            
            //Equipment
            List<Equipment> equipmentCount = PlayerInventory.Equipment;
            for (int i = equipmentCount.Count - 1; i >= 0; i--)
            {
                Equipment equipment = equipmentCount[i];

                // Skips destroyed or unequipped entries, so only worn equipment contributes perk
                // bonuses.
                if (!equipment || !equipment.Equipped) continue;
                
                foreach (KeyValuePair<PerkDataEquip.EquipPerkType,int> keyValuePair in equipment.ItemStats.PerkBonuses)
                {
                    PlayerStats.PerkLevels[keyValuePair.Key] += keyValuePair.Value;
                }
            }
            
            // Checked after equipment bonuses are summed, so Power Infusion from armour counts. A
            // Power Infusion bonus on a weapon does not unlock the other weapons within this same
            // pass.
            bool powerInfusionValid = HasPerkType(PerkDataEquip.EquipPerkType.PowerInfusion);
            
            //Weapons
            List<WeaponContainer> weaponContainers = PlayerWeaponController.AvailableWeaponContainers;
            for (int i = weaponContainers.Count - 1; i >= 0; i--)
            {
                WeaponContainer weaponContainer = weaponContainers[i];

                if (weaponContainer == null || weaponContainer.IsEmpty) continue;
                
                // Without Power Infusion, only the equipped weapon adds its bonuses. With it,
                // every non-empty weapon container does.
                if (!powerInfusionValid && !weaponContainer.Equipped) continue;
                
                foreach (KeyValuePair<PerkDataEquip.EquipPerkType,int> keyValuePair in weaponContainer.WeaponPickUp.ItemStats.PerkBonuses)
                {
                    PlayerStats.PerkLevels[keyValuePair.Key] += keyValuePair.Value;
                }
            }
        }

        /// <summary>
        /// Returns the first held orb of the requested challenge type, purged or not, or null if
        /// none matches.
        /// </summary>
        public static ChallengeOrbData GetChallengeOrbData(ChallengeOrbData.ChallengeType challengeType)
        {
            foreach (ChallengeOrbPickUpData challengeOrbPickUpData in PlayerStats.ChallengeOrbPickUpDatum)
            {
                if (challengeOrbPickUpData.ChallengeOrbData.MyChallengeType == challengeType)
                {
                    return challengeOrbPickUpData.ChallengeOrbData;
                }
            }

            return null;
        }
    
        /// <summary>
        /// Sums item level bonuses over every picked-up orb, including purged ones. The result is 0
        /// when no orbs are held.
        /// </summary>
        public static int GetChallengeOrbItemLevelTotalBonus()
        {
            int count = 0;
            
            foreach (ChallengeOrbPickUpData challengeOrbPickUpData in PlayerStats.ChallengeOrbPickUpDatum)
            {
                count += challengeOrbPickUpData.ChallengeOrbData.ItemLevelBonus;
            }
            
            return count;
        }

        /// <summary>
        /// Unlike the other orb helpers, this one tolerates PlayerStats not existing yet. It
        /// returns false in that case, and it ignores purged orbs.
        /// </summary>
        public static bool HasChallengeOrb(ChallengeOrbData.ChallengeType challengeType)
        {
            if (PlayerStats == null)
            {
                return false;
            }
            
            foreach (ChallengeOrbPickUpData challengeOrbPickUpData in PlayerStats.ChallengeOrbPickUpDatum)
            {
                if (!challengeOrbPickUpData.ChallengePurged &&
                    challengeOrbPickUpData.ChallengeOrbData.MyChallengeType == challengeType)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns the buff amount of the first orb carrying this buff, or 0 if none does.
        /// </summary>
        public static int GetChallengeBuffAmount(ChallengeBuffData.ChallengeBuff challengeBuff)
        {
            foreach (ChallengeOrbPickUpData challengeOrbPickUpData in PlayerStats.ChallengeOrbPickUpDatum)
            {
                if (challengeOrbPickUpData.ChallengeBuffData.MyChallengeBuff == challengeBuff)
                {
                    return challengeOrbPickUpData.BuffAmount;
                }
            }

            return 0;
        }
        
        /// <summary>
        /// Converts the first matching orb's buff amount with
        /// MathFormulas.AdditivePercentMultiplier. It returns 1 when no orb matches, so callers can
        /// multiply by the result unconditionally.
        /// </summary>
        public static float GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff challengeBuff)
        {
            foreach (ChallengeOrbPickUpData challengeOrbPickUpData in PlayerStats.ChallengeOrbPickUpDatum)
            {
                if (challengeOrbPickUpData.ChallengeBuffData.MyChallengeBuff == challengeBuff)
                {
                    return MathFormulas.AdditivePercentMultiplier(challengeOrbPickUpData.BuffAmount);
                }
            }

            return 1f;
        }

        public static void EnableLight(bool enable)
        {
            Instance.playerLightParent.gameObject.SetActive(enable);
        }
        
        /// <summary>
        /// Records the current time only when the Perfectionist permanent perk is held. That starts
        /// the window read by PerfectionistBuffActive.
        /// </summary>
        public static void TriggerPerfectionist()
        {
            if (!Instance) return;
            
            if (HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.Perfectionist))
            {
                Instance.perfectionistTimestamp = Time.time;
            }
        }
        
        /// <summary>
        /// Returns 0 without applying damage when no player exists. Otherwise it forwards the
        /// receiver's result.
        /// </summary>
        public static int TakeDamage(HitDetection.HitData hitData)
        {
            if (!Instance) return 0;

            return Instance.playerHitReceiver.TakeDamage(hitData);
        }
        
        private void OnDeath(string causeOfDeath)
        {
            // Makes death handling run once even if the death event is raised again.
            if (isDead) return;

            if (string.IsNullOrEmpty(causeOfDeath))
            {
                causeOfDeath = "Unknown Horror";
            }
            
            isDead = true;

            // Stops this component's coroutines and its owned delayed actions before disabling it.
            // The death camera coroutine is started afterwards on CoroutineRunner, so these steps
            // do not cancel it.
            StopAllCoroutines();
            DelayedActionController.StopOwnerActions(this);

            SpecialAbility.Deactivate(false);

            enabled = false;
            
            SoundBridge.Hooks.GruntDeathSfx.Play(transform);

            CameraLook.RequestStopMovingCamera(true);
            
            PlayerActionController.CancelAction();
            PlayerActionController.SetEnabled(false);
            
            PlayerIKController.ShowHandSockets(false);
            
            PlayerRaycast.SetEnabled(false);
            
            PlayerMovementController.Activate(false);

            ActivatePlayerVisibleObjects(false);

            EnableLight(false);

            // Clearing the tag means lookups by the player's tag no longer match this object.
            transform.tag = "Untagged";

            bool usedSinToken = false;
            
            int sinTokens = Global.SessionProgressData.SinTokens;
            // A held sin token is spent by writing the decremented count into the current slot of
            // a freshly loaded save file and saving it. The death animation then reloads game data
            // and loads the graveyard scene instead of showing game over.
            if (sinTokens > 0)
            {
                sinTokens--;
                
                CurrencyUI.SetSinTokenValue(sinTokens);

                GameSaveData gameSaveData = SaveLoadFile.Load();
                
                gameSaveData.Initialize();

                gameSaveData.AllSessionProgressData[Global.SessionSaveSlotIndex].SinTokens = sinTokens;
                    
                SaveLoadFile.Save(gameSaveData);
                
                usedSinToken = true;
            }
            else
            {
                // With no tokens left, the game over screen starts immediately while the camera
                // drop still plays.
                StartGameOver(causeOfDeath, false);
            }
            
            CoroutineRunner.Start(DeathAnimation(usedSinToken));
        }
        
        /// <summary>
        /// Over half a second, lowers the camera from its starting position toward 0.05 above the
        /// bottom of the player collider. It re-reads the camera's x and z each frame. Vector3.Lerp
        /// clamps the factor, so a last frame past 0.5 seconds lands exactly on the end point.
        /// </summary>
        private static IEnumerator DeathAnimation(bool usedSinToken)
        {
            Transform playerCamTransform = PlayerCam.transform;
            Vector3 startPos = playerCamTransform.position;

            float currentTime = 0f;

            while (currentTime < 0.5f)
            {
                currentTime += Time.deltaTime;
                
                Vector3 endPos = new Vector3(PlayerCam.transform.position.x, PlayerCollider.bounds.min.y + 0.05f, PlayerCam.transform.position.z);
                
                PlayerCam.transform.position = Vector3.Lerp(startPos, endPos, currentTime / 0.5f);

                yield return null;
            }

            // Only the sin token path continues past the animation. The game over path already
            // started in OnDeath.
            if (usedSinToken)
            {
                Global.LoadGameData();
                
                SceneLogic.GraveyardLoadWrapper.Load();
            }
        }
        
        public static void EnableCams(bool enable)
        {
            if (!Exists) return;
            
            foreach (Camera camera in Instance.allCameras)
            {
                camera.enabled = enable;
            }
        }
        
        public static void SetCamFoV(float fov)
        {
            if (!Exists) return;
            
            foreach (Camera camera in Instance.fovCameras)
            {
                camera.fieldOfView = fov;
            }
        }
        
        public static float GetCamFoV()
        {
            // Falls back to 90 when there is no player or no FOV cameras. Otherwise the first FOV
            // camera stands for all of them, since SetCamFoV writes the same value to each.
            if (!Exists || Instance.fovCameras.Length < 1) return 90f;

            return Instance.fovCameras[0].fieldOfView;
        }
        
        /// <summary>
        /// Replaces the point's height with the camera's own. The point counts as visible only when
        /// its viewport x and y lie strictly inside 0 to 1 and it is in front of the camera (z
        /// above 0). Example: viewport (0.5, 0.5, 10) is visible, while x of 1.2 or z of -3 is not.
        /// </summary>
        public static bool VisibleToCamera(Vector3 pos)
        {
            if (!Exists) return false;
            
            //ignore heights a bit
            Vector3 playerPosition = new Vector3(pos.x, PlayerCam.transform.position.y, pos.z);
            
            Vector3 viewportPoint = PlayerCam.WorldToViewportPoint(playerPosition);
            return Range(viewportPoint.x) && Range(viewportPoint.y) && viewportPoint.z > 0;
            
            bool Range(float val) => val > 0.0f && val < 1.0f;
        }

        public static void StartGameOver(string causeOfDeath, bool victory = false)
        {
            if (Instance)
            {
                Instance.DoStartGameOver(causeOfDeath, victory);
            }
        }

        private void DoStartGameOver(string causeOfDeath, bool victory = false)
        {
            LevelProgressKey key = GameSession.CurrentLevelProgressKey;
            // Level progress is only saved for a level with a real key type. Victory records
            // VisitedCompleted, anything else VisitedNotCompleted.
            if (key != null && key.LevelType != LevelProgressKey.AreaLevelType.None)
            {
                ProgressState progressState = victory ? ProgressState.VisitedCompleted : ProgressState.VisitedNotCompleted;
                
                Global.SaveLevelProgress(key.name, progressState);
            }
            
            // The game over screen receives session time, cause of death, total kills and the
            // level key, even when the key was not eligible for saving progress.
            GameOverUI.Activate(new DeathStats
            {
                TimeElapsed = GameSession.SessionTimeElapsed,
                KilledBy = causeOfDeath,
                Kills = TotalKills,
                LevelProgressKey = key
            },victory);
        }
        
        
        public static void ActivatePlayerVisibleObjects(bool activate)
        {
            if (Instance)
            {
                Instance.DoActivatePlayerVisibleObjects(activate);
            }
        }

        /// <summary>
        /// Toggles every listed object. Reactivation also resets the action animator, so it does
        /// not resume from the state it had when hidden.
        /// </summary>
        private void DoActivatePlayerVisibleObjects(bool activate)
        {
            foreach (GameObject playerVisibleObject in playerVisibleObjects)
            {
                playerVisibleObject.SetActive(activate);
            }

            if (activate)
            {
                PlayerActionController.ResetAnimator();
            }
        }

        /// <summary>
        /// Gathers equipped equipment and every non-empty weapon, equipped or not, then breaks one
        /// at random. Random.Range with int bounds excludes the upper bound. Example: two armour
        /// pieces and one weapon give each a one-in-three chance. Nothing happens when the list is
        /// empty.
        /// </summary>
        public static void BreakArmorOrWeapon()
        {
            List<DurabilityStats> toBreak = new List<DurabilityStats>();
            
            for (int i = PlayerInventory.Equipment.Count - 1; i >= 0; i--)
            {
                Equipment equipment = PlayerInventory.Equipment[i];
                if (equipment.Equipped)
                {
                    toBreak.Add(equipment.DurabilityStats);
                }
            }

            for (int i = PlayerWeaponController.AvailableWeaponContainers.Count -1; i >= 0; i--)
            {
                WeaponContainer weaponContainer = PlayerWeaponController.AvailableWeaponContainers[i];
                if (!weaponContainer.IsEmpty)
                {
                    toBreak.Add(weaponContainer.WeaponPickUp.DurabilityStats);
                }
            }

            if (toBreak.Count > 0)
            {
                toBreak[Random.Range(0, toBreak.Count)].Break();
            }
        }

        /// <summary>
        /// Breaks every inventory equipment without checking whether it is equipped, along with
        /// every non-empty weapon.
        /// </summary>
        public static void BreakAllEquipment()
        {
            for (int i = PlayerInventory.Equipment.Count - 1; i >= 0; i--)
            {
                Equipment equipment = PlayerInventory.Equipment[i];
                equipment.DurabilityStats.Break();
            }

            for (int i = PlayerWeaponController.AvailableWeaponContainers.Count -1; i >= 0; i--)
            {
                WeaponContainer weaponContainer = PlayerWeaponController.AvailableWeaponContainers[i];
                if (!weaponContainer.IsEmpty)
                {
                    weaponContainer.WeaponPickUp.DurabilityStats.Break();
                }
            }
        }

        /// <summary>
        /// Applies one durability hit to each inventory equipment and each non-empty weapon, with a
        /// separate multiplier for armour and for weapons.
        /// </summary>
        public static void DamageAllEquipment(float equipmentMultiplier, float weaponMultiplier)
        {
            for (int i = PlayerInventory.Equipment.Count - 1; i >= 0; i--)
            {
                Equipment equipment = PlayerInventory.Equipment[i];
                equipment.DurabilityStats.TakeDamageHit(equipmentMultiplier, true);
            }

            for (int i = PlayerWeaponController.AvailableWeaponContainers.Count -1; i >= 0; i--)
            {
                WeaponContainer weaponContainer = PlayerWeaponController.AvailableWeaponContainers[i];
                if (!weaponContainer.IsEmpty)
                {
                    weaponContainer.WeaponPickUp.DurabilityStats.TakeDamageHit(weaponMultiplier, true);
                }
            }
        }

        public static void ActivateWeaponInfusionHandEffects(bool activate)
        {
            if (Instance)
            {
                Instance.DoActivateWeaponInfusionHandEffects(activate);
            }
        }
        
        /// <summary>
        /// Activation turns the particle object on before playing it with children. Deactivation
        /// only stops emission and leaves the object active, so live particles can finish.
        /// </summary>
        private void DoActivateWeaponInfusionHandEffects(bool activate)
        {
            foreach (ParticleSystem particleSystem in weaponInfusionHandParticles)
            {
                if (activate)
                {
                    particleSystem.gameObject.SetActive(true);
                    particleSystem.Play(true);
                }
                else
                {
                    particleSystem.Stop(true);
                }
            }
        }

        public static void ActivateBloodyPalmHandEffects(bool activate)
        {
            if (Instance)
            {
                Instance.DoActivateBloodyPalmHandEffects(activate);
            }
        }
        
        /// <summary>
        /// Called from Update every frame with the Bloody Palm condition. Like the infusion effect,
        /// it stops emission without deactivating the object.
        /// </summary>
        private void DoActivateBloodyPalmHandEffects(bool activate)
        {
            foreach (ParticleSystem particleSystem in bloodyPalmHandParticles)
            {
                if (activate)
                {
                    particleSystem.gameObject.SetActive(true);
                    particleSystem.Play(true);
                }
                else
                {
                    particleSystem.Stop(true);
                }
            }
        }

        /// <summary>
        /// Every pickup plays the essence sound and screen effect. Health and mana amounts feed the
        /// potion fill meters, essence adds directly to the inventory, and a sinful offering
        /// ignores the amount and applies a stat boost. An unknown type throws.
        /// </summary>
        public static void EatFood(int healAmount, ResourceType resourceType)
        {
            SoundBridge.Hooks.EssencePickUpSfx.Play(Transform.position);
            UI.ScreenFXPlayer.PlayEssenceFX(resourceType);

            switch (resourceType)
            {
                case ResourceType.Health:
                    PotionUI.UpdateHealthPotionFill(healAmount);
                    break;
                case ResourceType.Mana:
                    PotionUI.UpdateWizardOilFill(healAmount);
                    break;
                case ResourceType.Essence:
                    PlayerInventory.AddEssence(healAmount);
                    break;
                case ResourceType.SinfulOffering:
                    StatUpgrade.ApplyStatBoostWithEffects();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(resourceType), resourceType, null);
            }
        }

        public static void ActivateRoomCulling(bool activate, bool updateState)
        {
            if (Instance)
            {
                Instance.adaptableAdjacentRoomCulling.Activate(activate, updateState);
            }
        }

        public static void AddToRoomCulling(GameObject gameObject)
        {
            if (Instance)
            {
                Instance.adaptableAdjacentRoomCulling.AddToRoomCulling(gameObject);
            }
        }

        public static void RemoveFromRoomCulling(GameObject gameObject)
        {
            if (Instance)
            {
                Instance.adaptableAdjacentRoomCulling.RemoveFromRoomCulling(gameObject);
            }
        }

        /// <summary>
        /// False for a null tile, for a missing player, or while the culling system is not yet
        /// ready. Otherwise culling decides visibility.
        /// </summary>
        public static bool IsTileVisible(Tile tile)
        {
            if (!tile) return false;
            return Instance && Instance.adaptableAdjacentRoomCulling.Ready && Instance.adaptableAdjacentRoomCulling.IsTileVisible(tile);
        }

        /// <summary>
        /// These return null when there is no player, so callers must handle a missing tile.
        /// </summary>
        public static Tile GetPlayerTile()
        {
            return Instance ? Instance.adaptableAdjacentRoomCulling.PlayerTile : null;
        }
        
        public static Tile GetLastPlayerTileEntered()
        {
            return Instance ? Instance.adaptableAdjacentRoomCulling.LastPlayerTileEntered : null;
        }
    }
}
