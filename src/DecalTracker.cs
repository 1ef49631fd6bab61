/*
 * Registers a blood decal with the limiter on creation and unregisters it on destruction. The
 * decal is destroyed at once when no limiter exists.
 */
using UnityEngine;

public class DecalTracker : MonoBehaviour
{
    private void Awake()
    {
        if (BloodDecalLimiter.Exists)
        {
            BloodDecalLimiter.AddBloodDecal(this);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void OnDestroy()
    {
        BloodDecalLimiter.RemoveBloodDecal(this);
    }
}
