/*
 * Fades a light between RampFloor and its starting intensity over TimeToRampUp seconds, in the
 * direction RampUp sets. Enabling the component zeroes the intensity and restarts the ramp.
 */
using UnityEngine;

[RequireComponent(typeof(Light))]
public class RampUpLight : MonoBehaviour
{
    public Light Light;
    public float TimeToRampUp = 0.25f;
    public float RampFloor;

    float initialIntensity;
    bool rampUp = true;

    float currentRampTime;

    void Awake()
    {
        initialIntensity = Light.intensity;
    }

    void OnEnable()
    {
        currentRampTime = 0;
        Light.intensity = 0;
    }

    void Update()
    {
        // Once the ramp time has passed, the intensity stays at its last lerped value until RampUp
        // changes direction.
        if (currentRampTime > TimeToRampUp)
        {
            return;
        }
        currentRampTime += Time.deltaTime;
        float lerpVar = currentRampTime / TimeToRampUp;
        Light.intensity = rampUp ? Mathf.Lerp(RampFloor, initialIntensity, lerpVar) : Mathf.Lerp(initialIntensity, RampFloor, lerpVar);
    }

    public void RampUp(bool ramp)
    {
        // A change of direction restarts the ramp from its starting end. A call in the same
        // direction keeps the current progress.
        if (ramp != rampUp)
        {
            currentRampTime = 0;
        }
        rampUp = ramp;
    }
}
