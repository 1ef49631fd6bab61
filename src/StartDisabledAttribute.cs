using UnityEngine;

/// <summary>
/// This attribute when added to a component immediately disables that component's GameObject to save on wasting
/// execution at Awake/Start. The component decorated with this attribute will be at a disabled state by default.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Class)]
public class StartDisabledAttribute : PropertyAttribute {}
