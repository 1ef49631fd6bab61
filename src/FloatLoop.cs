/*
 * Bobs an object up and down around its starting local position, easing between two points
 * FloatDistance above and below it over TimeToFloat seconds per leg.
 */
using UnityEngine;

/// 
/// Non-rigidbody way of simulating buoyancy.
/// 
public class FloatLoop : MonoBehaviour
{
    public float FloatDistance = 0.1f;
    public float TimeToFloat = 2f;

    private float timeFloating;
    private bool up;
    private Vector3 lowestPosition;
    private Vector3 highestPosition;

    private void Start()
    {     
        Vector3 offset = Vector3.up * FloatDistance;
        lowestPosition = transform.localPosition - offset;
        highestPosition = transform.localPosition + offset;
    }

    private void OnEnable()
    {
        // Gives a random starting phase so copies enabled together do not bob in step; OnEnable
        // runs before Start.
        timeFloating = Random.Range(0f, TimeToFloat);
    }

    private void Update()
    {
        timeFloating += Time.deltaTime;
        float progress = LerpFunctions.SmoothStep(timeFloating / TimeToFloat);

        if (up)
        {
            transform.localPosition = Vector3.Lerp(lowestPosition, highestPosition, progress);
        }
        else
        {
            transform.localPosition = Vector3.Lerp(highestPosition, lowestPosition, progress);
        }       
		
		  // At the end of each leg the direction flips and the timer restarts from zero.
		  if (timeFloating > TimeToFloat)
        {
            up = !up;
            timeFloating = 0;
        }
    }
}
