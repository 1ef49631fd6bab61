/*
 * A weighted set of sound options. Each Play overload picks one option at random and broadcasts it
 * through PlaySfxGroup, with an optional position and parent, so a listener can play it. When
 * there are several options, the one picked last time is left out of the candidates. With
 * useGroupSettings on, inspector edits copy the group's source, volume and pitch range into every
 * option.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Sfx Group")]
public class SfxGroup : ScriptableObject
{
    public static event Action<SfxGroup, SfxOption, Vector3?, Transform> PlaySfxGroup = (_, _, _, _) => {};

    [Space(10)]
    [SerializeField]
    private SfxOption[] sfxOptions;
    
    // Group Settings
    [ Header("Group Settings")]
    [SerializeField]
    private bool useGroupSettings;
    [SerializeField]
    private AudioSource groupAudioSource;
    [Range(0f, 1f)]
    [SerializeField]
    private float groupVolume = 1f;
    [SerializeField]
    private Vector2 groupPitchMinMax = new Vector2(1f, 1f);

    private List<SfxOption> validSfxOptions = new List<SfxOption>();
    private SfxOption lastSfxOption;
    public SfxOption[] SfxOptions => sfxOptions;

    private void OnValidate()
    {
        if (!useGroupSettings)
        {
            return;
        }

        foreach(var sfxOption in sfxOptions)
        {
            sfxOption.OverrideSettings(groupAudioSource, groupVolume, groupPitchMinMax);
        }
    }

    private void OnEnable()
    {
        // A missing or empty array is replaced by one null slot, so the array always has at least
        // one element.
        if (sfxOptions == null || (sfxOptions.Length < 1))
        {
            sfxOptions = new SfxOption[1];
        }

        // Selection state is reset whenever the asset is enabled, so the previous pick is
        // forgotten.
        validSfxOptions.Clear();
        lastSfxOption = null;
    }

    // Resets the static event once when a play session starts, so listeners from an earlier play
    // session are dropped.
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void ResetPlaySfxGroup()
    {
        PlaySfxGroup = (_, _, _, _) => {};
    }

    [ContextMenu("Play")]
    public void Play()
    {
        // default passes null for both the position and the parent.
        PlaySfxGroup.Invoke(this, GetRandomSfxOption(), default, default);
    }

    public void Play(Vector3 position)
    {
        PlaySfxGroup.Invoke(this, GetRandomSfxOption(), position, default);
    }

    public void Play(Vector3 position, Transform parent)
    {
        PlaySfxGroup.Invoke(this, GetRandomSfxOption(), position, parent);
    }

    public void Play(Transform parent)
    {
        PlaySfxGroup.Invoke(this, GetRandomSfxOption(), default, parent);
    }

    private SfxOption GetRandomSfxOption()
    {
        validSfxOptions.Clear();
        // For example, with options A, B and C and B picked last time, only A and C are
        // candidates. A lone option is always a candidate.
        if (sfxOptions.Length < 2)
        {
            validSfxOptions.AddRange(sfxOptions);
        }
        else
        {
            foreach(var sfxOption in sfxOptions)
            {
                if (sfxOption != lastSfxOption)
                {
                    validSfxOptions.Add(sfxOption);
                }
            }
        }

        var nextSfxOption = IWeightedOption<SfxOption>.GetRandomOption(validSfxOptions);
        lastSfxOption = nextSfxOption;
        return nextSfxOption;
    }
}
