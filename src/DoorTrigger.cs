/*
 * On the first player entry, closes its closing doors and then opens its opening doors, so a door
 * listed in both ends open; later entries do nothing.
 */
using UnityEngine;

public class DoorTrigger : MonoBehaviour
{
    public Door[] DoorsToOpen;
    public Door[] DoorsToClose;

    private bool triggered;

    public void OnTriggerEnter(Collider other)
    {
        if (triggered || !other.gameObject.CompareTag("Player"))
            return;

        foreach (var door in DoorsToClose)
        {
            door.Open(false);
        }

        foreach (var door in DoorsToOpen)
        {
            door.Open(true);
        }

        triggered = true;
    }
}
