/*
 * Spawns a pursuing enemy when the player carries the HuntersMark challenge orb and stays too long
 * in a dungeon, cave or forest level. Entering such a level, once the challenge orb controller has
 * started, starts a level timer. Update advances the timer and, after a par time and a random
 * cooldown, spawns the pursuer at a random spawn point in the player's room. The spawn also
 * darkens the skybox, dims the player's lights and mutes the music. StateReset undoes all of this;
 * it runs when the pursuer cannot reach the player and on destroy.
 */
using EnemyLogic;
using PlayerLogic;
using UI;
using UnityEngine;

public class PursuerController : ProtectedSingletonBehavior<PursuerController>
{
    /// <summary>
    /// The shader property ID for skybox intensity is looked up once and reused for every SetFloat
    /// call.
    /// </summary>
    private static readonly int Intensity = Shader.PropertyToID("_intensity");
    
    public static bool PursuerIsActive => Instance && Instance.pursuerInstance;
    public EnemyBehaviour Pursuer;
    public EffectsPlayer SpawnEffect;
    public Vector2 SpawnCooldownMinMax = new Vector2(60, 180f);
    /// <summary>
    /// -1 means the level timer is stopped. Entering a qualifying level sets it to 0, and a spawn
    /// or KillTimer sets it back to -1.
    /// </summary>
    float currentLevelTime = -1f;

    EnemyBehaviour pursuerInstance;
    float currentCooldown;
    float cooldownTimestamp;
    
    float levelParTime;

    float skyDarkenTime = 0;
    
    protected override void ProcessAwake()
    {
        GameSession.EnteredNewLevelEvent += OnEnteredNewLevelEvent;
        SetCooldown();
    }

    protected override void ProcessDestroy()
    {
        GameSession.EnteredNewLevelEvent -= OnEnteredNewLevelEvent;
        RenderSettings.skybox.SetFloat(Intensity, 1);
        StateReset();
    }

    void OnEnteredNewLevelEvent(LevelProgressKey levelProgressKey)
    {
        if (levelProgressKey.LevelType != LevelProgressKey.AreaLevelType.Dungeon &&
            levelProgressKey.LevelType != LevelProgressKey.AreaLevelType.Cave &&
            levelProgressKey.LevelType != LevelProgressKey.AreaLevelType.Forest)
        {
            return;
        }

        // Deferred until the challenge orb controller has started, so that the orb check below can
        // run.
        ChallengeOrbs.ChallengeOrbController.DoAfterStart(() =>
        {
            if (pursuerInstance)
            {
                return;
            }
            if (!Player.Exists || !Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.HuntersMark))
            {
                return;
            }
            skyDarkenTime = -1;
            currentLevelTime = 0;
            // Par time is 15 s plus half the level's par, floored: a level par of 45 gives 15 + 22
            // = 37 seconds.
            levelParTime = 15 + Mathf.FloorToInt(LevelTransitionController.LevelParTime * 0.5f);
            enabled = true;
        });
    }

    
    void Update()
    {

        if (PursuerIsActive && !pursuerInstance.CanReachPlayer())
        {
            StateReset();
            return;
        }

        // skyDarkenTime runs from 0 to 1 second while lerping intensity from 1 to 0, and -1 means
        // idle. After a spawn it starts again from full intensity on the next frame and fades to 0
        // over one second.
        if (skyDarkenTime > -1)
        {
            skyDarkenTime += Time.deltaTime;
            float value = skyDarkenTime / 1;
            RenderSettings.skybox.SetFloat(Intensity, Mathf.Lerp(1, 0, value));
            if (skyDarkenTime > 1)
            {
                skyDarkenTime = -1;
            }
        }

        // During an arena fight, or while a SecretRoom instance exists, the timer pauses and no
        // spawn happens.
        bool ignoreTimer = GameSession.ArenaInProgress || SecretRoom.Instance;

        if (currentLevelTime > -1 && !ignoreTimer)
        {
            currentLevelTime += Time.deltaTime;
        }

        // The cooldown is measured from the last spawn. Spawning at 100 s with a 90 s cooldown
        // allows the next spawn after 190 s. The timestamp starts at 0, so the first spawn needs
        // Time.time to reach the first cooldown.
        bool onCooldown = Time.time - cooldownTimestamp < currentCooldown;
        if (currentLevelTime > levelParTime && !onCooldown && !ignoreTimer)
        {
            var playerTile = Player.GetPlayerTile();
            if (!playerTile)
            {
                return;
            }

            var roomEventHandler = playerTile.GetComponent<RoomEventHandler>();
            if (!roomEventHandler || !roomEventHandler.EnemySpawner || roomEventHandler.EnemySpawner.SpawnPoints.Count < 1)
            {
                return;
            }
            
            var spawnPoints = roomEventHandler.EnemySpawner.SpawnPoints;

            var spawnPoint = spawnPoints[Random.Range(0, spawnPoints.Count)];

            // An inactive spawn point leaves the timer running, so the next frame tries again with
            // another random point.
            if (!spawnPoint.gameObject.activeInHierarchy)
            {
                return;
            }

            // The timer stops here, and only the next qualifying level entry restarts it.
            currentLevelTime = -1;
            cooldownTimestamp = Time.time;
            SetCooldown();

            pursuerInstance = Instantiate(Pursuer, spawnPoint.transform.position, Quaternion.identity, TempObjects.ActiveParent);
            SpawnEffect.PlayEffect(spawnPoint.transform.position);
            RenderSettings.skybox.SetFloat(Intensity, 0);
            Player.NearRampUpLight.RampUp(false);
            Player.FarRampUpLight.RampUp(false);
            skyDarkenTime = 0;
            MixerVolumeFader.FadeToVolume(VolumeParamType.MusicVolume, 0f, 0f);
        }
    }

    void SetCooldown()
    {
        // The float overload of Random.Range includes both bounds, so by default the cooldown
        // falls between 60 and 180 seconds.
        currentCooldown = Random.Range(SpawnCooldownMinMax.x, SpawnCooldownMinMax.y);
    }

    public static void KillTimer()
    {
        if (Instance)
        {
            Instance.currentLevelTime = -1f;
        }
    }
    
    /// <summary>
    /// The skybox and music are restored even when no instance or pursuer exists; the lights are
    /// restored only if the player exists.
    /// </summary>
    public static void StateReset()
    {
        if (PursuerIsActive)
        {
            Destroy(Instance.pursuerInstance.gameObject);
        }

        RenderSettings.skybox.SetFloat(Intensity, 1);
        MixerVolumeFader.FadeToVolume(VolumeParamType.MusicVolume, 1f, 0f);
        if (Player.Exists)
        {
            Player.NearRampUpLight.RampUp(true);
            Player.FarRampUpLight.RampUp(true);
        }
    }
}
