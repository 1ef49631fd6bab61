/*
 * Holds one track's fade on one audio source, moving its volume from StartVolume to TargetVolume
 * as FadeVolume is given a progress from 0 to 1.
 */
using UnityEngine;

public class TrackPlayData
{
    public Track Track { get; }

    public AudioSource AudioSource { get; }

    public float StartVolume { get; private set; }

    public float TargetVolume { get; private set; }

    public TrackPlayData(Track track, AudioSource audioSource)
    {
        Track = track;
        AudioSource = audioSource;
        bool isAudioPlaying = audioSource.isPlaying && audioSource.clip == track.AudioClip;
        // Picks up the current level only if this source is already playing the same clip;
        // otherwise the fade starts from silence.
        StartVolume = isAudioPlaying ? AudioSource.volume : 0f;
        TargetVolume = track.Volume;
    }

    public void FadeVolume(float t)
    {
        // Mathf.Lerp clamps t to 0–1; for example, start 0, target 0.8 and t 0.5 give 0.4.
        AudioSource.volume = Mathf.Lerp(StartVolume, TargetVolume, t);
    }

    public void SetStartVolumeToCurrent()
    {
        // Lets a fade-out start from whatever level the source has now.
        StartVolume = AudioSource.volume;
    }

    public void SetTargetVolume(float targetVolume)
    {
        TargetVolume = targetVolume;
    }
}
