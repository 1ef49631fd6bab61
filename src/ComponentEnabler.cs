/*
 * Switches a fixed set of GameObjects, Behaviours and Colliders on or off together. All of them
 * are switched off in Awake unless DisableOnAwake is cleared.
 */
using UnityEngine;

public class ComponentEnabler : MonoBehaviour
{
    public GameObject[] GameObjects;
    public Behaviour[] Behaviours;
    public Collider[] Colliders;

    public bool DisableOnAwake = true;

    private void Awake()
    {
        if (DisableOnAwake)
        {
            DisableComponents();
        }
    }

    public void EnableComponents()
    {
        EnableComponents(true);
    }

    public void DisableComponents()
    {
        EnableComponents(false);
    }

    /// <summary>
    /// Each array is applied in full, in order: objects, then behaviours, then colliders.
    /// </summary>
    private void EnableComponents(bool enable)
    {
        foreach (var go in GameObjects)
        {
            go.SetActive(enable);
        }

        foreach (var behaviour in Behaviours)
        {
            behaviour.enabled = enable;
        }

        foreach (var col in Colliders)
        {
            col.enabled = enable;
        }
    }
}
