/*
 * A callback run once after a delay. The delay is measured by adding Time.deltaTime on each Update
 * call, which the owner of the object must make every frame.
 */
using System;
using UnityEngine;

public class DelayedAction
{
    private Action actionToExecute;
    private object actionOwner;
    private string ownerName;

    public float CurrentActionTime { get; private set; }
    public float TotalActionTime { get; }
    public bool Executed { get; private set; }

    public DelayedAction(float delayTime, Action callback, object owner)
    {
        this.CurrentActionTime = 0;
        this.TotalActionTime = delayTime;
        this.actionToExecute = callback;
        this.actionOwner = owner;
        // Owner may be null here; its name is stored for error logs.
        this.ownerName = this.actionOwner?.ToString() ?? "null";
    }

    public void Update()
    {
        if (Executed) return;

        CurrentActionTime += Time.deltaTime;

        if (CurrentActionTime < TotalActionTime) return;

        // Marking it executed before invoking ensures it never runs twice. A callback exception is
        // logged with the owner name and not rethrown.
        Stop();
        try
        {
            actionToExecute();
        }
        catch (Exception e)
        {
            Debug.LogError($"Delayed Action Exception from {ownerName}! {e}");
        }
    }

    public bool IsSameAction(object owner, Action action)
    {
        // Owners are compared by reference and callbacks by delegate equality.
        return owner == actionOwner && actionToExecute == action;
    }

    public bool IsSameOwner(object owner)
    {
        return owner == actionOwner;
    }

    public void Stop() 
    {
        Executed = true;
    }
}
