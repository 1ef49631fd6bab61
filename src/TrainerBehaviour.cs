/*
 * Drives a trainer opponent whose behavior follows the quest reward tab chosen in dialogue.
 * Passive or none keeps it idle, aggressive loops attacks, and defensive loops blocks. Awake wires
 * up the animator state machine, guard data, attack warning, hitboxes and hit events, and Update
 * picks the next state each frame unless a stun is running. OnSetState resets hitboxes, the
 * warning and passthroughs on every state change and applies a random attack or hit clip. A
 * received hit either forces a block or starts a timed stun.
 */
using System;
using EnemyLogic;
using Quests;
using StatusLogic;
using UI;
using UnityEngine;
using Utility.Attribute;

public class TrainerBehaviour : MonoBehaviour
{
    [SerializeField] private float baseStunDuration = 1f;
    [GetComponent(SearchMode.Children)]
    [SerializeField] private Animator animator;
    [SerializeField, GetComponent(SearchMode.Children)] private AttackWarning attackWarning;
    [SerializeField, GetComponent(SearchMode.Self)] private EnemyHitReceiver enemyHitReceiver;
    [GetComponent(SearchMode.Self)]
    [SerializeField] private StatusReceiverSlow statusReceiverSlow;
    [SerializeField] private HitDetection.HitboxActivator[] hitboxActivators;
    [SerializeField] private AnimationOption[] hitOptions;
    [SerializeField] private EnemyLogic.Data.AttackOption[] attackOptions;
    [SerializeField] private EnemyLogic.Data.AnimSpeedMultipliers animSpeedMultipliers;
    [SerializeField] private EnemyLogic.Data.GuardData guardData;

    private float stunTimestamp;
    private float stunDuration;
    private AnimationOption lastHitOption;
    private StateAnimator<EnemyState> stateAnimator;
    /// <summary>
    /// The last tab chosen. It holds the enum default until QuestRewardTab raises its event.
    /// </summary>
    private QuestGiver.QuestGiverDialogueOptionType questGiverDialogueOptionType;
    private PlayerLogic.Player Player { get; set; }
    

    /// <summary>
    /// Editor-time setup: turns root motion off, keeps animating off-screen and refills the hitbox
    /// list from the children.
    /// </summary>
    private void OnValidate()
    {
        if (animator)
        {
            animator.applyRootMotion = false;
            animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
        }
        hitboxActivators = GetComponentsInChildren<HitDetection.HitboxActivator>();
    }

    private void Awake()
    {
        InstanceTracker<PlayerLogic.Player>.RegisterListener(OnPlayerAdded, OnPlayerRemoved);
        stateAnimator = new StateAnimator<EnemyState>(animator, 0, "Enemy_", OnSetState);
        statusReceiverSlow.ReceiveFromChildren = true;
        guardData.Initialize(InNonDefensiveState);
        // Passes a check that the player is within 1 unit, along with the hit receiver's
        // WarningFlash.
        attackWarning.Initialize(()=>Player && Vector3.Distance(transform.position, Player.transform.position) < 1f, enemyHitReceiver.WarningFlash);
        foreach (var hitboxActivator in hitboxActivators)
        {
            hitboxActivator.SetHitSource(HitDetection.HitSource.Enemy, name);
        }
        enemyHitReceiver.Initialize(-1, guardData, null);
        enemyHitReceiver.HitReceivedEvent += OnHitReceived;
        // This is a static event, so OnDestroy must unsubscribe to drop the reference to this
        // object.
        QuestRewardTab.TabSelectedEvent += OnQuestGiverDialogueSelect;

    }
    
    private void OnEnable()
    {
        stateAnimator.SetState(EnemyState.Idle, 0.25f, 0f);
    }

    private void OnDestroy()
    {
        InstanceTracker<PlayerLogic.Player>.UnregisterListener(OnPlayerAdded, OnPlayerRemoved);
        enemyHitReceiver.HitReceivedEvent -= OnHitReceived;
        QuestRewardTab.TabSelectedEvent -= OnQuestGiverDialogueSelect;

    }
    
