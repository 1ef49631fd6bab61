/*
 * Runs an action after a set number of Update calls. Start replaces any pending action, and Stop
 * cancels it.
 */
using System;

public class FrameDelayedAction
{
	private int currentFrame;
	private int framesActive;
	private Action delayedAction;
	public bool InProgress => delayedAction != null;

	public FrameDelayedAction(int framesActive)
	{
		this.framesActive = framesActive;
	}
	public void Start(Action action)
	{
		currentFrame = 0;
		delayedAction = action;
	}
	public void Stop()
	{
		delayedAction = null;
	}
	public void Update()
	{
		if (delayedAction != null)
		{
			// The check comes before the increment, so with framesActive 1 the action runs on the
			// third Update after Start.
			if (currentFrame > framesActive)
			{
				delayedAction?.Invoke();
				Stop();
			}
			else
			{
				currentFrame++;
			}
		}
	}
}
