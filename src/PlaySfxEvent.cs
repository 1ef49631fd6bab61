/*
 * When the event fires, plays sfxGroup at this object's position, attached to this transform
 * unless attachToTransform is off.
 */
using UnityEngine;

public class PlaySfxEvent : EventBehaviour
{
    [SerializeField]
    private bool attachToTransform = true;
    [SerializeField]
    private SfxGroup sfxGroup;
    
    protected override void TriggerEvent()
    {
        var attachedTransform = attachToTransform ? transform : null;
        sfxGroup.Play(transform.position, attachedTransform);
    }
}
