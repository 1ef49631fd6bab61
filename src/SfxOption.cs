using UnityEngine;

// A subset of "weighted sfx options" meant to create variety in randomized sound pitch and in randomized selections from lists of sound clips
[System.Serializable]
public class SfxOption : IWeightedOption<SfxOption>
{
    [SerializeField]
    private AudioClip audioClip;
    [SerializeField]
    private AudioSource audioSource;
    [Range(0f, 1f)]
    [SerializeField]
    private float weight = 0.5f;
    [Range(0f, 1f)]
    [SerializeField]
    private float volume = 1f;
    [SerializeField]
    private Vector2 pitchMinMax = new Vector2(1f, 1f);

    public AudioClip AudioClip => audioClip;
    public AudioSource AudioSource => audioSource;
    public float Volume => volume;
    public float Weight => weight;

    /// <summary>
    /// Range is inclusive and the same value gives a fixed pitch, for example (1, 1).
    /// </summary>
    public float GetRandomPitch()
    {
        return Random.Range(pitchMinMax.x, pitchMinMax.y);
    }

    /// <summary>
    /// Overwrites the stored serialized values, so the option's own settings are lost.
    /// </summary>
    public void OverrideSettings(AudioSource groupAudioSource, float groupVolume, Vector2 groupPitchMinMax)
    {
        audioSource = groupAudioSource;
        volume = groupVolume;
        pitchMinMax = groupPitchMinMax;
    }
}
