/*
 * Singleton that holds pending DelayedActions and ticks each of them every frame. The static
 * methods pass through to the instance and do nothing without one, in which case HasAction returns
 * false. Starting an action with a non-null owner first stops the same action for the same owner,
 * so each pair has at most one pending run. Actions with a null owner never replace each other.
 * Disabling the controller stops and drops every pending action.
 */
using System;
using System.Collections.Generic;

public class DelayedActionController : ProtectedSingletonBehavior<DelayedActionController>
{
    private readonly List<DelayedAction> delayedActions = new List<DelayedAction>();

    private void OnDisable()
    {
        foreach (var delayedAction in delayedActions)
        {
            delayedAction.Stop();
        }

        delayedActions.Clear();
    }

    private void Update()
    {
        // Iterating backwards lets RemoveAt run without skipping entries. Actions that callbacks
        // add are appended past the current index and first tick next frame. An action that
        // executes this frame is removed on the next one.
        for (var i = delayedActions.Count - 1; i >= 0; i--)
        {
            var action = delayedActions[i];
            if (action.Executed)
            {
                delayedActions.RemoveAt(i);
            }
            else
            {
                action.Update();
            }
        }
    }

    public static void StartAction(Action action, float delay, object owner)
    {
        if (Instance)
        {
            Instance.DoStartAction(action, delay, owner);
        }
    }

    private void DoStartAction(Action action, float delay, object owner)
    {
        if (owner != null)
        {
            DoStopAction(action, owner);
        }

        delayedActions.Add(new DelayedAction(delay, action, owner));
    }

    public static void StopAction(Action action, object owner)
    {
        if (Instance)
        {
            Instance.DoStopAction(action, owner);
        }
    }

    private void DoStopAction(Action action, object owner)
    {
        // Only marks matches as stopped. Update removes them on its next pass.
        for (var i = delayedActions.Count - 1; i >= 0; --i)
        {
            var delayedAction = delayedActions[i];
            if (delayedAction.IsSameAction(owner, action))
            {
                delayedAction.Stop();
            }
        }
    }

    public static bool HasAction(Action action, object owner)
    {
        return Instance && Instance.ActionInProgress(action, owner);
    }
    
    private bool ActionInProgress(Action action, object owner)
    {
        // Does not check Executed, so an action that was stopped or ran this frame still counts
        // until Update removes it.
        for (var i = delayedActions.Count - 1; i >= 0; --i)
        {
            if (delayedActions[i].IsSameAction(owner, action))
            {
                return true;
            }
        }

        return false;
    }
    
    public static void StopOwnerActions(object owner)
    {
        if (Instance)
        {
            Instance.DoStopOwnerActions(owner);
        }
    }

    private void DoStopOwnerActions(object owner)
    {
        for (var i = delayedActions.Count - 1; i >= 0; --i)
        {
            var delayedAction = delayedActions[i];
            if (delayedAction.IsSameOwner(owner))
            {
                delayedAction.Stop();
            }
        }
    }
}
