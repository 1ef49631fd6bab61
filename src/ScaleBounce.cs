/*
 * Pulses an object's scale between slightly above and slightly below its starting size on the
 * flagged axes. It bounces forever or for a set number of swings, then holds the starting scale.
 * Disabling the component resets the timer, direction and swing count, and restores the starting
 * scale.
 */
using UnityEngine;

public class ScaleBounce : MonoBehaviour
{
    [System.Flags]
    public enum ScaleAxis
    {
        X = 1,
        Y = 2,
        Z = 4
    }

    public ScaleAxis Axis;
    public bool UseUnscaledTime;
    /// <summary>
    /// Seconds for one swing from large to small or back.
    /// </summary>
    public float Interval = 0.25f;
    public float Amount = 0.1f;
    /// <summary>
    /// Negative means bounce forever; otherwise it is the number of swings (half-cycles) allowed.
    /// </summary>
    public int Bounces = -1;

    private int currentBounces;
    private Vector3 initialScale;
    private float currentTime;
    private bool scaleIn;

    private float DeltaTime => UseUnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;

    private void Awake()
    {
        initialScale = transform.localScale;
    }

    private void OnDisable()
    {
        scaleIn = false;
        currentTime = 0f;
        transform.localScale = initialScale;
        currentBounces = 0;
    }

    private void Update()
    {
        // Once the limit is reached, the scale is set back to its initial value every frame.
        if (Bounces > -1 && currentBounces >= Bounces)
        {
            transform.localScale = initialScale;
            transform.localScale = Vector3.Lerp(transform.localScale, initialScale, DeltaTime * 5f);
            return;
        }

        currentTime += DeltaTime;

        Vector3 bigScale = initialScale * (1f + Amount);
        Vector3 smallScale = initialScale * (1f - Amount);
        // t goes from 0 to just past 1 over one interval, and Lerp clamps it. With Amount 0.1 on a
        // unit scale, the first swing runs from 1.1 down to 0.9, since scaleIn starts false.
        float t = currentTime / Interval;

        transform.localScale = scaleIn ? Vector3.Lerp(smallScale, bigScale, t) : Vector3.Lerp(bigScale, smallScale, t);

        // Unflagged axes are put back to their initial value, so with only Y set the object
        // stretches vertically only.
        float x = Axis.HasFlag(ScaleAxis.X) ? transform.localScale.x : initialScale.x;
        float y = Axis.HasFlag(ScaleAxis.Y) ? transform.localScale.y : initialScale.y;
        float z = Axis.HasFlag(ScaleAxis.Z) ? transform.localScale.z : initialScale.z;
        transform.localScale = new Vector3(x, y, z);

        // The strict comparison flips direction on the first frame after Interval has passed, and
        // each flip counts as one bounce.
        if (currentTime > Interval)
        {
            scaleIn = !scaleIn;
            currentTime = 0f;
            currentBounces++;
        }
    }
}
