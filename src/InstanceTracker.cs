using System;
using System.Collections.Generic;

/// <summary>
/// Registry of the live instances of T. A listener hears of every instance added or removed
/// after it registers, and at once of those already present.
/// </summary>
public static class InstanceTracker<T>
{
    private static readonly List<T> instances = new List<T>();

    private static event Action<T> InstanceAddedEvent = delegate { };
    private static event Action<T> InstanceRemovedEvent = delegate { };

    public static void AddInstance(T instance)
    {
        if (instances.Contains(instance))
        {
            return;
        }

        instances.Add(instance);
        InstanceAddedEvent(instance);
    }

    public static void RemoveInstance(T instance)
    {
        if (!instances.Remove(instance))
        {
            return;
        }

        InstanceRemovedEvent(instance);
    }

    public static void RegisterListener(Action<T> onAdded, Action<T> onRemoved)
    {
        InstanceAddedEvent += onAdded;
        InstanceRemovedEvent += onRemoved;

        if (onAdded == null)
        {
            return;
        }

        // A copy, because a listener may add or remove instances.
        foreach (T instance in instances.ToArray())
        {
            onAdded(instance);
        }
    }

    public static void UnregisterListener(Action<T> onAdded, Action<T> onRemoved)
    {
        InstanceAddedEvent -= onAdded;
        InstanceRemovedEvent -= onRemoved;
    }
}
