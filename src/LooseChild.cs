/*
 * Detaches itself from a LooseParent found above it at Start, yet stays active only while both its
 * own enabled state and the parent's are on. preserveState blocks the OnEnable and OnDisable that
 * UpdateState's own SetActive triggers, so that change is not recorded as the child's own state.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class LooseChild : MonoBehaviour
{
    private LooseParent myLooseParent;
    private bool initialized;
    private bool activeSelf;
    private bool preserveState;

    private void Start()
    {
        Initialize();
    }

    private void OnDestroy()
    {
        if (myLooseParent) myLooseParent.RemoveChild(this);
    }

    private void OnEnable()
    {
        if (preserveState) return;

        activeSelf = true;
        UpdateState();
    }

    private void OnDisable()
    {
        if (preserveState) return;

        activeSelf = false;
        UpdateState();
    }

    public void Initialize()
    {
        if (initialized) return;

        myLooseParent = GetComponentInParent<LooseParent>();
        if (!myLooseParent) return;

        myLooseParent.AddChild(this);
        initialized = true;
    }

    public void UpdateState()
    {
        if (myLooseParent == null) return;

        preserveState = true;
        gameObject.SetActive(activeSelf && myLooseParent.ActiveSelf);
        preserveState = false;
    }
}
