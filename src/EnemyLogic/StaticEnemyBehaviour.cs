/*
 * Runs a stationary enemy through a small state machine. It sleeps until the player comes within
 * aggroRadius, wakes, then alternates attack and idle animations on a fixed interval, and reacts
 * to stunning hits and to death. Update reads distance and timers each frame and asks the
 * StateAnimator to change state. OnSetState, called back on every change, disables hitboxes,
 * toggles awake behaviours, picks random hit or attack clips and decides whether hits count. The
 * component is enabled when a player is added and it is not dead, and it subscribes to hit and
 * death events only while enabled.
 */
using HitDetection;
using UnityEngine;
using Utility.Attribute;

namespace EnemyLogic
{
    [RequireComponent(typeof(HitDetection.HitFilter))]
    [RequireComponent(typeof(EnemyHitReceiver))]
    [RequireComponent(typeof(StatusLogic.StatusReceiverSlow))]
    [StartDisabled]
    public class StaticEnemyBehaviour : MonoBehaviour
    {
        [SerializeField] [GetComponent(SearchMode.Children)]
        private Animator animator;
        [SerializeField] [GetComponent(SearchMode.Children)]
        private EnemyHitReceiver enemyHitReceiver;
        [SerializeField] [GetComponent(SearchMode.Self)]
        private StatusLogic.StatusReceiverSlow statusReceiverSlow;

        [SerializeField] private int baseHealth = 100;

        [SerializeField] private SfxGroup awakeSfx;

        [SerializeField] private Behaviour[] awakeBehaviours;
        /// <summary>
        /// Refilled from children in OnValidate, so the serialized list follows the hierarchy in
        /// the editor.
        /// </summary>
        [SerializeField] private HitDetection.HitboxActivator[] hitboxActivators;

        [SerializeField] private AnimationOption[] attackOptions;
        [SerializeField] private AnimationOption[] hitOptions;

        /// <summary>
        /// A hit's Stun value multiplies this. For example, 1 × 2 gives a 2-second stun window.
        /// </summary>
        [SerializeField] private float baseStunDuration = 1f;

        [SerializeField] private float attackInterval = 2f;
        [SerializeField] private float aggroRadius = 1f;

        private float attackTimestamp;

        /// <summary>
        /// Together with stunDuration this forms the stun window, which is active while Time.time -
        /// stunTimestamp &lt; stunDuration.
        /// </summary>
        private float stunTimestamp;
        private float stunDuration;

        private enum StaticEnemyState
        {
            Dormant,
            Awake,
            Idle,
            Attack,
            Hit,
            Stun,
            Death
        }

        private PlayerLogic.Player Player { get; set; }

        private static readonly int Speed = Animator.StringToHash("Speed");

        private AnimationOption lastHitOption;
        private StateAnimator<StaticEnemyState> stateAnimator;

        private void OnValidate()
        {
            hitboxActivators = GetComponentsInChildren<HitDetection.HitboxActivator>();
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, aggroRadius);
        }

        private void Awake()
        {
            statusReceiverSlow.ReceiveFromChildren = true;
            stateAnimator = new StateAnimator<StaticEnemyState>(animator, 0, "StaticEnemy_", OnSetState);

            // Registering in Awake instead of OnEnable keeps the listener alive while the
            // component is disabled. That is how OnPlayerAdded can re-enable it.
            InstanceTracker<PlayerLogic.Player>.RegisterListener(OnPlayerAdded, OnPlayerRemoved);
        }

        private void OnDestroy()
        {
            InstanceTracker<PlayerLogic.Player>.UnregisterListener(OnPlayerAdded, OnPlayerRemoved);
        }

        private void Start()
        {
            // Health is scaled by the global multiplier and floored. For example, 100 × 1.333
            // gives 133.
            int health = Mathf.FloorToInt(baseHealth * MathFormulas.EnemyHealthMultiplier);
            enemyHitReceiver.Initialize(health, null, null);

            foreach (HitboxActivator hitboxActivator in hitboxActivators)
            {
                hitboxActivator.SetHitSource(HitDetection.HitSource.Enemy, name);
                hitboxActivator.DamageMultiplier = MathFormulas.EnemyDamageMultiplier;
            }
        }

        private void OnEnable()
        {
            // Every enable restarts in Dormant, so the enemy must wake again through the distance
            // check.
            stateAnimator.SetState(StaticEnemyState.Dormant, 0.25f);

            enemyHitReceiver.HitReceivedEvent += OnHitReceived;
            enemyHitReceiver.DeathEvent += OnDeath;
        }

        private void OnDisable()
        {
            enemyHitReceiver.HitReceivedEvent -= OnHitReceived;
            enemyHitReceiver.DeathEvent -= OnDeath;
        }

