/*
 * Easing curves that map a progress value t from 0 to 1 onto a shaped 0 to 1 value, for use as a
 * Lerp fraction.
 */
using UnityEngine;

public static class LerpFunctions
{
    public static float Sinerp(float t)
    {
        return Mathf.Sin(t * Mathf.PI * 0.5f);
    }

    public static float Coserp(float t)
    {
        return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
    }

    public static float SuperCoserp(float t)
    {
        // Uses a full half cosine period, so at t = 1 this returns 2, not 1.
        return 1f - Mathf.Cos(t * Mathf.PI * 1f);
    }

    public static float Exponential(float t)
    {
        return t * t;
    }

    public static float SmoothStep(float t)
    {
        return t * t * (3.0f - 2.0f * t);
    }

    public static float SmootherStep(float t)
    {
        return t * t * t * (t * (6.0f * t - 15.0f) + 10.0f);
    }
}
