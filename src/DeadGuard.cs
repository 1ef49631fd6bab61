/*
 * A dead guard body that must be flipped before it can scare. Until Check runs, only the flip
 * trigger is live and the body emits. Check flips it once, swaps which trigger is live, enables
 * the weapon spawner and stops emitting. After that, DoScare shows the red face and plays the
 * Scare animation.
 */
using static SoundBridge;
using UnityEngine;

public class DeadGuard : JumpScare
{
    public GameObject RedFace;
    public Collider FlipBodyTrigger;
    public Collider ScareTrigger;
    public WeaponSpawner WeaponSpawner;
    public EmissionLerp EmissionLerp;
    private int initialLayer;
    private bool wasFlipped;

    private static readonly int Scare = Animator.StringToHash("Scare");
    private static readonly int Flip = Animator.StringToHash("Flip");

    protected override void Awake()
    {
        initialLayer = gameObject.layer;
        ScareTrigger.enabled = false;
        FlipBodyTrigger.enabled = true;
        WeaponSpawner.enabled = false;

        TriggerOdds = 20;
        base.Awake();
        StartEmission();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        // Sets the Flip trigger again so an already flipped guard goes back to that pose after
        // being re-enabled.
        if (wasFlipped) {
            scareAnimator.SetTrigger(Flip);
        }
    }

    private void StartEmission()
    {
        // Both tests use Unity's overloaded null check, so a destroyed guard or emitter is
        // skipped.
        if (this != null && EmissionLerp) {
            EmissionLerp.StartEmitting(false);
        }
    }

    protected override void DoScare()
    {
        RedFace.SetActive(true);
        scareAnimator.SetTrigger(Scare);
    }

    public void Check()
    {
        if (wasFlipped) {
            return;
        }

        Hooks.ArmorPickUpSfx.Play(transform.position);
        scareAnimator.SetTrigger(Flip);
        ScareTrigger.enabled = true;
        WeaponSpawner.enabled = true;
        FlipBodyTrigger.enabled = false;
        // Puts back the layer recorded in Awake.
        gameObject.layer = initialLayer;
        EmissionLerp.StopEmitting();
        wasFlipped = true;
    }
}
