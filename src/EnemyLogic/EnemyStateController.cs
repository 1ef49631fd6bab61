/*
 * Drives an enemy's Animator through two StateAnimator layers, with layer 0 as the base (legs and
 * locomotion) and layer 1 as the upper body. Each frame Update scales animation speed, picks
 * locomotion states and walk blend values from actual movement, and starts attacks or returns the
 * upper layer to idle. Stun follows once the hit animation ends. When a state is set on the upper
 * layer, OnSetUpperState swaps in the clip and speed of the current attack or a random hit
 * animation, and toggles player passthroughs. Other enemy code queries the layers through the
 * InAttackState, InBlockState and InImmobileState helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EnemyLogic
{
    public class EnemyStateController
    {
        private EnemyBehaviour EnemyBehaviour { get; }
        private Animator Animator { get; }
        private Data.AnimSpeedMultipliers AnimSpeedMultipliers { get; }
        private AnimationOption[] HitOptions { get; }
        private Data.AttackOption[] AttackOptions { get; }
        private bool stationaryAttack;
        private bool attackNextFrame;
        private Vector3 lastPos;
        private StateAnimator<EnemyState> baseStateAnimator;
        private StateAnimator<EnemyState> upperStateAnimator;
        private Transform transform;
        private AnimationOption lastHitOption;
        /// <summary>
        /// Base-layer states in which the enemy counts as immobile, which Move checks before
        /// pathing.
        /// </summary>
        private static readonly HashSet<EnemyState> immobileStates = new() { EnemyState.Awake, EnemyState.Hit, EnemyState.Stun };
        
        private static readonly int BlendX = Animator.StringToHash("Blend X");
        private static readonly int BlendY = Animator.StringToHash("Blend Y");

        public EnemyStateController(EnemyBehaviour enemyBehaviour, Animator animator, Data.AnimSpeedMultipliers animSpeedMultipliers, AnimationOption[] hitOptions, Data.AttackOption[] attackOptions, 
            Action<EnemyState> onSetBaseState = null, Action<EnemyState> onSetUpperState = null)
        {
            EnemyBehaviour = enemyBehaviour;
            Animator = animator;
            AnimSpeedMultipliers = animSpeedMultipliers;
            HitOptions = hitOptions;
            AttackOptions = attackOptions;
            transform = enemyBehaviour.transform;
            // The caller's optional callbacks are combined with this class's handlers, so both run
            // on each state change.
            onSetBaseState += OnSetBaseState;
            onSetUpperState += OnSetUpperState;
            baseStateAnimator = new StateAnimator<EnemyState>(animator, 0, "Enemy_", onSetBaseState);
            upperStateAnimator = new StateAnimator<EnemyState>(animator, 1, "Enemy_", onSetUpperState);
        }

        public void Update(Data.MoveRequest moveRequest, bool attackRequested, float actionSpeed = 1f)
        {
            // Until the Awake animation completes, only the awake speed is applied and the rest of
            // the frame is skipped.
            if (!baseStateAnimator.AnimationComplete(EnemyState.Awake, false))
            {
                AnimSpeedMultipliers.ApplyAwakeSpeed(Animator);
                return;
            }
            
            Animator.speed = actionSpeed;

            float moveSpeed = EnemyBehaviour.GetMoveSpeed();
            float baseSpeed = EnemyBehaviour.GetBaseSpeed();

            // Movement ratio is divided by actionSpeed to offset Animator.speed. Example: move
            // speed 4, base speed 2 and action speed 2 give 2 / 2 = 1. An action speed of 0 leaves
            // the ratio undivided.
            float movementRatio = moveSpeed / baseSpeed;
            if (actionSpeed > 0f)
            {
                movementRatio *= 1 / Mathf.Max(actionSpeed, 0.001f);
            }

            AnimSpeedMultipliers.ApplyMoveSpeed(Animator, movementRatio);

            bool inAttackState = InAttackState();
            if (!inAttackState)
            {
                stationaryAttack = false;
                attackNextFrame = false;
            }
            // While an attack is deferred by a frame, the base layer is left alone.
            if (!attackNextFrame)
            {
                if (EnemyBehaviour.IsMoving() && !InImmobileState() && 
                    !EnemyBehaviour.InActiveFrames() && !stationaryAttack)
                {
                    EnemyState state = EnemyState.Idle;
                    if (EnemyBehaviour.InKnockback)
                    {
                        state = EnemyState.Walk;
                    }
                    else
                    {
                        // Knockback always uses Walk; otherwise the move request's Run flag picks
                        // Run or Walk.
                        state = moveRequest.Run ? EnemyState.Run : EnemyState.Walk;
                    }
                    baseStateAnimator.SetState(state);

                    if (state == EnemyState.Walk)
                    {
                        // Walk blend values follow the actual local travel direction since the
                        // previous frame. They move toward it at deltaTime*moveSpeed*10 per frame,
                        // so the blend shifts gradually.
                        Vector3 deltaPos = transform.position - lastPos;
                        deltaPos.y = 0f; // ignore vertical motion
                        deltaPos = transform.InverseTransformDirection(deltaPos); // convert to local space relative to facing direction
                        Vector2 normalTravelVector = new Vector2(deltaPos.x, deltaPos.z).normalized;

                        float currentX = Animator.GetFloat(BlendX);
                        float currentY = Animator.GetFloat(BlendY);
                        float blendSpeedMultiplier = Time.deltaTime * EnemyBehaviour.GetMoveSpeed() * 10f;
                        Animator.SetFloat(BlendX, Mathf.MoveTowards(currentX, normalTravelVector.x, blendSpeedMultiplier));
                        Animator.SetFloat(BlendY, Mathf.MoveTowards(currentY, normalTravelVector.y, blendSpeedMultiplier));
                    }
                }
                else if (!baseStateAnimator.IsInTransition() || EnemyBehaviour.InActiveFrames())
                {
                    // When not moving, the base layer follows the upper layer once it is not
                    // mid-transition, or at once during active frames.
                    baseStateAnimator.SyncState(upperStateAnimator);
                }
            }

            if (EnemyBehaviour.Stunned)
            {
                if (upperStateAnimator.AnimationComplete(EnemyState.Hit))
                {
                    upperStateAnimator.SetState(EnemyState.Stun);   
                }
            }
            else if (!EnemyBehaviour.IsBlocking)
            {
                // An attack starts only after both layers have finished any current attack and
                // neither layer is in a transition.
                if (attackRequested && upperStateAnimator.AnimationComplete(EnemyState.Attack, false) && baseStateAnimator.AnimationComplete(EnemyState.Attack, false) &&
                    !upperStateAnimator.IsInTransition() && !baseStateAnimator.IsInTransition())
                {
                    // Ensures that we play at least one frame of the 0th state before transitioning to a new attack
                    if (!attackNextFrame && inAttackState)
                    {
                        attackNextFrame = true;
                    }
                    else
                    {
                        // Chaining from one attack into another switches instantly; entering from
                        // another state blends over 0.25 seconds.
                        float attackTransitionDuration = inAttackState ? 0f : 0.25f;
                        upperStateAnimator.SetState(EnemyState.Attack, attackTransitionDuration);
                        baseStateAnimator.SetState(EnemyState.Attack, attackTransitionDuration);
                        attackNextFrame = false;
                    }
                }
                else if (upperStateAnimator.AnimationComplete())
                {
                    upperStateAnimator.SetState(EnemyState.Idle);
                }
            }
            
            // A dropped attack request cancels any deferred attack.
            if (!attackRequested)
            {
                attackNextFrame = false;
            }

            // Kept for next frame's walk blend direction.
            lastPos = transform.position;
        }

        private void OnSetBaseState(EnemyState state) { }

        /// <summary>
        /// Every attack's player passthroughs are switched off first, so only the current attack's
        /// stay on and only while in Attack. Attack overrides both layers' clips and speed and
        /// records whether the attack is stationary. Hit does the same with a weighted random hit
        /// option, given the previous one, and does nothing when no hit options exist.
        /// </summary>
        private void OnSetUpperState(EnemyState state)
        {
            foreach (Data.AttackOption attackOption in AttackOptions)
            {
                attackOption.EnablePlayerPassthroughs(false);
            }

            switch (state)
            {
                case EnemyState.Attack:
                    Data.AttackOption attack = EnemyBehaviour.CurrentAttackOption;
                    attack.EnablePlayerPassthroughs(true);
                    baseStateAnimator.OverrideClip(state, attack.Clip);
                    upperStateAnimator.OverrideClip(state, attack.Clip);
                    AnimSpeedMultipliers.ApplyAttackSpeed(Animator, attack.Speed);
                    stationaryAttack = attack.IsStationaryAttack(EnemyBehaviour);
                    break;
                case EnemyState.Hit:
                    if (HitOptions.Length > 0)
                    {
                        AnimationOption hit = IWeightedOption<AnimationOption>.GetRandomOption(HitOptions, lastHitOption);
                        baseStateAnimator.OverrideClip(state, hit.Clip);
                        upperStateAnimator.OverrideClip(state, hit.Clip);
                        AnimSpeedMultipliers.ApplyHitSpeed(Animator, hit.Speed);
                        lastHitOption = hit;
                    }
                    break;
            }
        }

        public void SetUpperState(EnemyState state, float transitionDuration = 0.25f, float normalizedTime = 0f)
        {
            upperStateAnimator.SetState(state, transitionDuration, normalizedTime);
        }

        /// <summary>
        /// The upper layer blends over the given duration while the base layer switches at once,
        /// both from the same normalized time.
        /// </summary>
        public void SetSyncedState(EnemyState state, float transitionDuration = 0.25f, float normalizedTime = 0f)
        {
            upperStateAnimator.SetState(state, transitionDuration, normalizedTime);
            baseStateAnimator.SetState(state, 0f, normalizedTime);
        }
        
        /// <summary>
        /// A stationary attack counts as immobile even while the base layer is in some other state.
        /// </summary>
        public bool InImmobileState() => stationaryAttack || immobileStates.Contains(baseStateAnimator.GetState());
        public bool AttackCompleted() => upperStateAnimator.AnimationComplete(EnemyState.Attack);
        public bool InAttackState() => baseStateAnimator.GetState() == EnemyState.Attack || upperStateAnimator.GetState() == EnemyState.Attack;
        public bool InBlockState() => baseStateAnimator.GetState() == EnemyState.Block || upperStateAnimator.GetState() == EnemyState.Block;
    }
}
