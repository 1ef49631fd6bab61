/*
 * Turns on a chosen object and animator when the scare fires, and can switch both off again after
 * a delay; the inspector's odds are handed to the base class before base.Awake runs.
 */
using UnityEngine;


public class ActivateScare : JumpScare
{
    [SerializeField]
    private int triggerOdds = 2;
    [SerializeField]
    private GameObject gameObj;
    [SerializeField]
    private bool deactivateAfterTime;
    [SerializeField]
    private float deactivateTime = 3f;

    protected override void Awake()
    {
        TriggerOdds = triggerOdds;
        base.Awake();
    }

    protected override void DoScare()
    {
        if (gameObj != null) {
            gameObj.SetActive(true);
        }

        if (scareAnimator != null) {
            scareAnimator.enabled = true;
        }

        if (deactivateAfterTime) {
            // Deactivate runs deactivateTime seconds later and undoes both changes made above.
            DelayedActionController.StartAction(Deactivate, deactivateTime, this);
        }
    }

    private void Deactivate()
    {
        if (gameObj != null) {
            gameObj.SetActive(false);
        }

        if (scareAnimator != null) {
            scareAnimator.enabled = false;
        }
    }
}
