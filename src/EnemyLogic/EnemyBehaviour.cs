/*
 * Runs one enemy's combat logic. Awake builds a state controller, a movement controller and a
 * line-of-sight helper. Start scales health, speed and aggro from elite status, difficulty and the
 * player's challenge orbs. The public Request methods store movement, rotation and attack requests
 * in fields, and LateUpdate hands them to the controllers once per frame. Hit, death and body-part
 * events from the hit receiver write timestamps, which the Stunned, InKnockback and HitByPlayer
 * properties compare with Time.time. Initialize has to run after Awake, because it scales from the
 * captured initial scale, and before Start, because Start reads isElite and initialHealthScale.
 */
using System;
using BehaviorDesigner.Runtime;
using ChallengeOrbs;
using PlayerLogic;
using Quests;
using StatusLogic;
using UI;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using Random = UnityEngine.Random;
using Utility.Attribute;

namespace EnemyLogic
{
    [StartDisabled]
    public class EnemyBehaviour : MonoBehaviour
    {
        [GetComponent]
        [SerializeField]
        private NavMeshAgent navMeshAgent;
        [SerializeField]
        [GetComponent]
        private BehaviorTree behaviorTree;
        [SerializeField]
        [GetComponent(SearchMode.Children)]
        private Animator animator;
        [SerializeField]
        [GetComponent(SearchMode.Children)]
        private TargetReceiver targetReceiver;
        [SerializeField]
        [GetComponent]
        private EnemyHitReceiver enemyHitReceiver;
        [SerializeField]
        [GetComponent]
        private StatusReceiverSlow statusReceiverSlow;

        [SerializeField] 
        [GetComponent(SearchMode.Children)] 
        private AttackWarning attackWarning;

        /// <summary>
        /// Passed to the attribute controller and used as the prefab for minions spawned when a
        /// limb is severed. The delimbed-spawn orb is skipped while it is unassigned.
        /// </summary>
        [SerializeField]
        private Data.EnemyPrefabReference prefabReference;
        [SerializeField]
        private SfxGroup alertSfx;
        [SerializeField]
        private Attributes.EnemyAttributeData attributeData;
        [SerializeField]
        private MaterialChanger[] materialChangers;
        [SerializeField]
        private HitDetection.HitboxActivator[] hitboxActivators;
        [SerializeField]
        private AnimationOption[] hitOptions;
        /// <summary>
        /// These are weighted choices. ReadyAttackOption picks one at random, and
        /// HasAnyAttackOption treats only a weight above zero as usable.
        /// </summary>
        [SerializeField]
        private Data.AttackOption[] attackOptions;
        [SerializeField]
        private Data.AnimSpeedMultipliers animSpeedMultipliers;
        [SerializeField]
        private Data.GuardData guardData;
        [SerializeField]
        private Data.LootData lootData;
        [SerializeField]
        private EnemyType enemyType;

        /// <summary>
        /// Start multiplies this by the health scale and floors the result.
        /// </summary>
        [SerializeField]
        private int baseHealth = 100;
        /// <summary>
        /// Multiplied by a hit's Stun value to give the stun length.
        /// </summary>
        [SerializeField]
        private float baseStunDuration = 1f;
        [SerializeField]
        private float baseSpeed = 1f;
        /// <summary>
        /// Start doubles it under the AggressiveEnemies orb, and GetAggroRadius multiplies it by
        /// the scale factor.
        /// </summary>
        [SerializeField]
        private float aggroRadius = 1f;

