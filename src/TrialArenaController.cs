/*
 * Controls the trial arena scene as a singleton: entering a trial, running its arena fight and
 * rewarding the player. EnterTrial picks the trial data for the current area, moves the player to
 * the entrance, plays music, and applies that trial's arena, materials, skybox and light. Arena
 * triggers under this object raise start and end events. On start, battle music plays and every
 * door is opened. On end, the trial is counted and the screen fades; after the fade, the reward
 * appears, the player moves to the arena end and progress is saved.
 */
using System.Collections.Generic;
using HitDetection;
using PlayerLogic;
using SceneLogic;
using UI;
using UnityEngine;

public class TrialArenaController : ProtectedSingletonBehavior<TrialArenaController>
{
    public static int TrialsCompleted
    {
        // Reads 0 when no instance exists. Setting needs an instance.
        get => !Exists ? 0 : Instance.trialsCompleted;
        set => Instance.trialsCompleted = value;
    }

    /// <summary>
    /// Uses the entry for the last completed area: AreasCompleted of 0 or 1 gives index 0, and 3
    /// gives index 2. TrialDatum must therefore have at least AreasCompleted entries.
    /// </summary>
    public static TrialData CurrentTrialData => Instance.TrialDatum[GameSession.AreasCompleted < 1 ? 0 : GameSession.AreasCompleted - 1];

    // Vars.
    public Transform EntranceSpawn = null;
    public Transform ArenaEndSpawn = null;
    public Light DirectionalLight = null;
    public Track trialBattleTrack = null;
    public Track trialExplorationTrack = null;
    public Track trialAmbientTrack = null;
    public Door[] doors;
    public MeshRenderer FloorMeshRenderer = null;
    public MeshRenderer CeilingMeshRenderer = null;
    public MeshRenderer[] skeletonMeshRenderers = null;
    public TrialData[] TrialDatum = null;
    private int trialsCompleted = 0;
    
    // Private vars.
    private HashSet<ArenaTrigger> arenaTriggers = new HashSet<ArenaTrigger>();


    // Functions.
    protected override void ProcessAwake()
    {
        DisableAllArenaRoots();

        // Saved progress replaces the zero start count only when the session data is valid.
        if (Global.SessionProgressData.IsValid)
        {
            trialsCompleted = Global.SessionProgressData.TrialsCompleted;
        }

        // Inactive children are included, so triggers under disabled arena roots are still
        // recognised.
        var triggerReferences = GetComponentsInChildren<ArenaTrigger>(true);
        foreach (var trigger in triggerReferences)
        {
            arenaTriggers.Add(trigger);
        }
    }

    private void OnEnable()
    {
        // The events are static, so each handler checks the trigger set and ignores triggers that
        // are not under this controller.
        ArenaTrigger.ArenaStartEvent += OnArenaStart;
        ArenaTrigger.ArenaEndEvent += OnArenaEnd;
    }

    private void OnDisable()
    {
        ArenaTrigger.ArenaStartEvent -= OnArenaStart;
        ArenaTrigger.ArenaEndEvent -= OnArenaEnd;
    }

    private void OnArenaStart(ArenaTrigger arenaTrigger)
    {
        if (!arenaTriggers.Contains(arenaTrigger))
        {
            return;
        }

        trialBattleTrack.Play();

        foreach (var door in doors)
        {
            door.Open(false, false);
        }
    }

    private void OnArenaEnd(ArenaTrigger arenaTrigger)
    {
        // Nothing happens if the player died during the fight.
        if (!arenaTriggers.Contains(arenaTrigger) || PlayerLogic.Player.IsDead)
        {
            return;
        }

        // Inputs and camera movement stay off from here until RewardAfterFade runs after the fade.
        PlayerLogic.Player.MakeInvincible(2f);

        SceneTransition.FadeToBlackAndBack(RewardAfterFade);
        CameraLook.RequestStopMovingCamera(true);
        
        InputManager.DisableInputs();
        
        ++trialsCompleted;
        trialExplorationTrack.Play();

        foreach (var door in doors)
        {
            door.Open();
        }
    }

