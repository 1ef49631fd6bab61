/*
 * Relays animation clip events to static events. Each event starts with an empty handler, so
 * Invoke has a target even with no subscribers.
 */
using System;
using UnityEngine;

public class IKAnimationEvents : MonoBehaviour
{
	public static event Action<string> BeginActiveFramesEvent = _ => { };
	public static event Action<string> EndActiveFramesEvent = _ => { };
	public static event Action<string> PerformActionEvent = _ => { };

	public void AnimationEvent_BeginActiveFrames(string eventName)
	{
		BeginActiveFramesEvent.Invoke(eventName);
	}

	public void AnimationEvent_EndActiveFrames(string eventName)
	{
		EndActiveFramesEvent.Invoke(eventName);
    }

    public void AnimationEvent_PerformAction(string eventName)
    {
        PerformActionEvent.Invoke(eventName);
    }
}
