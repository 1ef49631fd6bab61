/*
 * Runs the Maw level: it switches music and locks or unlocks doors as arenas start and end, and
 * pauses the blood ocean water effect while an arena runs. It subscribes to the static arena
 * events only while enabled. The static EnterMaw places the player at the portal spawn and starts
 * the level's progress key, visuals and music. Finishing the final boss arena fires the
 * end-of-game trigger.
 */
using LowPolyWater;
using PlayerLogic;
using SceneLogic;
using UI;
using UnityEngine;

public class MawController : ProtectedSingletonBehavior<MawController>
{
    public Transform MawPortalSpawn;
    public LowPolyWater.LowPolyWater BloodOceanWaterFx;
    public LevelProgressKey MawProgressKey;
    public Track MawExplorationTrack;
    public Track MawBattleTrack;
    public Track MawBossTrack;
    public Track MawAmbientTrack;
    public EndOfGameTrigger EndGameTrigger;
    public Door[] Doors;
    public ArenaTrigger[] BattleArenaTriggers;
    public ArenaTrigger FinalBossArenaTrigger;

    /// <summary>
    /// Returns null instead of failing when no MawController instance exists.
    /// </summary>
    public static LevelProgressKey GetProgressKey()
    {
        return Instance == null ? null : Instance.MawProgressKey;
    }

    private void OnEnable()
    {
        ArenaTrigger.ArenaStartEvent += OnArenaStart;
        ArenaTrigger.ArenaEndEvent += OnArenaEnd;
    }

    private void OnDisable()
    {
        ArenaTrigger.ArenaStartEvent -= OnArenaStart;
        ArenaTrigger.ArenaEndEvent -= OnArenaEnd;
    }

    /// <summary>
    /// This is rewritten every frame, so the water effect comes back on its own on the first frame
    /// after GameSession.ArenaInProgress turns false.
    /// </summary>
    private void Update()
    {
        BloodOceanWaterFx.enabled = !GameSession.ArenaInProgress;
    }

    /// <summary>
    /// Only the final boss trigger and the listed battle triggers react; any other arena start is
    /// ignored and leaves the music and doors as they are. Open(false) closes a door, which keeps
    /// the player inside the arena.
    /// </summary>
    private void OnArenaStart(ArenaTrigger arenaTrigger)
    {
        void CloseDoors()
        {
            foreach (var door in Doors)
            {
                door.Open(false);
            }
        }

        if (arenaTrigger == FinalBossArenaTrigger)
        {
            MawBossTrack.Play();
            CloseDoors();
            return;
        }

        foreach (var btArenaTrigger in BattleArenaTriggers)
        {
            if (btArenaTrigger != arenaTrigger) continue;
            MawBattleTrack.Play();
            CloseDoors();
            break;
        }
    }

    /// <summary>
    /// Unlike the start handler, this does not check which arena ended: every arena end plays the
    /// exploration track and reopens all doors, and only the final boss arena also ends the game.
    /// </summary>
    private void OnArenaEnd(ArenaTrigger arenaTrigger)
    {
        MawExplorationTrack.Play();
        foreach (var door in Doors)
        {
            door.Open(true);
        }

        if (arenaTrigger == FinalBossArenaTrigger)
        {
            EndGameTrigger.ActivateTrigger();
        }
    }

    #region Before scene unloaded / start of scene

    public static void EnterMaw()
    {
        // Does nothing when no instance exists.
        if (Instance) Instance.DoEnterMaw();
    }

    private void DoEnterMaw()
    {
        PlayerMovementController.Stop();
        SceneLoadWrapper<MawLoadWrapper>.ActivateSceneRoot(true);
        GraveyardController.SetActive(false);
        ParticleSystem.ResetPreMappedBufferMemory();
        // Places the player 0.25 units in front of the portal spawn and 0.5 units above it, and
        // turns the camera to face the spawn's forward direction.
        PlayerMovementController.Warp(MawPortalSpawn.position + MawPortalSpawn.forward * 0.25f + Vector3.up * 0.5f);
        Player.PlayerCam.transform.forward = MawPortalSpawn.forward;
        // Resets the stored look angles so they match the camera direction that was just set.
        CameraLook.ResetRotationValues();
        GameSession.SetCurrentLevelProgressKey(MawProgressKey);
        ScreenFXPlayer.PlayRedPortalFX();
        MawExplorationTrack.Play();
        MawAmbientTrack.Play();
    }

    #endregion
}
