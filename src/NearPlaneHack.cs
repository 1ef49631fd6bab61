using UnityEngine;

/// <summary>
/// Prevents near-plane clipping issues when camera veers too close to a surface.
/// </summary>
public class NearPlaneHack : MonoBehaviour
{
    public Camera MyCamera;
    
    private void Update()
    {
        // Set every frame so that any other change to the near plane is overwritten.
        MyCamera.nearClipPlane = 0.0001f;
    }
}
