/*
 * Stores a target transform, following one TargetSetter redirect: a transform carrying a
 * TargetSetter is replaced by that setter's target, and null clears it.
 */
using UnityEngine;

public class TargetReceiver : MonoBehaviour
{
    public Transform Target { get; private set; }
    
    public void SetTarget(Transform target)
    {
        if (target == null)
        {
            Target = null;
            return;
        }
        
        if (target.TryGetComponent(out TargetSetter targetSetter))
            Target = targetSetter.Target;
        else
            Target = target;
    }
}
