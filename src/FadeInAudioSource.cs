/*
 * Fades an AudioSource from silence up to its authored volume over fadeInDuration unscaled
 * seconds, and starts again from zero each time the component is enabled.
 */
using UnityEngine;
using Utility.Attribute;

/// 
/// Pseudo-non destructive way of fading the audio into a scene.
/// 
public class FadeInAudioSource : MonoBehaviour
{
    [GetComponent(SearchMode.Self)]
    [SerializeField]
    private AudioSource audioSource;
    [SerializeField]
    private float fadeInDuration = 1f;

    private float fadeInTime;
    private float initialVolume;

    private void Awake()
    {
        initialVolume = audioSource.volume;
        audioSource.volume = 0f;
    }

    private void OnEnable()
    {
        fadeInTime = 0.0f;
    }

    private void Update()
    {
        fadeInTime += Time.unscaledDeltaTime;
        float t = fadeInTime / fadeInDuration;
        // Mathf.Lerp clamps t, so the volume stays at the initial level once the duration has
        // passed.
        audioSource.volume = Mathf.Lerp(0f, initialVolume, t);
    }
}
