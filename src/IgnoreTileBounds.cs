/*
 * Deactivates its own GameObject on Awake when disableSelf is set in the inspector.
 */
using UnityEngine;

public class IgnoreTileBounds : MonoBehaviour
{
    [SerializeField]
    private bool disableSelf;

    private void Awake()
    {
        if (disableSelf) gameObject.SetActive(false);
    }
}
