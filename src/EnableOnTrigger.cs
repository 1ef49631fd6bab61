/*
 * When a Player-tagged collider enters, turns its listed objects on and others off, on every
 * entry; with startDisabled, the objects to turn on are hidden in Awake first.
 */
using UnityEngine;

public class EnableOnTrigger : MonoBehaviour
{
    [SerializeField] private bool startDisabled = true;
    [SerializeField] private GameObject[] objectsToEnable;
    [SerializeField] private GameObject[] objectsToDisable;

    private void Awake()
    {
        if (!startDisabled)
            return;

        foreach (var go in objectsToEnable)
        {
            go.gameObject.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player"))
            return;

        
        foreach (var go in objectsToEnable)
        {
            go.gameObject.SetActive(true);
        }

        
        // Disabling runs after enabling, so an object in both lists ends off.
        foreach (var go in objectsToDisable)
        {
            go.gameObject.SetActive(false);
        }
    }
}
