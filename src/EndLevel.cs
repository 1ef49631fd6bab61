/*
 * Invokes its UnityEvent the first time a Player-tagged collider enters the trigger; the once flag
 * ignores every later entry.
 */
using UnityEngine;
using UnityEngine.Events;

public class EndLevel : MonoBehaviour
{
    [SerializeField] private LevelProgressKey.AreaLevelType levelType;
    [SerializeField] private UnityEvent onEnterEvent;
    private          bool   once;

    private void OnTriggerEnter(Collider other)
    {
        if (once || !other.transform.CompareTag("Player"))
        {
            return;
        }

        once = true;
        onEnterEvent?.Invoke();
    }
}