        /// <summary>
        /// True while a running move is requested. Any change of this value resets poise, and a
        /// hitbox activation clears it. OnHitReceived reads it to decide whether a full stun still
        /// plays only on the upper body.
        /// </summary>
        private bool hasRunPoise;
        /// <summary>
        /// Cumulative product of every Scale call. It applies to the transform, the aggro radius
        /// and, clamped to at most 1, the attack range.
        /// </summary>
        private float scaleFactor = 1f;
        private float initialHealthScale = 1f;
        private float moveSpeedMultiplier = 1f;
        private float actionSpeedMultiplier = 1f;
        /// <summary>
        /// Each timestamp below records the Time.time of an event, and the properties further down
        /// compare the elapsed time against a window.
        /// </summary>
        private float stunDuration;
        private float stunTimestamp;
        private float playAlertTimestamp;
        private float knockbackTimestamp;
        private float setAttackTimestamp;
        private float hitByPlayerTimestamp;
        private float hitByTrapTimestamp;
        private const float BaseKnockbackDuration = 0.33f;
        /// <summary>
        /// Outside an attack, the current attack option is re-rolled once this many seconds have
        /// passed.
        /// </summary>
        private const float SetAttackInterval = 1f;

        public Vector3 KnockbackVector { get; private set; }
        public Transform Target { get; private set; }
        public Data.AttackOption CurrentAttackOption { get; private set; }
        public bool InPursuit { get; private set; }
        public bool AttackRequested { get; private set; }
        public bool HasBerserk { get; private set; }
        public bool IsAggressive { get; private set; }
        public CullingType CullingType { get; set; }
            
        public bool Headless => enemyHitReceiver.Headless;
        /// <summary>
        /// True for five seconds after the last hit from the player.
        /// </summary>
        public bool HitByPlayer => Time.time - hitByPlayerTimestamp < 5f;
        public bool Stunned => Time.time - stunTimestamp < stunDuration;
        /// <summary>
        /// Also true for as long as the player holds the Vortex perk and is in a whirlwind, whether
        /// or not this enemy was hit.
        /// </summary>
        public bool InKnockback => Time.time - knockbackTimestamp < BaseKnockbackDuration || PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.Vortex) && PlayerActionLogic.PlayerActionController.InWhirlwind;
        public bool IsBlocking => guardData.IsBlocking;
        public bool IsDead => enemyHitReceiver.IsDead;
        public EnemyType EnemyType => enemyType;

        private LineOfSight lineOfSight;
        private EnemyStateController stateController;
        private EnemyMovementController movementController;
        private EnemyAttributeController attributeController;
        private Data.MoveRequest moveRequest;
        private Data.RotationRequest rotationRequest;
        private Vector3 initialScale;
        /// <summary>
        /// Set by Initialize, then passed by ref to the attribute controller, which can change it
        /// before Start reads it.
        /// </summary>
        private bool isElite;

