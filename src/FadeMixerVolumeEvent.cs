/*
 * When the event fires, asks every mixer fader bound to volumeParam to fade to fadeVolume, on a 0
 * to 1 scale, over fadeDuration seconds.
 */
using UnityEngine;

// Triggers fade at Mixer to target volume
public class FadeMixerVolumeEvent : EventBehaviour
{
    [Range(0f, 1f)]
    [SerializeField]
    private float fadeVolume = 1f;
    [SerializeField]
    private float fadeDuration = 1f;
    [SerializeField]
    private VolumeParamType volumeParam;

    protected override void TriggerEvent()
    {
        MixerVolumeFader.FadeToVolume(volumeParam, fadeVolume, fadeDuration);
    }
}
