/*
 * Fades an exposed audio mixer parameter, named after volumeParam, to a target level. FadeToVolume
 * broadcasts through a static event to every fader. Only matching faders read the current value,
 * convert the 0 to 1 target to decibels and enable themselves. Update then moves the parameter
 * along fadeCurve in unscaled time and disables the fader when the curve reaches 1.
 */
using System;
using UnityEngine;
using UnityEngine.Audio;

// Used to adjust audio mixer volume at exposed parameters.
public class MixerVolumeFader : MonoBehaviour
{
    private static event Action<VolumeParamType, float, float> fadeToVolumeEvent = (_, _, _) => {};

    [SerializeField]
    private VolumeParamType volumeParam;
    [SerializeField]
    private AudioMixer audioMixer;
    [SerializeField]
    private AnimationCurve fadeCurve;

    private string ParamName => $"{volumeParam}";

    private float fadeTime;
    private float fadeDuration;
    private float startVolume;
    private float targetVolume;

    private void Awake()
    {
        enabled = false;
        fadeToVolumeEvent += OnFadeToVolume;
    }

    private void OnDestroy()
    {
        fadeToVolumeEvent -= OnFadeToVolume;
    }

    private void Update()
    {
        fadeTime += Time.unscaledDeltaTime;
        var fadePercent = fadeCurve.Evaluate(fadeTime / fadeDuration);
        var newVolume = Mathf.Lerp(startVolume, targetVolume, fadePercent);
        audioMixer.SetFloat(ParamName, newVolume);

        // The fade finishes only when the curve value reaches 1, so fadeCurve must end at 1 or
        // higher, or the component stays enabled.
        if (fadePercent < 1f)
        {
            return;
        }

        audioMixer.SetFloat(ParamName, targetVolume);
        enabled = false;
    }

    private void OnFadeToVolume(VolumeParamType volumeParamType, float targetVolumeParam, float fadeDurationParam)
    {
        if (volumeParamType != volumeParam)
        {
            return;
        }

        float currentVolume;
        audioMixer.GetFloat(ParamName, out currentVolume);

        startVolume = currentVolume;
        // The target is floored at 0.01 so the logarithm stays finite. 0.01 maps to -80 dB, 0.5 to
        // about -12 dB and 1 to 0 dB.
        targetVolumeParam = Mathf.Clamp(targetVolumeParam, 0.01f, targetVolumeParam);
        targetVolume = GetVolumeScale(targetVolumeParam);
        fadeDuration = fadeDurationParam;
        fadeTime = 0f;

        // Durations of 0.001 seconds or less are applied by one immediate Update call instead of
        // enabling the component.
        if (fadeDurationParam > 0.001f)
        {
            enabled = true;
        }
        else
        {
            Update();
        }
    }

    public static void FadeToVolume(VolumeParamType volumeParamType, float targetVolume, float fadeDuration)
    {
        fadeToVolumeEvent.Invoke(volumeParamType, targetVolume, fadeDuration);
    }

    private static float GetVolumeScale(float val)
    {
        return Mathf.Log10(val) * 40f;
    }
}
