using UnityEngine;

// Music, and SfxGroup use this class to track pooled audio sources, along with time since a player heard a sfx group
public class SfxPlayData
{
    // Pool for audio sources to be re-used
    private ActiveComponentPool<AudioSource> audioSourcePool;

    // Keep track of the time that this sound was played, in the case that the sfxGroup is already played, we want to play a different sfxGroup
    public float Timestamp { get; private set; }

    public SfxPlayData(AudioSource audioSourcePrefab, Transform sfxOptionParent)
    {
        audioSourcePool = new ActiveComponentPool<AudioSource>(audioSourcePrefab, sfxOptionParent, 5);
    }

    public AudioSource GetAudioSource()
    {
        return audioSourcePool.Get();
    }

    /// <summary>
    /// Returns finished sources to the pool; goes backwards because Return removes from the list.
    /// </summary>
    public void DisableStoppedAudioSources()
    {
        for (var i = audioSourcePool.ActiveComponents.Count - 1; i >= 0; i--)
        {
            var audioSource = audioSourcePool.ActiveComponents[i];
            if (audioSource && !audioSource.isPlaying)
            {
                audioSourcePool.Return(audioSource);
            }
        }
    }

    /// <summary>
    /// Stops tracking sources that belong to a parent, for example before that parent is destroyed.
    /// </summary>
    public void DisableAudioSourcesOfTransform(Transform sfxParent)
    {
        for (var i = audioSourcePool.ActiveComponents.Count - 1; i >= 0; i--)
        {
            var audioSource = audioSourcePool.ActiveComponents[i];
            if (audioSource && audioSource.transform.parent == sfxParent)
            {
                audioSourcePool.Return(audioSource);
            }
        }
    }

    public void RefreshTimestamp()
    {
        // Unscaled time, so timestamps keep moving while the game is paused.
        Timestamp = Time.unscaledTime;
    }
}
