/*
 * Logs each enable and disable of its game object, with the object's name.
 */
using UnityEngine;

public class UnityLifecycleDebugger : MonoBehaviour
{
    private void OnEnable()
    {
        Debug.Log("--> Enable " + gameObject.name);
    }

    private void OnDisable()
    {
        Debug.Log("--> Disable " + gameObject.name);
    }
}