    public static void DisableAllArenaRoots()
    {
        if (Instance)
        {
            Instance.DoDisableAllArenaRoots();
        }
    }

    private void DoDisableAllArenaRoots()
    {
        foreach (var trialData in TrialDatum)
        {
            if (trialData.ArenaRoot != null)
            {
                trialData.ArenaRoot.SetActive(false);
            }

            if (trialData.ArenaReward != null)
            {
                trialData.ArenaReward.SetActive(false);
            }
        }
    }

    public static void EnterTrial()
    {
        if (Instance)
        {
            Instance.DoEnterTrial();
        }
    }
    
    private void DoEnterTrial()
    {
        DirectionalLight.gameObject.SetActive(true);
        GraveyardController.SetActive(false);
        ParticleSystem.ResetPreMappedBufferMemory();

        // Set player position.
        PlayerMovementController.Warp(EntranceSpawn.position);
        PlayerLogic.Player.PlayerCam.transform.forward = EntranceSpawn.forward;
        CameraLook.ResetRotationValues();
        
        // Set level state.
        SceneLoadWrapper<TrialLoadWrapper>.ActivateSceneRoot(true);
        GameSession.SetCurrentLevelProgressKey(CurrentTrialData.ProgressKey);
        
        ScreenFXPlayer.PlayRedPortalFX();
        PlayerMovementController.Stop();
        
        trialExplorationTrack.Play();
        trialAmbientTrack.Play();

        // Enable trial arena that corresponds with area completed.
        CurrentTrialData.ArenaRoot.SetActive(true);
        
        FloorMeshRenderer.material = CurrentTrialData.FloorMaterial;
        CeilingMeshRenderer.material = CurrentTrialData.CeilingMaterial;
        
        // Each trial lists scene objects that are hidden while it is entered.
        foreach (var obj in CurrentTrialData.ObjectsToDisable)
        {
            obj.SetActive(false);
        }

        foreach (var meshRenderer in skeletonMeshRenderers)
        {
            meshRenderer.material = CurrentTrialData.SkeletonMaterial;
        }

        RenderSettings.skybox = CurrentTrialData.SkyboxMaterial;
        DirectionalLight.color = CurrentTrialData.LightColor;
    }

    /// <summary>
    /// Public entry point that does the same as the start handler, without the trigger check.
    /// </summary>
    public void StartArenaEvent()
    {
        trialBattleTrack.Play();
        
        foreach (var door in doors)
        {
            door.Open(false, false);
        }
    }

    private void RewardAfterFade()
    {
        // A death during the fade cancels the reward, the warp, the restored controls and the
        // save.
        if (PlayerLogic.Player.IsDead)
        {
            return;
        }
        
        if (CurrentTrialData.ArenaReward != null)
        {
            CurrentTrialData.ArenaReward.SetActive(true);
        }

        PlayerMovementController.Warp(ArenaEndSpawn.position);
        PlayerLogic.Player.PlayerCam.transform.forward = ArenaEndSpawn.forward;
        CameraLook.ResetRotationValues();

        CameraLook.RequestStopMovingCamera(false);
        InputManager.EnableInputs();
        
        // Marks the trial's progress key as visited and completed.
        Global.SaveLevelProgress(CurrentTrialData.ProgressKey.name, ProgressBlock.ProgressState.VisitedCompleted);
    }
}

/// <summary>
/// Per-trial look and content, selected through CurrentTrialData: materials, light colour, arena
/// and reward roots, the progress key and objects to hide.
/// </summary>
[System.Serializable]
public class TrialData
{
    public Material SkyboxMaterial;
    public Material FloorMaterial;
    public Material CeilingMaterial;
    public Material SkeletonMaterial;
    public Color LightColor;
    public GameObject ArenaRoot;
    public GameObject ArenaReward;
    public LevelProgressKey ProgressKey;
    public GameObject[] ObjectsToDisable;
}
