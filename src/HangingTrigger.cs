/*
 * Shows the hanging man, fires his Scare animation and plays a sound at his transform; a missing
 * object or animator makes the scare do nothing.
 */
using static SoundBridge;
using UnityEngine;


public class HangingTrigger : JumpScare
{
    [SerializeField]
    private GameObject hangingMan;

    private static readonly int Scare = Animator.StringToHash("Scare");

    protected override void Awake()
    {
        TriggerOdds = 2;
        base.Awake();
    }

    protected override void DoScare()
    {
        if (hangingMan == null || scareAnimator == null) {
            return;
        }

        hangingMan.SetActive(true);
        scareAnimator.SetTrigger(Scare);
        Hooks.HangingManSfx.Play(hangingMan.transform);
    }
}
