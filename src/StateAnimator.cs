/*
 * Drives one Animator layer through enum values: each member's name is hashed as an Animator state
 * name, with maps both ways so states can be set and read back as the enum. When the animator uses
 * an AnimatorOverrideController, a per-instance copy is installed so OverrideClip can swap clips
 * without touching the shared asset. While a transition runs, state reads use the destination
 * state, so InState and GetState report where the layer is heading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StateAnimator<T> where T : Enum
{
    Dictionary<T, string> animClipNames = new();
    Dictionary<T, int> enemyStateToHash = new();
    Dictionary<int, T> enemyHashToState = new();
    AnimatorOverrideController runtimeOverrideController;
    
    int Layer { get; }
    Animator Animator { get; }
    Action<T> OnSetState { get; }
    
    public StateAnimator(Animator animator, int layer = 0, string clipNamePrefix = "", Action<T> onSetState = null) {
        
        // Every enum member name must match a state name in the controller. Two members with the
        // same underlying value make Add throw on the duplicate key.
        foreach (T state in Enum.GetValues(typeof(T)))
        {
            string state_name = $"{state}";
            int stateHash = Animator.StringToHash(state_name);
            
            enemyStateToHash.Add(state, stateHash);
            enemyHashToState.Add(stateHash, state);
            
            // Clip names are the prefix plus the member name: prefix "Orc_" with Idle gives
            // "Orc_Idle", which is the key OverrideClip uses.
            animClipNames.Add(state, clipNamePrefix + state_name);
        }

        var overrideController = animator.runtimeAnimatorController as AnimatorOverrideController;
        if (overrideController != null) {
            // note: This will enable us to override clips each frame without changing the base RuntimeAnimatorController asset directly.
            runtimeOverrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
            // The overrides of the shared controller are copied into the new one, so the copy
            // starts with the same clip swaps.
            var overrides = new List<KeyValuePair<AnimationClip, AnimationClip>>(overrideController.overridesCount);
            overrideController.GetOverrides(overrides);
            runtimeOverrideController.ApplyOverrides(overrides);
            
            animator.runtimeAnimatorController = runtimeOverrideController;
        }
        
        Layer = layer;
        Animator = animator;
        OnSetState = onSetState;
    }

    public void SetState(T state, float transitionDuration = 0.25f, float normalizedTime = 0) {
        // The callback runs before any check, even when the call then returns early because the
        // state is already active.
        OnSetState?.Invoke(state);

        int stateHash = enemyStateToHash[state];
        // A positive duration cross-fades and is skipped if the layer is already in or heading to
        // the state. Zero or less calls Play, which restarts the state even when it is already
        // playing.
        if (transitionDuration > 0) {
            if (InState(state))
                return;
            
            // CrossFade measures the duration as a fraction of the state's length, while
            // CrossFadeInFixedTime measures it in seconds; the second is used whenever no start
            // time is given.
            if (normalizedTime > 0)
                Animator.CrossFade(stateHash, transitionDuration, Layer, normalizedTime);
            else
                Animator.CrossFadeInFixedTime(stateHash, transitionDuration, Layer, normalizedTime);
            
            // Update(0) applies the change at once, so InState and GetState called in the same
            // frame already see the new state.
            Animator.Update(0);
        }
        else {
            Animator.Play(stateHash, Layer, normalizedTime);
            Animator.Update(0);
        }
    }

    public void SyncState(StateAnimator<T> otherStateAnimator, float transitionDuration = .25f) {
        // GetState throws if the other animator is in a state that no enum member names.
        T state = otherStateAnimator.GetState();
        float normalizedTime = otherStateAnimator.GetNormalizedTime();
        SetState(state, transitionDuration, normalizedTime);
    }
    
    public void OverrideClip(T state, AnimationClip clip) {
        // NOTE: Override clips to have dynamic animations. To release/reset override clip just set clip to null.
        if (runtimeOverrideController == null)
            return;

        string clipName;
        if (IsInTransition()) {
            // NOTE: When rebinding the currently playing clip will changed so we need to make sure that the next clip is correct.
            //       This will make sure that the current transition will finish playing, then animator.Update() will
            //       apply rebound clip on the next destination state.
            AnimatorStateInfo nextState = Animator.GetNextAnimatorStateInfo(Layer);
            // The destination state is restarted directly at its current normalized time, which
            // ends the transition before the clip is rebound.
            int stateHash = nextState.shortNameHash;
            float normalizedTime = nextState.normalizedTime;
            Animator.Play(stateHash, Layer, normalizedTime);
            Animator.Update(0);
        }
        
        clipName = animClipNames[state];
        runtimeOverrideController[clipName] = clip;
        Animator.runtimeAnimatorController = runtimeOverrideController;
    }
    
    public void SetLayerWeight(float weight) => Animator.SetLayerWeight(Layer, weight);
    public float GetLayerWeight() => Animator.GetLayerWeight(Layer);
    
    public bool InState(T state) {
        AnimatorStateInfo stateInfo = GetAnimatorStateInfo();
        int stateHash = stateInfo.shortNameHash;
        
        return enemyStateToHash[state] == stateHash;
    }

    public T GetState() {
        AnimatorStateInfo stateInfo = GetAnimatorStateInfo();
        int stateHash = stateInfo.shortNameHash;

        // Throws KeyNotFoundException when the current state's hash belongs to no enum member.
        return enemyHashToState[stateHash];
    }
    
    public float GetNormalizedTime() => GetAnimatorStateInfo().normalizedTime;

    /// <summary>
    /// normalizedTime keeps growing past 1 on looping clips, so this is true after the first full
    /// pass.
    /// </summary>
    public bool AnimationComplete() => GetNormalizedTime() >= 1;
    
    /// <summary>
    /// With inStateCheck the state must be active and finished. Without it, not being in the state
    /// counts as complete: asking about Attack while in Idle returns true.
    /// </summary>
    public bool AnimationComplete(T state, bool inStateCheck = false) {
        if (inStateCheck) {
            if (InState(state) == false)
                return false;
        }
        else {
            if (InState(state) == false)
                return true;
        }

        return AnimationComplete();
    }

    public bool IsInTransition() => Animator.IsInTransition(Layer);
    
    AnimatorStateInfo GetAnimatorStateInfo() {
        // During a transition the next state's info is read, matching what SetState and
        // OverrideClip treat as the current state.
        return IsInTransition() ? Animator.GetNextAnimatorStateInfo(Layer) : Animator.GetCurrentAnimatorStateInfo(Layer);
    }
}
