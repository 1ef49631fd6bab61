/*
 * Lets the target Behaviour run one more frame, then disables it and this component on the second
 * Update.
 */
using UnityEngine;

public class DisableComponentAfterOneFrame : MonoBehaviour
{
    public Behaviour Behavior;
    private bool frameSkipped;

    void Update()
    {
        if (frameSkipped)
        {
            if (Behavior != null)
            {
                Behavior.enabled = false;
            }
	        enabled = false;
        }
        else
        {
            frameSkipped = true;
        }
    }
}
