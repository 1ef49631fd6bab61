/*
 * Keeps its collider off when enabled, turns it on for a 0.05s window once TimeDelay has passed,
 * and then keeps it off.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class DelayedColliderHit : MonoBehaviour
{
    public float TimeDelay;
    private float currentTime = 0;
    private const float DeactivateTime = 0.05f;

    private Collider col;
    private Vector3 startPos;

    private void Awake()
    {
        col = GetComponent<Collider>();
    }

    private void OnEnable()
    {
        currentTime = 0;
        col.enabled = false;
        startPos = transform.position;
    }

    private void Update()
    {
        currentTime += Time.deltaTime;

        if (currentTime < TimeDelay) return;

        // For example, with TimeDelay 0.3 the collider is on from 0.3s to 0.35s after enabling.
        // Re-enabling the component restarts the count.
        if (currentTime > TimeDelay + DeactivateTime)
        {
            col.enabled = false;
        }
        else
        {
            col.enabled = true;
            transform.position += Vector3.up * 1000;
            transform.position = startPos;
        }
    }
}
