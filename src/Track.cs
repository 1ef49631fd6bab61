/*
 * Music or ambience asset. Play raises the static PlayTrackEvent with the track itself, leaving
 * playback to whatever listens. The clip, volume and loop flag are read-only settings.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Track")]
public class Track : ScriptableObject
{
    public enum TrackType
    {
        Music,
        Ambience
    }

    /// <summary>
    /// Starts with an empty handler so Play can raise it without a null check.
    /// </summary>
    public static event Action<Track> PlayTrackEvent = _ => { };

    [SerializeField]
    private TrackType trackType;

    [SerializeField]
    private AudioClip audioClip;

    [SerializeField]
    [Range(0f, 1f)]
    private float volume = 1f;

    [SerializeField]
    private bool loop;

    public TrackType GetTrackType()
    {
        return trackType;
    }

    public AudioClip AudioClip => audioClip;

    public float Volume => volume;

    public bool Loop => loop;

    public void Play()
    {
        PlayTrackEvent(this);
    }
}
