/*
 * Plays the assigned Track when this event behaviour is triggered.
 */
using UnityEngine;

public class PlayTrackEvent : EventBehaviour
{
    [SerializeField]
    private Track track;

    protected override void TriggerEvent()
    {
        track.Play();
    }
}