        /// <summary>
        /// Runs in the editor. It forces the animator settings and refills both arrays, and the
        /// material changers also include inactive children.
        /// </summary>
        private void OnValidate()
        {
            if (animator)
            {
                animator.applyRootMotion = false;
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
            
            hitboxActivators = GetComponentsInChildren<HitDetection.HitboxActivator>();
            materialChangers = GetComponentsInChildren<MaterialChanger>(true);
        }

        private void Awake()
        {
            // Captured before any Scale call, because Scale always multiplies from this value
            // rather than from the current scale.
            initialScale = transform.localScale;

            // The two callbacks let the state controller report base and upper state changes back
            // to this class.
            stateController = new EnemyStateController(this, animator, animSpeedMultipliers, hitOptions, attackOptions,
                OnSetBaseState, OnSetUpperState);
            movementController = new EnemyMovementController(this, navMeshAgent);
            lineOfSight = new LineOfSight(transform);
            statusReceiverSlow.ReceiveFromChildren = true;
            
            // Subscribes to player appearance and removal, which set the target and toggle this
            // component. OnDestroy undoes this.
            InstanceTracker<EnemyBehaviour>.AddInstance(this);
            InstanceTracker<PlayerLogic.Player>.RegisterListener(OnPlayerAdded, OnPlayerRemoved);
        }

        private void OnDestroy()
        {
            // Uses a null check because the attribute controller only exists once Start has run.
            attributeController?.RemoveEliteEnemy();
            
            InstanceTracker<EnemyBehaviour>.RemoveInstance(this);
            InstanceTracker<PlayerLogic.Player>.UnregisterListener(OnPlayerAdded, OnPlayerRemoved);
        }

        private void Start()
        {
            // Built here rather than in Awake so that an isElite set by Initialize is seen. The
            // ref argument can change isElite before it is read below.
            attributeController = new EnemyAttributeController(this, prefabReference, enemyHitReceiver, attributeData, materialChangers, ref isElite);

            // An elite non-boss gets 4x health, an elite boss 2x, everyone else 1x. For example,
            // baseHealth 100 with health scale 1 on a normal elite and a global multiplier of 1.5
            // gives FloorToInt(100 × 4 × 1.5) = 600.
            float scaleMultiplier = isElite
                ? enemyType == EnemyType.Boss ? 2f : 4f
                : 1f;
            float healthScale = initialHealthScale * scaleMultiplier * MathFormulas.EnemyHealthMultiplier;
            int scaledMaxHealth = Mathf.FloorToInt(baseHealth * healthScale);
            // Only elites pass a hit colour.
            enemyHitReceiver.Initialize(scaledMaxHealth, guardData, isElite ? attributeData.HitColorData : null);
            // The first predicate holds while an attack is requested, the enemy cannot be stunned
            // and it is not facing the target. The second holds for Pursuers or when the shield
            // attribute is present.
            guardData.Initialize(() => AttackRequested && !CanBeStunned() && !IsFacingTarget(),
                () => enemyType == EnemyType.Pursuer || attributeController.HasShieldAttribute());
            
            // The warning condition needs the target within 1.5× attack range, a current option
            // with positive weight and no freeze.
            attackWarning.Initialize(() => InAttackRange(1.5f) && CurrentAttackOption.Weight > 0f && !enemyHitReceiver.IsFrozen,
                () => enemyHitReceiver.WarningFlash());
            // Tags each hitbox with this enemy's name as an enemy source, applies the global
            // damage multiplier and subscribes to its activation and collision events.
            foreach (HitDetection.HitboxActivator hitboxActivator in hitboxActivators)
            {
                hitboxActivator.SetHitSource(HitDetection.HitSource.Enemy, name);
                hitboxActivator.DamageMultiplier = MathFormulas.EnemyDamageMultiplier;
                hitboxActivator.HitboxActivationEvent += OnHitboxActivation;
                hitboxActivator.HitboxCollisionEvent += OnHitboxCollision;
            }

            // Picks an option now so that CurrentAttackOption is set before the warning predicate
            // or GetAttackRange read it.
            ReadyAttackOption();
            
            if (enemyType == EnemyType.Pursuer)
            {
                CullingType = CullingType.None;
            }

            // Movement speed always scales with the number of areas completed. Action speed scales
            // only in hard mode, using the half-level curve.
            moveSpeedMultiplier *= MathFormulas.StandardLevelMultiplier(GameSession.AreasCompleted);
            if (Global.HardMode)
            {
                actionSpeedMultiplier *= MathFormulas.HalfLevelMultiplier(GameSession.AreasCompleted);
            }

            // The FasterEnemies orb multiplies move and action speed by the same factor.
            if (Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.FasterEnemies))
            {
                float faster = MathFormulas.AdditivePercentMultiplier(
                    Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.FasterEnemies).Value);
                moveSpeedMultiplier *= faster;
                actionSpeedMultiplier *= faster;
            }
            
