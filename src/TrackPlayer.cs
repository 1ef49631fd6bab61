using System;
using System.Collections.Generic;
using UnityEngine;

//This class handles the audio source objects in the hierarchy, as well as their relative placement
public class TrackPlayer : MonoBehaviour
{
    private static event Action ResetTrackPlayersEvent = () => { };

    [SerializeField]
    private Track.TrackType trackType;

    [SerializeField]
    private AudioSource[] audioSources;

    /// <summary>
    /// Playback positions of looped tracks, kept so switching back resumes where they stopped.
    /// </summary>
    private readonly Dictionary<Track, float> trackStartTimes = new();
    private TrackPlayData lastTrackPlayData;
    private TrackPlayData currentTrackPlayData;
    private float crossFadeTime;
    private const float CrossFadeDuration = 5f;

    private void OnValidate()
    {
        if (audioSources == null || audioSources.Length < 1)
            audioSources = GetComponents<AudioSource>();
    }

    private void Awake()
    {
        // Update only runs during a cross fade, so the component starts disabled and turns itself
        // on when one begins.
        enabled = false;
        ResetTrackPlayersEvent += OnResetTrackPlayers;
        Track.PlayTrackEvent += OnPlayTrack;
    }

    private void OnDestroy()
    {
        ResetTrackPlayersEvent -= OnResetTrackPlayers;
        Track.PlayTrackEvent -= OnPlayTrack;
    }

    private void Update()
    {
        //Cross fade cycle
        crossFadeTime += Time.unscaledDeltaTime;
        // With a 5 second fade, 2.5 seconds in gives t = 0.5, halfway between the old and new
        // volumes.
        float t = crossFadeTime / CrossFadeDuration;
        lastTrackPlayData.FadeVolume(t);
        currentTrackPlayData.FadeVolume(t);
        if (t > 1f)
            EndCrossFade();
    }

    public static void ResetTrackPlayers()
    {
        ResetTrackPlayersEvent();
    }

    private void OnResetTrackPlayers()
    {
        // The fade is ended first so the outgoing source's position is stored before the stored
        // times are cleared.
        EndCrossFade();
        foreach (AudioSource audioSource in audioSources)
        {
            audioSource.Stop();
            audioSource.clip = null;
        }
        trackStartTimes.Clear();
        lastTrackPlayData = null;
        currentTrackPlayData = null;
    }

    private void OnPlayTrack(Track track)
    {
        if (track.GetTrackType() != trackType)
            return;

        //If current track is the same one being played again, resume playback instead
        if (currentTrackPlayData != null && currentTrackPlayData.Track == track)
        {
            // Replaying the current track resumes it if it has stopped, rather than restarting or
            // cross fading it.
            if (!currentTrackPlayData.AudioSource.isPlaying)
                currentTrackPlayData.AudioSource.Play();

            return;
        }

        // The previous outgoing track is about to lose its reference, so its position is saved
        // now.
        StoreTrackStartTime(lastTrackPlayData);

        lastTrackPlayData = currentTrackPlayData;
        lastTrackPlayData?.SetTargetVolume(0f);

        //We cross fade when there is already playback and we aren't fading in
        if (lastTrackPlayData is { AudioSource: { isPlaying: true } })
        {
            lastTrackPlayData.SetStartVolumeToCurrent();
            crossFadeTime = 0f;
            enabled = true;
        }

        AudioSource newAudioSource = null;
        foreach (AudioSource audioSource in audioSources)
        {
            // Picks the first source not used by the outgoing track, so at least two sources are
            // needed for a cross fade.
            if (lastTrackPlayData is not null && lastTrackPlayData.AudioSource == audioSource)
                continue;

            newAudioSource = audioSource;
            break;
        }

        currentTrackPlayData = new TrackPlayData(track, newAudioSource);
        if (newAudioSource.isPlaying)
            newAudioSource.Stop();

        //Update audio source that the new track will be playing on
        newAudioSource.clip = track.AudioClip;
        newAudioSource.loop = track.Loop;
        // Without a playing outgoing track, the new one starts at full volume; otherwise it starts
        // silent and fades in.
        newAudioSource.volume = lastTrackPlayData is { AudioSource: { isPlaying: true } } ? 0f : track.Volume;
        // Stored times outside 0 to the clip length are ignored, so the track starts from the
        // beginning instead.
        if (track.Loop && trackStartTimes.TryGetValue(track, out float startTime) && startTime > 0f && startTime < track.AudioClip.length)
            newAudioSource.time = startTime;
        else
            newAudioSource.time = 0f;

        newAudioSource.Play();
    }

    private void StoreTrackStartTime(TrackPlayData trackPlayData)
    {
        //If this is a looping track, store how far we got into it for next time we replay it
        if (trackPlayData != null && trackPlayData.Track.Loop && trackPlayData.AudioSource.time > 0f)
            if (!trackStartTimes.TryAdd(trackPlayData.Track, trackPlayData.AudioSource.time))
                trackStartTimes[trackPlayData.Track] = trackPlayData.AudioSource.time;
    }

    /// <summary>
    /// Saves the outgoing track's position, silences and stops it, and snaps the new track to its
    /// target volume.
    /// </summary>
    private void EndCrossFade()
    {
        if (lastTrackPlayData != null)
        {
            StoreTrackStartTime(lastTrackPlayData);

            lastTrackPlayData.AudioSource.volume = 0f;
            lastTrackPlayData.AudioSource.Stop();
        }

        if (currentTrackPlayData != null)
            currentTrackPlayData.AudioSource.volume = currentTrackPlayData.TargetVolume;

        enabled = false;
    }
}
