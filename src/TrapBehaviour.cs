/*
 * Runs a trap that toggles between In and Out animation states at a randomised interval and deals
 * damage through a child hitbox. Awake randomises each trap's speed and interval, offsets its
 * audio and sets the instant-kill flag on the hit data. Start sets the damage multiplier, which
 * the DeadlyTraps challenge raises. Update freezes the animation while the time-stop ability is
 * active and flips the state.
 */
using System;
using HitDetection;
using UnityEngine;
using Utility.Attribute;

public class TrapBehaviour : MonoBehaviour
{
    // Vars.
    [SerializeField] private Vector2 speedMinMax = new Vector2(0.8f, 1.2f);
    [SerializeField] private Vector2 intervalMinMax = new Vector2(1f, 2f);

    [GetComponent(SearchMode.Children)]
    [SerializeField] private Animator animator = null;

    [GetComponent(SearchMode.Children)]
    [SerializeField] private AudioSource audioSource = null;

    [GetComponent(SearchMode.Children)]
    [SerializeField] private HitboxActivator hitboxActivator = null;
    
    [SerializeField] private bool instantKill = false;

    private float interval;
    private float stateToggleTimestamp;
    private float animatorSpeed;

    private StateAnimator<TrapState> stateAnimator;

    // TrapStates.
    private enum TrapState
    {
        In,
        Out
    }


    // Functions.
    private void Awake()
    {
        animatorSpeed = UnityEngine.Random.Range(speedMinMax.x, speedMinMax.y);
        animator.speed = animatorSpeed;
        interval = UnityEngine.Random.Range(intervalMinMax.x, intervalMinMax.y);

        stateAnimator = new StateAnimator<TrapState>(animator, 0, "Trap_");

        if (audioSource)
        {
            // Each trap starts its clip at a different random point, so several traps do not play
            // it from the same position.
            audioSource.time = UnityEngine.Random.Range(0f, audioSource.clip.length);
        }

        // HitData is read, changed and written back as a whole.
        var hitData = hitboxActivator.HitData;
        hitData.InstantKill = instantKill;
        hitboxActivator.HitData = hitData;
    }

    private void Start()
    {
        var damageMultiplier = MathFormulas.EnemyDamageMultiplier;
        if (PlayerLogic.Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.DeadlyTraps))
        {
            var orb = PlayerLogic.Player.GetChallengeOrbData(ChallengeOrbs.ChallengeOrbData.ChallengeType.DeadlyTraps);

            var buffedAmount = orb.Value;
            
            // The orb value goes through AdditivePercentMultiplier, and the result multiplies the
            // base enemy damage multiplier.
            damageMultiplier *= MathFormulas.AdditivePercentMultiplier(buffedAmount);
        }

        hitboxActivator.DamageMultiplier = damageMultiplier;
        hitboxActivator.SetHitSource(HitSource.Trap, name);
    }

    private void Update()
    {
        // Set speed.
        animator.speed = PlayerLogic.Player.SpecialAbility.IsActive<SpecialAbilities.TimeStop>() ? 0f : animatorSpeed;

        // A toggle needs both the full interval since the last toggle and a finished current
        // animation. The timestamp starts at zero, so the first switch can come once game time
        // reaches the interval. Time.time is scaled, so toggling halts while the time scale is
        // zero.
        if (Time.time - stateToggleTimestamp >= interval && stateAnimator.AnimationComplete())
        {
            bool inState = stateAnimator.InState(TrapState.In);
            stateAnimator.SetState(inState ? TrapState.Out : TrapState.In);
            stateToggleTimestamp = Time.time;
        }
    }
}
