/*
 * Switches the listed objects on and off once, after a timer or on an outside call, then raises an
 * event.
 */
using UnityEngine;
using UnityEngine.Events;

public class TimedActivation : MonoBehaviour
{
    public GameObject[] ObjectsToActivate;
    public GameObject[] ObjectsToDeactivate;
    public float TimeToActivate = 5f;

    public float CurrentTime { get; set; }

    /// <summary>
    /// Copied from TimeToActivate in Awake. As a public field it can be changed at run time.
    /// </summary>
    [HideInInspector] public float CurrentTimeToActivate;
    
    public UnityEvent TimedActivationEvent = new UnityEvent();
    
    private bool activationTriggered;

    private void Awake()
    {
        CurrentTimeToActivate = TimeToActivate;
    }

    private void Update()
    {
        if (activationTriggered)
        {
            enabled = false;
            return;
        }
        
        CurrentTime += Time.deltaTime;

        // The comparison is strict: with 5, the trigger fires on the first frame past 5 seconds of
        // scaled time.
        if (CurrentTime > CurrentTimeToActivate)
        {
            TriggerActivation();
        }
    }

    public void TriggerActivation()
    {
        // Runs only once. The flag is set before the event, so listeners that call back return
        // early.
        if (activationTriggered) return;

        foreach (var obj in ObjectsToActivate)
        {
            obj.SetActive(true);
        }
        
        // Deactivation runs second, so an object in both lists ends up inactive.
        foreach (var obj in ObjectsToDeactivate)
        {
            obj.SetActive(false);
        }

        activationTriggered = true;
        
        TimedActivationEvent.Invoke();
    }
}
