/*
 * Base for components that report whether their condition holds through HasCondition.
 */
using UnityEngine;

public abstract class ConditionalBehaviour : MonoBehaviour
{
    public abstract bool HasCondition();
}
