/*
 * Portal trigger that sends the player into a generated secret room. Entering spawns a SecretRoom
 * 100 units above the origin, hands it this portal and a skybox, starts the portal audio, and
 * flags generation for the next Update. That Update raises StartGeneratePortalRoomEvent, picks a
 * DunGen flow by areas completed, builds the dungeon under the room's GeneratorRoot and warps the
 * player to a child named PlayerSpawn. Touching a portal while a SecretRoom exists sends the
 * player back instead. The portal hides itself once used, and during arenas, combat or pursuit.
 */
using System;
using UnityEngine;
using DunGen;
using DunGen.Graph;

public class SecretPortal : MonoBehaviour
{
    /// <summary>
    /// Starts with an empty handler, so it can be invoked without a null check.
    /// </summary>
    public static event Action<SecretPortal, SecretRoom> StartGeneratePortalRoomEvent =
        (SecretPortal _, SecretRoom _) => { };

    public GameObject DisableRoot;
    public SecretRoom SecretRoomPrefab;
    public Collider TriggerCollider;
    public Material SecretRoomSkybox;
    public Track portalMusicTrack;
    public Track portalAmbientTrack;

    public RuntimeDungeon runtimeDungeon;
    public DungeonFlow portalFlowA;
    public DungeonFlow portalFlowB;
    public DungeonFlow portalFlowC;
    private SecretRoom secretRoomInstance;
    private bool triggered;
    /// <summary>
    /// Set in OnTriggerEnter and cleared in Update after the dungeon is generated.
    /// </summary>
    bool generateRoomNextFrame = false;

    public static void EnterPortal()
    {
        UI.ScreenFXPlayer.PlaySecretPortalFX();

        PlayerLogic.PlayerMovementController.Stop();
        PlayerLogic.Player.MakeInvincible(2f);
        
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!other.transform.CompareTag("Player")) return;

        if (!GameSession.Exists) return;

        // Each portal opens its room once, since triggered is never cleared here.
        if (triggered) return;

        EnterPortal();

        // When a secret room already exists, any portal acts as its exit. This portal is then not
        // marked triggered, so it stays usable.
        if (SecretRoom.Instance)
        {
            // TP back to portal
            SecretRoom.Instance.ExitSecretRoom();
            return;
        }

        const float remoteLocation = 100f;
        secretRoomInstance = Instantiate(SecretRoomPrefab, Vector3.up * remoteLocation,
            Quaternion.identity, TempObjects.ActiveParent);

        secretRoomInstance.Initialize(this, SecretRoomSkybox);
        triggered = true;
        generateRoomNextFrame = true;
        portalMusicTrack.Play();
        portalAmbientTrack.Play();
    }

    private void ActivatePortal(bool activate)
    {
        DisableRoot.SetActive(activate);
        TriggerCollider.enabled = activate;
    }

    private void Update()
    {
        // Includes triggered, so a used portal stays hidden and its collider disabled for good.
        bool shouldBeActive = !triggered && !GameSession.ArenaInProgress && !EnemyObserver.PlayerIsInCombat &&
                              !PursuerController.PursuerIsActive;
        ActivatePortal(shouldBeActive);

        if (generateRoomNextFrame)
        {
            StartGeneratePortalRoomEvent(this, secretRoomInstance);

            // AreasCompleted 0 picks flow A, 1 picks B, and any other value picks C.
            runtimeDungeon.Generator.DungeonFlow = GameSession.AreasCompleted switch
            {
                0 => portalFlowA,
                1 => portalFlowB,
                _ => portalFlowC,
            };

            runtimeDungeon.Root = secretRoomInstance.GeneratorRoot;
            runtimeDungeon.Generate();
            runtimeDungeon.gameObject.SetActive(true);

            // Passing true includes inactive children, so every Essence pickup in the room gets a
            // value of 250.
            foreach (Food food in secretRoomInstance.gameObject.GetComponentsInChildren<Food>(true))
            {
                if (food.ResourceType == ResourceType.Essence) food.FoodValue = 250;
            }

            ParticleSystem.ResetPreMappedBufferMemory();

            Transform playerSpawn = null;
            // Scans every transform under the generated root; if several are named PlayerSpawn,
            // the last one found is used.
            foreach (var tr in runtimeDungeon.Generator.Root.GetComponentsInChildren<Transform>())
            {
                if (tr.name == "PlayerSpawn") playerSpawn = tr;
            }

            PlayerLogic.PlayerMovementController.Warp(playerSpawn.position);
            PlayerLogic.Player.PlayerCam.transform.forward = playerSpawn.forward;
            PlayerLogic.CameraLook.ResetRotationValues();

            generateRoomNextFrame = false;
        }
            
    }
    
}
