/*
 * Keeps the player light out of the main camera's pass: the light is off during culling, and world
 * FX draw into the source image with the main depth buffer. After the blit, the light is enabled
 * for the player and player FX cameras.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CameraRenderController : MonoBehaviour
{
    public Camera MainCamera;
    public Camera PlayerCamera;
    public Camera WorldFXCamera;
    public Camera PlayerFXCamera;
    public Light PlayerLight;

    private void Awake()
    {
        MainCamera.clearStencilAfterLightingPass = true;
    }

    private void OnPreCull()
    {
        PlayerLight.enabled = false;
    }

    public void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // Render to the texture that the main camera blits onto
        WorldFXCamera.SetTargetBuffers(src.colorBuffer, MainCamera.activeTexture.depthBuffer);
        WorldFXCamera.Render();

        Graphics.Blit(src, dest);

        PlayerLight.enabled = true;
        PlayerCamera.Render();
        
        PlayerFXCamera.Render();
    }
}
