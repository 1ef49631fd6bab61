/*
 * A latch for callbacks. Callbacks subscribed before Trigger wait until it fires, and callbacks
 * subscribed afterwards run at once. The hash set means the same delegate is stored only once.
 * Reset re-arms the latch and drops any pending callbacks.
 */
using System;
using System.Collections.Generic;

public class OneTimeEvent
{
    private bool triggered;
    private HashSet<Action> callbacks = new();

    public void Subscribe(Action callback)
    {
        if (triggered)
        {
            callback?.Invoke();
        }
        else
        {
            callbacks.Add(callback);
        }
    }

    public void Trigger()
    {
        // The flag is set before the loop, so a callback that subscribes during the loop runs at
        // once and is not added to the set being enumerated.
        triggered = true;
        foreach (var callback in callbacks)
        {
            callback?.Invoke();
        }
        callbacks.Clear();
    }

    public void Reset()
    {
        triggered = false;
        callbacks.Clear();
    }
}