        private void Update()
        {
            // Freezing stops the animator entirely. Otherwise the animation speed follows the slow
            // factor.
            float slow = enemyHitReceiver.IsFrozen ? 0f : statusReceiverSlow.SlowActionFactor;

            animator.speed = slow;

            StaticEnemyState state = stateAnimator.GetState();
            bool active = state != StaticEnemyState.Dormant;
            // Once awake, the enemy stays awake until the player is beyond 1.25 × aggroRadius. For
            // example, with radius 4 it wakes inside 4 and sleeps past 5, so it does not flicker
            // at the edge.
            if (Vector3.Distance(Player.transform.position, transform.position) > aggroRadius * (active ? 1.25f : 1f))
            {
                stateAnimator.SetState(StaticEnemyState.Dormant, 0.25f);
                return;
            }

            // Waking uses up the whole frame, and the wake sound plays once on this transition.
            if (state == StaticEnemyState.Dormant)
            {
                stateAnimator.SetState(StaticEnemyState.Awake, 0.25f);
                awakeSfx.Play(transform.position);
                return;
            }

            // Inside the stun window the Hit animation plays out, then the state moves to Stun and
            // stays there until the window ends.
            if (Time.time - stunTimestamp < stunDuration)
            {
                if (stateAnimator.AnimationComplete(StaticEnemyState.Hit, true))
                    stateAnimator.SetState(StaticEnemyState.Stun, 0.25f);

                return;
            }

            if (!stateAnimator.AnimationComplete(StaticEnemyState.Awake, false))
                return;

            // An attack starts only when the interval has passed and the previous Attack animation
            // is complete. For example, with an interval of 2, an attack at t=10 allows the next
            // one after t=12. Otherwise Hit, Stun or any finished animation falls back to Idle.
            bool attackIntervalMet = Time.time - attackTimestamp > attackInterval;
            bool animInterrupted = state is StaticEnemyState.Hit or StaticEnemyState.Stun;
            if (attackIntervalMet && stateAnimator.AnimationComplete(StaticEnemyState.Attack, false))
            {
                attackTimestamp = Time.time;
                stateAnimator.SetState(StaticEnemyState.Attack, 0.25f);
            }
            else if (animInterrupted || stateAnimator.AnimationComplete())
            {
                stateAnimator.SetState(StaticEnemyState.Idle, 0.5f);
            }
        }

        /// <summary>
        /// On every state change all hitboxes are disabled first. Awake behaviours are enabled
        /// unless the enemy is frozen, and Dormant and Death later force them off.
        /// </summary>
        private void OnSetState(StaticEnemyState state)
        {
            foreach (HitboxActivator hitboxActivator in hitboxActivators)
            {
                hitboxActivator.enabled = false;
            }

            EnableAwakeBehaviours(!enemyHitReceiver.IsFrozen);

            switch (state)
            {
                case StaticEnemyState.Awake:
                    // Sets the stun window to already be over, so entering Awake clears any
                    // leftover stun.
                    stunTimestamp = Time.time - stunDuration;
                    break;

                // If the option array is empty the guard fails and the default branch sets Speed
                // to 1. The previous hit choice is passed in, then replaced by the new one.
                case StaticEnemyState.Hit when hitOptions.Length > 0:
                    AnimationOption hitOption = IWeightedOption<AnimationOption>.GetRandomOption(hitOptions, lastHitOption);
                    stateAnimator.OverrideClip(state, hitOption.Clip);
                    animator.SetFloat(Speed, hitOption.Speed);
                    lastHitOption = hitOption;
                    break;

                case StaticEnemyState.Attack when attackOptions.Length > 0:
                    AnimationOption attackOption = IWeightedOption<AnimationOption>.GetRandomOption(attackOptions);
                    stateAnimator.OverrideClip(state, attackOption.Clip);
                    animator.SetFloat(Speed, attackOption.Speed);
                    break;
                case StaticEnemyState.Dormant or StaticEnemyState.Death:
                    EnableAwakeBehaviours(false);
                    break;

                default:
                    animator.SetFloat(Speed, 1f);
                    break;
            }

            // Hits are accepted in every state except Dormant.
            enemyHitReceiver.AllowHits(state != StaticEnemyState.Dormant);
        }

        private void EnableAwakeBehaviours(bool enable)
        {
            foreach (Behaviour awakeBehaviour in awakeBehaviours)
            {
                awakeBehaviour.enabled = enable;
            }
        }

        #region Input

        private void OnPlayerAdded(PlayerLogic.Player player)
        {
            Player = player;
            // A dead enemy stays disabled even when a player appears.
            enabled = !enemyHitReceiver.IsDead;
        }

        private void OnPlayerRemoved(PlayerLogic.Player player)
        {
            // Any player removal disables the enemy, whichever player was removed.
            enabled = false;
        }

        #endregion

        #region Callbacks

        private void OnHitReceived(HitDetection.HitData hitData)
        {
            if (enemyHitReceiver.IsDead)
                return;

            // Only a positive Stun value starts a new stun window and switches to Hit. Any other
            // hit leaves the state unchanged here.
            if (hitData.Stun > 0f)
            {
                stunTimestamp = Time.time;
                stunDuration = baseStunDuration * hitData.Stun;
                stateAnimator.SetState(StaticEnemyState.Hit);
            }
        }

        private void OnDeath(EnemyHitReceiver hitReceiver)
        {
            // The speed is reset so the death animation plays even if the enemy was slowed or
            // frozen. Disabling stops Update from overriding the Death state or the speed.
            animator.speed = 1f;
            stateAnimator.SetState(StaticEnemyState.Death);
            enabled = false;
        }

        #endregion
    }
}