    private void Update()
    {
        // Freezing stops the animator. Otherwise the slow factor sets its speed.
        float frozenMod = enemyHitReceiver.IsFrozen ? 0f : statusReceiverSlow.SlowActionFactor;
        animator.speed = frozenMod;   
        
        // No state is chosen during a stun. Once the Hit clip ends, Stun plays for the rest of the
        // window; for example, baseStunDuration 1 and a Stun of 0.5 give 0.5 seconds.
        if(Time.time -stunTimestamp < stunDuration)
        {
            if(stateAnimator.AnimationComplete(EnemyState.Hit))
            {
                stateAnimator.SetState(EnemyState.Stun, 0.25f, 0f);
            }
            return;
        }

        // Ready for a new state when not in a transition and either in Idle or with the current
        // clip finished.
        var inIdle = !stateAnimator.IsInTransition() && (stateAnimator.InState(EnemyState.Idle) || stateAnimator.AnimationComplete());
        
        switch (questGiverDialogueOptionType)
        {
            case QuestGiver.QuestGiverDialogueOptionType.TrainingPassive:
                // Idle is requested every frame in the passive and None cases.
                stateAnimator.SetState(EnemyState.Idle, 0.25f, 0f);
                break;
            case QuestGiver.QuestGiverDialogueOptionType.TrainingAggressive:
                if (inIdle)
                {
                    // Back-to-back attacks restart with no blend, while from any other state the
                    // blend takes 0.25.
                    float transitionOutDuration = stateAnimator.InState(EnemyState.Attack) ? 0f : 0.25f;
                    stateAnimator.SetState(EnemyState.Attack, transitionOutDuration, 0f);
                }

                break;
            case QuestGiver.QuestGiverDialogueOptionType.TrainingDefensive:
                if (inIdle)
                {
                    stateAnimator.SetState(EnemyState.Block, 0.25f, 0f);
                }

                break;
            case QuestGiver.QuestGiverDialogueOptionType.None:
                stateAnimator.SetState(EnemyState.Idle, 0.25f, 0f);
                break;
            default:
                // Any other enum value throws.
                throw new ArgumentOutOfRangeException();
        }
    }

    private void OnSetState(EnemyState state)
    {
        // Every state change first turns off the warning, all hitboxes and all passthroughs. Only
        // Attack turns passthroughs back on, for the chosen option.
        attackWarning.enabled = false;
        foreach (var hitboxActivator in hitboxActivators)
        {
            hitboxActivator.enabled = false;
        }

        foreach (var attackOption in attackOptions)
        {
            attackOption.EnablePlayerPassthroughs(false);
        }

        switch (state)
        {
            case EnemyState.Attack:
                // Weighted random choice among attackOptions, whose clip and speed replace those
                // of the Attack state.
                var attackOption = IWeightedOption<EnemyLogic.Data.AttackOption>.GetRandomOption(attackOptions); 
                attackOption.EnablePlayerPassthroughs(true);
                stateAnimator.OverrideClip(state, attackOption.Clip);
                animSpeedMultipliers.ApplyAttackSpeed(animator, attackOption.Speed);
                break;
            case EnemyState.Hit:
                // With empty hitOptions, the Hit state keeps its current clip.
                if ( hitOptions.Length > 0)
                {
                    // The previous hit option is passed to the picker and replaced after each
                    // pick.
                    var hitOption = IWeightedOption<AnimationOption>.GetRandomOption(hitOptions, lastHitOption);
                    stateAnimator.OverrideClip(state, hitOption.Clip);
                    animSpeedMultipliers.ApplyHitSpeed(animator, hitOption.Speed);
                    lastHitOption = hitOption;
                }
                break;
        }
    }
    
    private void OnHitReceived(HitDetection.HitData hitData)
    {
        if (hitData.Blocked)
        {
            // A blocked hit snaps into Block with no blend unless already blocking.
            if (!stateAnimator.InState(EnemyState.Block))
                stateAnimator.SetState(EnemyState.Block, 0f, 0f);
        }
        else if (hitData.Stun > 0f)
        {
            stunTimestamp = Time.time;
            stunDuration = baseStunDuration * hitData.Stun;

            // Coming out of Block the blend takes 0.2; otherwise Hit starts at once.
            var hitTransition = stateAnimator.InState(EnemyState.Block) ? 0.2f : 0f;
            stateAnimator.SetState(EnemyState.Hit, hitTransition, 0f);           
        }
    }

    private void OnQuestGiverDialogueSelect(QuestGiver.QuestGiverDialogueOptionType option)
    {
        questGiverDialogueOptionType = option;
    }
    
    /// <summary>
    /// Passed to guardData in Awake. True in every mode except defensive.
    /// </summary>
    private bool InNonDefensiveState()
    {
        return questGiverDialogueOptionType != QuestGiver.QuestGiverDialogueOptionType.TrainingDefensive;
    }

    private void OnPlayerAdded(PlayerLogic.Player player)
    {
        Player = player;
    }

    private void OnPlayerRemoved(PlayerLogic.Player player)
    {
        Player = null;
        // Without a player the trainer stops updating until it is enabled again.
        enabled = false;
    }
}
