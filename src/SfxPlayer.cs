/*
 * Plays pooled sound effects. On Awake it loads every SfxGroup once into a static cache, builds a
 * holder object per group and option, and maps each option to its play data. It then listens to
 * the static SfxGroup play event and to its own static stop event. Each frame it lets every play
 * data disable sources that have stopped. StopSfxOfTransform reaches every live instance through
 * the shared static event.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

//This class handles the audio source objects in the hierarchy, as well as their relative placement
[UsedImplicitly]
public class SfxPlayer : MonoBehaviour
{
    private Dictionary<SfxOption, SfxPlayData> sfxOptionPlayData = new();
    private static SfxGroup[] allSfxGroups;
    private const float SfxOverlapThreshold = 0.1f;
    private static Action<Transform> stopSfxOfTransformEvent = _ => { };

    private void Awake()
    {
        // The loaded groups are static, so later instances reuse them instead of loading from
        // Resources again.
        if (allSfxGroups == null)
            allSfxGroups = Resources.LoadAll<SfxGroup>("SfxGroups");

        foreach (SfxGroup group in allSfxGroups)
        {
            GameObject groupHolder = new GameObject(group.name ?? "");
            groupHolder.transform.SetParent(transform);
            foreach (SfxOption option in group.SfxOptions)
            {
                GameObject optionHolder = new GameObject(option.AudioClip.name ?? "");
                optionHolder.transform.SetParent(groupHolder.transform);
                SfxPlayData playData = new SfxPlayData(option.AudioSource, optionHolder.transform);
                // Dictionary.Add throws if the same option appears twice across the groups.
                sfxOptionPlayData.Add(option, playData);
            }
        }

        SfxGroup.PlaySfxGroup += OnPlaySfxGroup;
        stopSfxOfTransformEvent += OnStopSfxOfTransform;
    }

    private void OnDestroy()
    {
        SfxGroup.PlaySfxGroup -= OnPlaySfxGroup;
        stopSfxOfTransformEvent -= OnStopSfxOfTransform;
    }

    private void Update()
    {
        foreach ((SfxOption _, SfxPlayData playData) in sfxOptionPlayData)
        {
            playData.DisableStoppedAudioSources();
        }
    }

    /// <summary>
    ///     Triggered when an SfxGroup is played, used to check if any of the specific SfxOptions inside the SfxGroup were
    ///     triggered.
    /// </summary>
    private void OnPlaySfxGroup(SfxGroup sfxGroup, SfxOption sfxOption, Vector3? position, Transform parent)
    {
        //If SfxOption exists in dictionary, play its sound
        if (!sfxOptionPlayData.TryGetValue(sfxOption, out SfxPlayData playData) ||
            Time.unscaledTime - playData.Timestamp < SfxOverlapThreshold ||
            parent && !parent.gameObject.activeInHierarchy)
            return;

        //Play audio source
        AudioSource audioSource = playData.GetAudioSource();
        // A source that is not active and enabled is skipped, and the timestamp stays unchanged.
        if (!audioSource.isActiveAndEnabled)
            return;

        //Update audio source references
        audioSource.clip = sfxOption.AudioClip;
        audioSource.volume = sfxOption.Volume;
        audioSource.pitch = sfxOption.GetRandomPitch();
        if (parent)
            audioSource.transform.SetParent(parent);

        // With no position, the sound sits at the origin of its current parent, which is the given
        // parent if one was passed.
        if (position != null)
            audioSource.transform.position = position.Value;
        else
            audioSource.transform.localPosition = Vector3.zero;

        audioSource.Play();
        // The timestamp is set only after a real play, so only played sounds start the overlap
        // window.
        playData.RefreshTimestamp();
    }

    private void OnStopSfxOfTransform(Transform sfxParent)
    {
        foreach ((SfxOption _, SfxPlayData playData) in sfxOptionPlayData)
        {
            playData.DisableAudioSourcesOfTransform(sfxParent);
        }
    }

    public static void StopSfxOfTransform(Transform transform)
    {
        // Reaches every SfxPlayer subscribed in Awake, each of which disables its sources under
        // that transform.
        stopSfxOfTransformEvent.Invoke(transform);
    }
}
