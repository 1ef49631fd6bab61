/*
 * Runs a timed area effect. Its visual grows from zero to full size over the first second, and the
 * status trigger turns on after that grace second. Once the duration passes or Stop is called, the
 * visual shrinks over one second and the parent object is destroyed. A static set of live areas
 * lets a new non-overlapping area destroy itself in Start when another active non-overlapping area
 * sits within 0.9 units.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class LingeringAreaOfEffect : MonoBehaviour
{
    [SerializeField] private MonoBehaviour statusTriggerArea;
    [SerializeField] private GameObject areaEffect;
    [SerializeField] private float duration = 10.0f;
    public bool AllowOverlap;
    
    private static readonly HashSet<LingeringAreaOfEffect> AllLingeringAreas = new();
    
    private const float GracePeriod = 1.0f;

    private float currentOverallTime;
    private float currentStopTime;
    private bool stopping;
    private Vector3 targetSize;

    private const float DuplicateCheckRadius = 0.9f;

    private void Awake()
    {
        // The authored scale becomes the grow target; starting at zero hides the effect until
        // Update scales it up.
        targetSize = areaEffect.transform.localScale;
        areaEffect.transform.localScale = Vector3.zero;
        AllLingeringAreas.Add(this);
    }

    private void OnDestroy()
    {
        AllLingeringAreas.Remove(this);
    }
    
    private void Start()
    {
        if (AllowOverlap) return;

        foreach (var currentLingeringAreas in AllLingeringAreas)
        {
            if (currentLingeringAreas == null) continue;
            if (currentLingeringAreas == this) continue;
            if (currentLingeringAreas.stopping) continue;
            if (currentLingeringAreas.AllowOverlap) continue;
            
            float distance = Vector3.Distance(transform.position, currentLingeringAreas.transform.position);
            
            if (distance > DuplicateCheckRadius) continue;

            AllLingeringAreas.Remove(this);
            // Destroys the parent object, so this component sits on a child of the object that
            // owns the whole area.
            Destroy(transform.parent.gameObject);
            break;
        }
    }
    

    // Visually fade in and out
    private void Update()
    {
        currentOverallTime += Time.deltaTime;
        if (currentOverallTime > duration && !stopping) Stop();
        // Example: with a duration of 10, the trigger is live from 1 s until 10 s.
        statusTriggerArea.enabled = currentOverallTime > GracePeriod && !stopping;
        
        if (stopping)
        {
            currentStopTime += Time.deltaTime;

            // Lerp clamps its factor, so the scale stays at zero until the destroy below takes
            // effect.
            areaEffect.transform.localScale = Vector3.Lerp(targetSize, Vector3.zero, currentStopTime / GracePeriod);

            if (currentStopTime > GracePeriod)
            {
                Destroy(transform.parent.gameObject);
            }
        }
        else
        {
            areaEffect.transform.localScale = Vector3.Lerp(Vector3.zero, targetSize, currentOverallTime / GracePeriod);
        }
    }
    
    public void Stop()
    {
        stopping = true;
    }
}