            // Besides the doubled radius, IsAggressive lets CanPursue skip the line-of-sight
            // check.
            if (Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.AggressiveEnemies))
            {
                IsAggressive = true;
                aggroRadius *= 2f;
            }
        }

        /// <summary>
        /// OnEnable and OnDisable are paired: dependencies and hit receiver events are switched on
        /// and off together.
        /// </summary>
        private void OnEnable()
        {
            PlayAlertSfx();
            EnableDependencies(true);

            enemyHitReceiver.HitReceivedEvent += OnHitReceived;
            enemyHitReceiver.DeathEvent += OnDeath;
            enemyHitReceiver.BodyPartSeveredEvent += OnBodyPartSevered;
        }
        
        private void OnDisable()
        {
            EnableDependencies(false);
            // Removes the blind-spot marker so it does not stay on screen while this enemy is
            // disabled.
            DirectionalIndicatorUI.RemoveBlindSpotIndicator(this);
            
            enemyHitReceiver.HitReceivedEvent -= OnHitReceived;
            enemyHitReceiver.DeathEvent -= OnDeath;
            enemyHitReceiver.BodyPartSeveredEvent -= OnBodyPartSevered;
        }
        
        private void Update()
        {
            // Disabling here also runs OnDisable, which turns off the animator, behaviour tree and
            // agent.
            if (Player.IsDead)
            {
                enabled = false;
                return;
            }

            bool inAttackState = InAttackState();
            // The condition groups as (interval elapsed and not attacking) or attack completed. A
            // finished attack therefore re-rolls at once, while a running attack never re-rolls on
            // the timer.
            if (Time.time - setAttackTimestamp > SetAttackInterval && !inAttackState || AttackCompleted())
            {
                ReadyAttackOption();
            }
            
            // Skipped during attacks. OnSetUpperState refreshes it when the Attack state begins.
            if (!inAttackState)
            {
                SetRunPoise();
            }

            // Shows a blind-spot indicator when the enemy is within 1 unit, has line of sight and
            // is off camera. With no target the distance is -1, which passes the distance test and
            // leaves the decision to the line-of-sight check.
            if (GetDistanceToTarget() < 1f && lineOfSight.HasLineOfSight(Target) && !Player.VisibleToCamera(transform.position)) 
            {
                DirectionalIndicatorUI.AddBlindSpotIndicator(this, transform.position);
            }
            else
            {
                DirectionalIndicatorUI.RemoveBlindSpotIndicator(this);
            }
        }

        private void LateUpdate()
        {
            // A frozen enemy gets 0. Otherwise the slow factor is multiplied by the action
            // multiplier, so slow 0.5 with a multiplier of 1.2 gives 0.6.
            float actionSpeed = enemyHitReceiver.IsFrozen ? 0f : statusReceiverSlow.SlowActionFactor;
            actionSpeed *= actionSpeedMultiplier;
            // The state controller updates before the movement controller. The movement controller
            // takes both requests by ref, so it can change the stored requests after the state
            // controller has read this frame's move request.
            stateController.Update(moveRequest, AttackRequested, actionSpeed);
            movementController.Update(ref moveRequest, ref rotationRequest);
            attributeController.Update();
        }
        
        /// <summary>
        /// The type override is applied only when a value is given. Scale is cumulative, so calling
        /// this twice compounds the transform scale.
        /// </summary>
        public void Initialize(EnemyType? overrideEnemyType = null, bool elite = false, float healthScale = 1f, float transformScale = 1f)
        {
            if (overrideEnemyType.HasValue)
            {
                enemyType = overrideEnemyType.Value;
            }
            
            isElite = elite;

            initialHealthScale = healthScale;
            Scale(transformScale);
        }
        
        /// <summary>
        /// Resets poise whenever run-poise starts or stops, then stores the new value for the next
        /// comparison.
        /// </summary>
        private void SetRunPoise()
        {
            bool runPoise = moveRequest.MoveRequested && moveRequest.Run;
            if (runPoise != hasRunPoise)
            {
                enemyHitReceiver.ResetPoise();
            }
            hasRunPoise = runPoise;
        }

        /// <summary>
        /// Stores the request for LateUpdate and reports whether the movement controller accepted
        /// it.
        /// </summary>
        public bool RequestMovement(Vector3? target, bool run = false, bool updateRotation = false)
        {
            moveRequest = movementController.Move(target, run, updateRotation);
            return moveRequest.MoveRequested;
        }

        public bool RequestRotation(Vector3? lookTarget, float baseRotationSpeed = -1f)
        {
            rotationRequest = movementController.Rotate(lookTarget, baseRotationSpeed);
            return rotationRequest.RotationRequested;
        }

        /// <summary>
        /// Forced to false when no attack option has positive weight, so an enemy without attacks
        /// never reports a request.
        /// </summary>
        public void RequestAttack(bool requestAttack)
        {
            if (!HasAnyAttackOption())
            {
                requestAttack = false;
            }

            AttackRequested = requestAttack;
        }

        public void SetInPursuit(bool inPursuit)
        {
            InPursuit = inPursuit;
        }

        public void PlayAlertSfx()
        {
            // Throttled to once per 0.5 s, and silent when the enemy is headless or frozen.
            if (Time.time - playAlertTimestamp < 0.5f || Headless || enemyHitReceiver.IsFrozen) return;
            
            alertSfx.Play(GetHeadPosition(), transform);
            playAlertTimestamp = Time.time;
        }

        #region Animation

        private void OnSetBaseState(EnemyState state)
        {
            
        }
        
        /// <summary>
        /// Every upper state change turns off the warning and all hitboxes. Entering Attack also
        /// refreshes run-poise and plays the alert.
        /// </summary>
        private void OnSetUpperState(EnemyState state)
        {
            attackWarning.enabled = false;
            foreach (HitDetection.HitboxActivator hitboxActivator in hitboxActivators)
            {
                hitboxActivator.enabled = false;
            }
            
            if (state == EnemyState.Attack)
            {
                SetRunPoise();
                PlayAlertSfx();
            }
        }

        #endregion
        
        #region Enemy Actions

        private void OnHitReceived(HitDetection.HitData hitData)
        {
            // Each source updates only its own timestamp. A trap hit within five seconds of a
            // player hit also fires the Trapper proc.
            switch (hitData.Source)
            {
                case HitDetection.HitSource.Player:
                    hitByPlayerTimestamp = Time.time;
                    break;
                case HitDetection.HitSource.Trap:
                    hitByTrapTimestamp = Time.time;
                    if (HitByPlayer && Player.HasPerkType(PerkDataEquip.EquipPerkType.Trapper))
                    {
                        ProcController.TrapperProc(transform.position);
                    }
                    break;
            }

            // An instant kill works only on non-boss, non-elite enemies whose guard is not
            // invulnerable. The method returns early, so no stun or knockback follows.
            if (hitData.InstantKill && enemyType != EnemyType.Boss && !isElite && !guardData.IsInvulnerable())
            {
                Die();
                return;
            }
            
            // When the guard is invulnerable, knockback is zeroed so the knockback step below does
            // nothing. Otherwise the enemy enters Block, unless it is already blocking.
            if (hitData.Blocked)
            {
                if (guardData.IsInvulnerable())
                {
                    hitData.Knockback = 0f;
                }
                else if (!stateController.InBlockState())
                {
                    stateController.SetSyncedState(EnemyState.Block, 0f);
                }
            }
            else if (hitData.Stun > 0f && CanBeStunned())
            {
                // The stun length is baseStunDuration × Stun, so 1 s × 0.5 gives a 0.5 s stun.
                stunTimestamp = Time.time;
                stunDuration = baseStunDuration * hitData.Stun;
                // Uses a 0.2 override time when the hit interrupts a block, and 0 otherwise.
                float overrideTime = stateController.InBlockState() ? 0.2f : 0f;
                // A partial stun, or a hit taken while running, plays Hit on the upper body only.
                // A full stun plays it on the whole body.
                if (hitData.Stun < 1f || hasRunPoise)
                {
                    stateController.SetUpperState(EnemyState.Hit, overrideTime);
                }
                else
                {
                    stateController.SetSyncedState(EnemyState.Hit, overrideTime);
                }
            }

            // Only knockback above 1 counts. The vector is quartered, so knockback 4 along a unit
            // direction gives a push of length 1.
            if (hitData.Knockback > 1f)
            {
                knockbackTimestamp = Time.time;
                KnockbackVector = hitData.HitDirection * hitData.Knockback * 0.25f;
            }
        }
        
        /// <summary>
        /// Elites, bosses and berserk enemies can be stunned only after their poise breaks. All
        /// other enemies can always be stunned.
        /// </summary>
        private bool CanBeStunned() => !((isElite || enemyType == EnemyType.Boss || HasBerserk) && !enemyHitReceiver.PoiseBroken);

        private void OnDeath(EnemyHitReceiver hitReceiver)
        {
            if (HitByPlayer)
            {
                // Counts toward the kill quest only when the last combo action matches the
                // objective's kill type.
                if (QuestController.ActiveQuestObjective == QuestObjectiveData.QuestObjectiveType.KillEnemies &&
                    PlayerLogic.PlayerCombos.LastComboAction == QuestObjectiveHUD.KillObjectiveType)
                {
                    QuestObjectiveHUD.ObjectiveCounter--;
                    QuestObjectiveHUD.UpdateKillCounter();
                }

                // The bonus starts at 5, doubles for elites and doubles again for bosses, so an
                // elite boss gives 20.
                float killBonus = 5f * (isElite ? 2f : 1f) * (enemyType == EnemyType.Boss ? 2f : 1f);
                // Counts as a trap kill if a trap hit landed within the last second.
                bool trapKill = Time.time - hitByTrapTimestamp < 1f;
                ComboIndicator.AddKillBonus(Mathf.FloorToInt(killBonus), trapKill);
            }

            // Each death orb below rolls independently: it spawns its effect when
            // PlayerStats.OneToHundred is below the orb's Value.
            if (Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.SlowingGroundOnDeath))
            {
                ChallengeOrbData challengeOrbData =
                    Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.SlowingGroundOnDeath);
                if (PlayerStats.OneToHundred < challengeOrbData.Value)
                {
                    SpawnGameObject.Spawn(transform, ProcController.FrozenGroundSpawn);
                }
            }

            if (Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.CorrosiveGroundOnDeath))
            {
                ChallengeOrbData challengeOrbData =
                    Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.CorrosiveGroundOnDeath);
                if (PlayerStats.OneToHundred < challengeOrbData.Value)
                {
                    SpawnGameObject.Spawn(transform, ProcController.CorrosiveGroundSpawn);
                }
            }

            if (Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.ScareOnDeath))
            {
                ChallengeOrbData challengeOrbData =
                    Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.ScareOnDeath);
                if (PlayerStats.OneToHundred < challengeOrbData.Value)
                {
                    SpawnGameObject.Spawn(transform, ProcController.JumpScareSpawn);
                }
            }
            
            // Disabling this component runs OnDisable, which unsubscribes from the hit receiver
            // and stops the dependencies. The warning is switched off on its own.
            SfxPlayer.StopSfxOfTransform(transform);
            lootData.SpawnLoot(transform, enemyType, isElite);
            enabled = false;
            attackWarning.enabled = false;
        }

        /// <summary>
        /// The target receiver is checked because it is destroyed once the enemy becomes headless.
        /// </summary>
        private void SetTarget(Transform target)
        {
            if (targetReceiver)
            {
                targetReceiver.SetTarget(target);
            }
            Target = target;
        }

        #endregion
        
        
        #region Hitboxes

        /// <summary>
        /// Clearing the flag without a reset means the next SetRunPoise during a run sees a change
        /// and resets poise.
        /// </summary>
        private void OnHitboxActivation(HitDetection.Hitbox hitbox, HitDetection.HitData hitData)
        {
            hasRunPoise = false;
        }
        
        /// <summary>
        /// Applies only to default-type, non-elite enemies that have lost a body part. A successful
        /// roll explodes just above the enemy's position and kills it.
        /// </summary>
        private void OnHitboxCollision(Collision collision, HitDetection.Hitbox hitbox, HitDetection.HitData hitData)
        {
            if (enemyType == default(EnemyType) && !isElite && enemyHitReceiver.AnyBodyPartSevered && Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.DelimbedExplosion))
            {
                ChallengeOrbData challengeOrbData = Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.DelimbedExplosion);
                if (PlayerStats.OneToHundred < challengeOrbData.Value)
                {
                    ProcController.EnemyExplosion(transform.position + Vector3.up * 0.1f);
                    Die();
                }
            }
        }

        #endregion
        
        #region Body Parts

        private void OnBodyPartSevered(BodyPart bodyPart)
        {
            // Removing the target receiver once headless means later SetTarget calls skip it.
            if (targetReceiver && enemyHitReceiver.Headless)
            {
                Destroy(targetReceiver);
            }

            // Rolls to spawn a minion from this enemy's own prefab, but only for default-type,
            // non-elite enemies.
            if (enemyType == default(EnemyType) && !isElite 
                                            && prefabReference && Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.DelimbedSpawn))
            {
                ChallengeOrbData challengeOrbData = Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.DelimbedSpawn);
                if (PlayerStats.OneToHundred < challengeOrbData.Value)
                {
                    SpawnMinion.Spawn(transform, prefabReference);
                }
            }
            
            // The berserk roll can succeed at most once, because of the HasBerserk check. It
            // refills health, tints the body parts, raises action speed ×1.25 and move speed ×1.5,
            // and makes stuns require broken poise.
            if (enemyType == default(EnemyType) && !isElite && !HasBerserk && Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.DelimbedBerserk))
            {
                ChallengeOrbData challengeOrbData = Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.DelimbedBerserk);
                if (PlayerStats.OneToHundred < challengeOrbData.Value)
                {
                    enemyHitReceiver.ReplenishHealth();
                    enemyHitReceiver.SetBodyPartsColor(new Color(1f, 0.5f, 0f, 0f));
                    HasBerserk = true;
                    actionSpeedMultiplier *= 1.25f;
                    moveSpeedMultiplier *= 1.5f;
                }
            }
        }

        #endregion

        #region Player

        private void OnPlayerAdded(PlayerLogic.Player player)
        {
            SetTarget(player.transform);
            // A player arriving while this enemy is already dead leaves it disabled.
            enabled = !enemyHitReceiver.IsDead;
        }
        
        private void OnPlayerRemoved(PlayerLogic.Player player)
        {
            SetTarget(null);
            enabled = false;
        }

        #endregion

        private void EnableDependencies(bool enable)
        {
            animator.enabled = enable;
            behaviorTree.enabled = enable;
            navMeshAgent.enabled = enable;
        }

        #region Getters

        /// <summary>
        /// Multipliers compound: Scale(2) followed by Scale(1.5) gives 3× the initial scale.
        /// </summary>
        public void Scale(float multiplier)
        {
            scaleFactor *= multiplier;
            transform.localScale = initialScale * scaleFactor;
        }

        /// <summary>
        /// Also restarts the re-roll interval that Update checks.
        /// </summary>
        public void ReadyAttackOption()
        {
            CurrentAttackOption = IWeightedOption<Data.AttackOption>.GetRandomOption(attackOptions);
            setAttackTimestamp = Time.time;
        }

        /// <summary>
        /// Returns false for an empty array or when every weight is zero or less.
        /// </summary>
        public bool HasAnyAttackOption()
        {
            foreach (Data.AttackOption attackOption in attackOptions)
            {
                if (attackOption.Weight > 0f)
                {
                    return true;
                }
            }

            return false;
        }
        public void Die() => enemyHitReceiver.Die();
        public Vector3 GetHeadPosition() => enemyHitReceiver.GetHeadPosition();
        public Vector3 GetTorsoPosition() => enemyHitReceiver.GetTorsoPosition();
        /// <summary>
        /// Scale is clamped to at most 1, so range shrinks for small enemies but never grows. Range
        /// 2 gives 1 at scale 0.5, and still 2 at scale 3.
        /// </summary>
        public float GetAttackRange(float multiplier = 1f) => CurrentAttackOption.Range * multiplier * Mathf.Clamp(scaleFactor, 0f, 1f);
        /// <summary>
        /// Unlike attack range, aggro grows with scale without any clamp.
        /// </summary>
        public float GetAggroRadius(float multiplier = 1f) => aggroRadius * multiplier * scaleFactor;
        public float GetScaleFactor() => scaleFactor;
        public float GetBaseSpeed() => baseSpeed;
        /// <summary>
        /// Frozen gives 0. Otherwise base × (2 when running) × legs ratio clamped to 0.25–1 × slow
        /// × multiplier. Base 1, running, half the legs and no slow or bonus gives 1 × 2 × 0.5 = 1.
        /// </summary>
        public float GetMoveSpeed() => enemyHitReceiver.IsFrozen ? 0f : baseSpeed * (moveRequest.Run ? 2 : 1) * Mathf.Clamp(enemyHitReceiver.LegsRatio, 0.25f, 1f) * statusReceiverSlow.SlowFactor * moveSpeedMultiplier;
        /// <summary>
        /// True when the target lies in the half-space in front of the enemy, which includes
        /// targets directly to the side but slightly ahead.
        /// </summary>
        public bool IsFacingTarget() => Target && Vector3.Dot(transform.forward, Target.position - transform.position) > 0f;
        /// <summary>
        /// Returns -1 with no target. InAggroRadius and InAttackRange test Target first, so that
        /// value never reaches them.
        /// </summary>
        public float GetDistanceToTarget() => !Target ? -1f : Vector3.Distance(transform.position, Target.position);
        public bool InAggroRadius(float multiplier = 1f) => Target && GetDistanceToTarget() < GetAggroRadius(multiplier);
        public bool HasStationaryAttack() => CurrentAttackOption.IsStationaryAttack(this);
        public bool InAttackRange(float multiplier = 1f) => Target && GetDistanceToTarget() < GetAttackRange(multiplier);
        /// <summary>
        /// True only when the distance is within 0.025 of the attack range on either side, so it
        /// means at range, not inside it.
        /// </summary>
        public bool WithinAttackRange(float multiplier = 1f) => Target && Mathf.Abs(Vector3.Distance(transform.position, Target.position) - GetAttackRange(multiplier)) < 0.025f;
        /// <summary>
        /// Pursuers always pursue. Others need the target inside the aggro radius plus line of
        /// sight, unless they are aggressive.
        /// </summary>
        public bool CanPursue() => enemyType == EnemyType.Pursuer || (InAggroRadius() && (IsAggressive || HasLineOfSight()));
        public bool InAttackState() => stateController.InAttackState();
        public bool HasLineOfSight() => lineOfSight.HasLineOfSight(Target);
        public bool InImmobileState() => stateController.InImmobileState() || enemyHitReceiver.IsFrozen;
        public bool IsMoving() => movementController.IsMoving;
        public bool BodyPartIsLeg(BodyPart bodyPart) => enemyHitReceiver.BodyPartIsLeg(bodyPart);
        /// <summary>
        /// True while any hitbox is active or the attack warning is showing.
        /// </summary>
        public bool InActiveFrames()
        {
            bool anyActives = false;
            
            foreach (HitDetection.HitboxActivator hitboxActivator in hitboxActivators)
            {
                if (!hitboxActivator.enabled) continue;
                anyActives = true;
                break;
            }

            return anyActives || attackWarning.enabled;
        }
        public bool CanReachPlayer() => movementController.CanReachPlayer();
        public bool AttackCompleted() => stateController.AttackCompleted();

        #endregion
    }
}
