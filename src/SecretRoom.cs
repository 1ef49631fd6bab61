/*
 * The active secret room. It registers itself as the static Instance while it exists and swaps the
 * skybox and camera clear flags in Initialize. ExitSecretRoom raises ExitPortalRoomEvent, warps
 * the player to the source portal facing its forward, destroys the room and restores the saved
 * render settings.
 */
using System;
using UnityEngine;
using PlayerLogic;
using UI;

public class SecretRoom : MonoBehaviour
{
    public static event Action<SecretPortal, SecretRoom> ExitPortalRoomEvent = (SecretPortal _, SecretRoom _) => { };

    public static SecretRoom Instance { get; private set; }
    private SecretPortal SourcePortal { get; set; }

    public GameObject GeneratorRoot;

    private Material lastSkybox;
    private Vector3 playerStartPos;
    private CameraClearFlags lastClearFlags;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        // Recorded as the exit destination used when the room has no source portal.
        playerStartPos = PlayerLogic.Player.Transform.position;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void Initialize(SecretPortal secretPortal, Material secretRoomSkybox)
    {
        FloorPlateUI.Activate(false);

        // Saved before replacing so ExitSecretRoom can restore them. Clear flags and the skybox
        // are only changed when a player exists.
        lastSkybox = RenderSettings.skybox;
        SourcePortal = secretPortal;
        if (Player.Exists)
        {
            lastClearFlags = Player.PlayerCam.clearFlags;
            RenderSettings.skybox = secretRoomSkybox;
            Player.PlayerCam.clearFlags = CameraClearFlags.Skybox;
        }
    }

    public void ExitSecretRoom()
    {
        // Without a source portal the player is only warped to the recorded start position; the
        // room and render settings are left as they are.
        if (this.SourcePortal == null)
        {
            PlayerLogic.PlayerMovementController.Warp(playerStartPos);
            return;
        }

        ExitPortalRoomEvent(SourcePortal, this);
        ParticleSystem.ResetPreMappedBufferMemory();
        PlayerLogic.PlayerMovementController.Warp(SourcePortal.transform.position);
        PlayerLogic.Player.PlayerCam.transform.forward = SourcePortal.transform.forward;
        PlayerLogic.CameraLook.ResetRotationValues();

        // Destroy takes effect at the end of the frame, so the restore lines after it still run.
        Destroy(gameObject);
        RenderSettings.skybox = lastSkybox;
        Player.PlayerCam.clearFlags = lastClearFlags;
    }
}
