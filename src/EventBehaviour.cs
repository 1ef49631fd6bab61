/*
 * Base for components that run one action at a chosen Unity lifecycle point. The serialized
 * eventType selects Awake, OnEnable, Start, OnDisable or OnDestroy, and only that callback calls
 * the subclass's TriggerEvent. A subclass that overrides one of these virtual methods must call
 * base, or the trigger at that point is lost.
 */
using UnityEngine;

public abstract class EventBehaviour : MonoBehaviour
{
    [SerializeField]
    private EventType eventType;

    private enum EventType
    {
        Awake, Enable, Start, Disable, Destroy
    }

    protected abstract void TriggerEvent();

    protected virtual void Awake()
    {
        if (eventType == EventType.Awake)
        {
            TriggerEvent();
        }
    }

    protected virtual void OnEnable()
    {
        if (eventType == EventType.Enable)
        {
            TriggerEvent();
        }
    }

    protected virtual void Start()
    {
        if (eventType == EventType.Start)
        {
            TriggerEvent();
        }
    }

    protected virtual void OnDisable()
    {
        if (eventType == EventType.Disable)
        {
            TriggerEvent();
        }
    }

    protected virtual void OnDestroy()
    {
        if (eventType == EventType.Destroy)
        {
            TriggerEvent();
        }
    }
}
