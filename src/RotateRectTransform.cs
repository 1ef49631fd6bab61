/*
 * Spins the object about its local z axis by Speed degrees per second. It uses unscaled time, so
 * it keeps turning when the time scale is zero.
 */
using UnityEngine;

public class RotateRectTransform : MonoBehaviour
{
    // Vars.
    public float Speed = 100f;


    // Functions.
    private void Update()
    {
        var euler = transform.localEulerAngles;
        euler.z += Speed * Time.unscaledDeltaTime;
        transform.localEulerAngles = euler;
    }
}
