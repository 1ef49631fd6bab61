/*
 * Runs the graveyard hub. On awake it switches every area's entered state on. On start it loads
 * the level generator, trial and maw scenes and registers OpenLevelEntrances, which then resets
 * the entrances from the saved completed levels. Portal trips go through MoveThroughPortal: if the
 * hub is inactive the player is arriving, so the hub is activated and progress is updated;
 * otherwise the hub is hidden, and the player is warped to portalSpawn or lastPortalTransform.
 * GameSession.AreasCompleted is the shared counter behind the hub's progress key and the trial and
 * maw portals. Most static entry points do nothing when no instance exists.
 */
using System.Linq;
using PlayerLogic;
using SceneLogic;
using UI;
using UnityEngine;

public class GraveyardController : ProtectedSingletonBehavior<GraveyardController>
{
    [SerializeField] 
    Transform portalSpawn;
	[SerializeField]
	CraftingAnvil craftingAnvil;
    [SerializeField]
    ComponentEnabler mawPortal;
    [SerializeField]
    ComponentEnabler trialPortal;
    [SerializeField]
    GameObject[] firstExits;
    [SerializeField]
    Camera playerCamera;
	[SerializeField]
	StateObjects dungeonEnteredStateObjects;
    [SerializeField]
    StateObjects caveEnteredStateObjects;
    [SerializeField]
    StateObjects forestEnteredStateObjects;
    [SerializeField]
    Material dungeonSkybox;
    [SerializeField]
    Material redGradientSkybox;
    [SerializeField]
    Material blueGradientSkybox;
    [SerializeField]
    Material mawSkybox;
    [SerializeField]
    Track graveyardMusicTrack;
    [SerializeField]
    Track graveyardAmbientTrack;


    [SerializeField]
    UnlockData forestUnlockData;

    [SerializeField]
    LevelProgressKey[] graveyardLevelProgressKeys;


    [HideInInspector] 
    public Transform lastPortalTransform;

    /// <summary>
    /// Captured in ProcessAwake so OnEnable can restore the camera background each time the hub is
    /// reactivated.
    /// </summary>
    private Color initialCamColor;

    public static CraftingAnvil CraftingAnvil => Instance.craftingAnvil;

	/// <summary>
	/// False when no instance exists or when the hub object or one of its parents is inactive.
	/// </summary>
	public static bool Active => Instance && Instance.gameObject.activeInHierarchy;
	

	protected override void ProcessAwake()
    {
        initialCamColor = playerCamera.backgroundColor;

        // All three areas start in their entered state; OpenLevelEntrances later closes them and
        // reopens only the areas whose final level is among the completed levels.
        dungeonEnteredStateObjects.ActivateStateObjects(true);
        caveEnteredStateObjects.ActivateStateObjects(true);
        forestEnteredStateObjects.ActivateStateObjects(true);
    }

    protected override void ProcessStart()
    {

        // The callback is registered before Load is called, so it is in place when the level
        // generator scene finishes loading; OpenLevelEntrances removes itself, so it runs once.
        SceneLoadWrapper<LevelGeneratorLoadWrapper>.AddLoadCallback(OpenLevelEntrances);
        LevelGeneratorLoadWrapper.Load();
        TrialLoadWrapper.Load();
        MawLoadWrapper.Load();
        StoryBookManager.ShowStoryBook();
        LODController.ProcessLODS(transform);
        MixerVolumeFader.FadeToVolume(VolumeParamType.MusicVolume, 1f, 1f);
        MixerVolumeFader.FadeToVolume(VolumeParamType.AmbienceVolume, 1f, 1f);
    }
    
    /// <summary>
    /// Runs on every reactivation, including the one in MoveThroughPortal. It resets the pursuer,
    /// the camera background and the red gradient skybox, then restarts the hub tracks.
    /// </summary>
    private void OnEnable()
    {
        PursuerController.StateReset();
        playerCamera.backgroundColor = initialCamColor;
        playerCamera.clearFlags = CameraClearFlags.Skybox;
        RenderSettings.skybox = redGradientSkybox;
        // Deferred until GameSession has started, because SetGraveyardProgress reads session
        // state.
        ProtectedSingletonBehavior<GameSession>.DoAfterStart(SetGraveyardProgress);
        graveyardMusicTrack.Play();
        graveyardAmbientTrack.Play();
    }

    
    public static LevelProgressKey GetLevelProgressKey()
    {
	    if (!Instance)
		{
			return null;
		}
		return Instance.DoGetLevelProgressKey();
	}

    private LevelProgressKey DoGetLevelProgressKey()
    {
	    // The completed-area count is used as an index into graveyardLevelProgressKeys; for
	    // example, with 2 areas completed and four keys, the key at index 2 is returned.
	    var areas = GameSession.AreasCompleted;

	    // While the current key is the maw's, the last key is used whatever the count.
	    if (GameSession.CurrentLevelProgressKey && GameSession.CurrentLevelProgressKey == MawController.GetProgressKey())
	    {
		    areas = Instance.graveyardLevelProgressKeys.Length - 1;
	    }

	    // A negative or too large count gives null instead of an index error.
	    if (areas >= 0 && areas <= Instance.graveyardLevelProgressKeys.Length - 1)
	    {
		    return graveyardLevelProgressKeys[areas];
	    }

	    return null;
    }

    void SetGraveyardProgress()
    {
	    var progressKey = GetLevelProgressKey();
	    // A null key leaves the session's current progress key unchanged.
	    if (progressKey != null)
	    {
		    GameSession.SetCurrentLevelProgressKey(progressKey, false);
	    }
    }
	
    /// <summary>
    /// Each Enter method switches its own area's state objects to the entered state and closes that
    /// area in the progress UI.
    /// </summary>
    public void EnterDungeon()
    {
	    dungeonEnteredStateObjects.ActivateStateObjects(true);
	    ProgressUI.CloseArea(LevelProgressKey.AreaLevelType.Dungeon);
    }
    
    public void EnterCave()
    {
	    caveEnteredStateObjects.ActivateStateObjects(true);
	    ProgressUI.CloseArea(LevelProgressKey.AreaLevelType.Cave);
    }

    
    public void EnterForest()
    {
	    forestEnteredStateObjects.ActivateStateObjects(true);
	    ProgressUI.CloseArea(LevelProgressKey.AreaLevelType.Forest);
    }

    public static void SetActive(bool active)
    {
        if(Instance)
        {
	        Instance.gameObject.SetActive(active);
        }
    }

    public static void ActivateMawPortal()
	{
		if (Instance)
		{
			Instance.mawPortal.EnableComponents();
		}
	}

    public static void ReturnFromMaw(Transform t)
    {
        if(Instance)
		{
			Instance.DoReturnFromMaw(t);
		}
    }

    void DoReturnFromMaw(Transform t)
    {
        SceneLoadWrapper<MawLoadWrapper>.ActivateSceneRoot(false);

        // The count is raised before MoveThroughPortal so that the progress checks there see the
        // new value.
        GameSession.AreasCompleted++;

        MoveThroughPortal(t, true);
        trialPortal.EnableComponents();
        // Disabled after MoveThroughPortal, so the maw portal ends up closed even if
        // ActivateMawPortalIfReady turned it on there.
        mawPortal.DisableComponents(); 
    }

    public static void ReturnFromTrial(Transform t)
    {
        if(Instance)
		{
			Instance.DoReturnFromTrial(t);
		}
    }

    void DoReturnFromTrial(Transform t)
    {
        trialPortal.DisableComponents();
        TrialArenaController.DisableAllArenaRoots();
        MoveThroughPortal(t, true);

        // True from the fourth completed trial onward.
        if (TrialArenaController.TrialsCompleted > 3)
        {
            StoryBookManager.ShowEndStoryBook(true);
        }
    }

    public static void WarpToMaw()
    {
        if(Instance)
		{
			Instance.DoWarpToMaw();
		}
    }

    void DoWarpToMaw()
    {
        playerCamera.clearFlags = CameraClearFlags.Skybox;
        // The skybox is switched before control passes to MawController.
        RenderSettings.skybox = mawSkybox;

        MawController.EnterMaw();
    }

    public static void WarpToTrial()
    {
        if(Instance)
		{
			Instance.DoWarpToTrial();
		}
    }

    void DoWarpToTrial()
    {
        playerCamera.clearFlags = CameraClearFlags.Skybox;
        TrialArenaController.EnterTrial();
    }

    /// <summary>
    /// Runs once, after the level generator scene loads. Dungeon and cave entrances close, and the
    /// forest closes only when it is unlocked. Each area whose final level appears in the completed
    /// keys is then reopened, and the completed level with the highest TotalLevel is found.
    /// </summary>
    void OpenLevelEntrances()
    {
        SceneLoadWrapper<LevelGeneratorLoadWrapper>.RemoveLoadCallback(OpenLevelEntrances);
        dungeonEnteredStateObjects.ActivateStateObjects(false);
        caveEnteredStateObjects.ActivateStateObjects(false);
		if (forestUnlockData.IsUnlocked())
		{
			forestEnteredStateObjects.ActivateStateObjects(false);
		}
        
        LevelProgressKey highestLevelCompleted = null;

        foreach (var levelData in Global.SessionProgressData.CompletedLevelKeys)
        {
            var levelProgressKey = Global.GetLevelProgressKeyByName(levelData.LevelKey);

            // Levels of type None count neither as a final area level nor toward the highest
            // completed level.
            if(levelProgressKey.LevelType == LevelProgressKey.AreaLevelType.None) continue;

            if (levelProgressKey.FinalAreaLevel)
            {
                switch (levelProgressKey.LevelType)
                {
                    case LevelProgressKey.AreaLevelType.Dungeon:
                        dungeonEnteredStateObjects.ActivateStateObjects(true);
                        break;
                    case LevelProgressKey.AreaLevelType.Cave:
                        caveEnteredStateObjects.ActivateStateObjects(true);
                        break;
                    case LevelProgressKey.AreaLevelType.Forest:
						forestEnteredStateObjects.ActivateStateObjects(true);
                        break;
                }
            }

            // Only a strictly greater TotalLevel replaces the current highest, so on a tie the
            // earlier key is kept.
            if (highestLevelCompleted == null ||
                levelProgressKey.TotalLevel > highestLevelCompleted.TotalLevel)
            {
                highestLevelCompleted = levelProgressKey;
            }
        }

        if (highestLevelCompleted != null)
        {
            // Deferred until the trial wrapper has started. The trial portal opens only when at
            // least one area is completed and either the highest area's trial has not been entered
            // or the maw has been entered.
            ProtectedSingletonBehavior<TrialLoadWrapper>.DoAfterStart(() =>
            {
                var trialLevelProgressKey = Global.GetTrialProgressKeyByArea(highestLevelCompleted.AreaLetter);
                
                if (GameSession.AreasCompleted > 0 && (!GameSession.LevelsEntered.Contains(trialLevelProgressKey) || MawCompleted()))
                {
                    trialPortal.EnableComponents();
                }
            });
        }
        
        ProtectedSingletonBehavior<MawLoadWrapper>.DoAfterStart(ActivateMawPortalIfReady);
    }

    /// <summary>
    /// The maw counts as completed as soon as any MawOfSin key is among the entered levels.
    /// </summary>
    static bool MawCompleted()
    {
	    foreach (var levelKey in GameSession.LevelsEntered)
	    {
		    if (levelKey.LevelType == LevelProgressKey.AreaLevelType.MawOfSin)
		    {
			    return true;
		    }
	    }

	    return false;
    }

    /// <summary>
    /// For example, 3 completed areas with no maw key entered opens the portal; with 2 it stays as
    /// it is.
    /// </summary>
    static void ActivateMawPortalIfReady()
    {
	    if (GameSession.AreasCompleted > 2 && !MawCompleted())
	    {
		    ActivateMawPortal();
	    }
    }

    /// <summary>
    /// Checks Exists rather than the instance itself before moving the player.
    /// </summary>
    public static void SpawnAtPortal(Transform t)
    {
        if (ProtectedSingletonBehavior<GraveyardController>.Exists)
        {
            Instance.MoveThroughPortal(t);
        }
    }

    void MoveThroughPortal(Transform t, bool fromArena = false)
    {
        bool warpPlayer = false;

        PlayerMovementController.Stop();

        if (!gameObject.activeInHierarchy)
        {
            // Arriving from a generated level rather than an arena cleans up the level, counts one
            // more completed area and enables the trial portal.
            if (!fromArena)
            {
                LevelGenerator.CleanUp();
                
                GameSession.AreasCompleted++;
                
                trialPortal.EnableComponents();
                // The forest entrance is put back to closed unless a forest final level has been
                // entered.
                if (forestUnlockData.IsUnlocked())
                {
					var bossEntered = false;
				    foreach (var t1 in GameSession.LevelsEntered)
				    {
					    if (t1.FinalAreaLevel && t1.LevelType == LevelProgressKey.AreaLevelType.Forest)
					    {
						    bossEntered = true;
						    break;
					    }
				    }

				    if (!bossEntered)
				    {
					    forestEnteredStateObjects.ActivateStateObjects(false);
				    }
                }
            }

            // Cleared on every arrival at the hub.
            Global.SessionProgressData.PerkVendorUsed = false;

            gameObject.SetActive(true);
            Player.PlayerHealth.ReplenishHealth();
            Player.RestoreAllEquipment();

            warpPlayer = true;

            // Session progress is not saved from the fourth completed trial onward.
            if (TrialArenaController.TrialsCompleted < 4)
            {
                Global.SaveSessionProgress();
            }

            // Checked after AreasCompleted may have been raised above, so the third completed area
            // opens the maw portal on arrival.
            ActivateMawPortalIfReady();
		}
		else
		{
			gameObject.SetActive(false);
		}

		if(fromArena)
		{
			// The trial scene root is hidden on every arena return, including returns from the
			// maw.
			SceneLoadWrapper<TrialLoadWrapper>.ActivateSceneRoot(false);
		}

        ParticleSystem.ResetPreMappedBufferMemory();

        if (warpPlayer)
        {
            // Stored so the next departure can place the player back at this portal.
            lastPortalTransform = t;
            // The player lands 0.25 units along the spawn point's forward direction and 0.5 units
            // above it, facing the same way.
            PlayerMovementController.Warp(portalSpawn.position + portalSpawn.forward * 0.25f + Vector3.up * 0.5f);
            Player.PlayerCam.transform.forward = portalSpawn.forward;
        }
        else
        {
            // lastPortalTransform is only set on the arriving branch, so leaving depends on an
            // earlier arrival having set it.
            PlayerMovementController.Warp(lastPortalTransform.position + lastPortalTransform.forward * 0.25f + Vector3.up * 0.5f);
            Player.PlayerCam.transform.forward = lastPortalTransform.forward;
        }

        CameraLook.ResetRotationValues();

        ScreenFXPlayer.PlayBluePortalFX();
    }

}

/// <summary>
/// Groups objects and colliders that switch together: passing true activates the enable lists and
/// deactivates the disable lists, and false does the reverse.
/// </summary>
[System.Serializable]
public class StateObjects
{
	[SerializeField]
	GameObject[] objectsToEnable;
	[SerializeField]
	GameObject[] objectsToDisable;
	[SerializeField]
	Collider[] collidersToEnable;
	[SerializeField]
	Collider[] collidersToDisable;

	public void ActivateStateObjects(bool active)
	{
		foreach (var obj in objectsToEnable)
		{
			obj.SetActive(active);
		}
		foreach (var col in collidersToEnable)
		{
			col.enabled = active;
		}
		foreach (var obj in objectsToDisable)
		{
			obj.SetActive(!active);
		}
		foreach (var col in collidersToDisable)
		{
			col.enabled = !active;
		}
	}
}

/// <summary>
/// Both Awake and Start reset health to the serialized maximum and recharge values to the base
/// constants.
/// </summary>
public class Health : MonoBehaviour
{
    [SerializeField]
    int maxHealth;

    [SerializeField]
    bool isPlayer;

    [SerializeField]
    private bool canRecharge;
    [SerializeField]
    private ResourceType resourceType;

    public float RechargeRate { get; private set; }
    public int RechargeAmount { get; private set; }
    public int MaxHealth
    {
        get
        {
            return maxHealth;
        }
    }
    public int CurrentHealth { get; private set; }
    public int BaseHealth { get; private set; }

    private const float BaseRechargeRate = 0.025f;
    private const int BaseRechargeAmount = 1;

    private void Awake()
    {
        Initialize(maxHealth);
    }

    private void Start()
    {
        Initialize(maxHealth);
    }

    public void Initialize(int newBaseHealth)
    {
        maxHealth = newBaseHealth;
        CurrentHealth = newBaseHealth;
        BaseHealth = newBaseHealth;
        RechargeRate = BaseRechargeRate;
        RechargeAmount = BaseRechargeAmount;
    }

    /// <summary>
    /// Scales from BaseHealth, not the current maximum, so repeated calls do not compound;
    /// BaseHealth 40 and ratio 1.5 give 60 maximum and 60 current.
    /// </summary>
    public void IncreaseMaxHealthEnemy(float ratio)
    {
        maxHealth = Mathf.FloorToInt(BaseHealth * ratio);
        CurrentHealth = maxHealth;

        if(CurrentHealth > maxHealth)
        {
            CurrentHealth = maxHealth;
        }
    }

    public void SetToZero()
    {
        CurrentHealth = 0;
    }

    public void SetToOne()
    {
        CurrentHealth = 1;
    }
    
    public void ResetRechargeTime()
    {
    }

    /// <summary>
    /// Cast to float before dividing; 30 of 40 gives 0.75.
    /// </summary>
    public float GetHealthRatio()
    {
        return (float)CurrentHealth / (float)MaxHealth;
    }
}

/// <summary>
/// Plain health tracker, not a component, kept within 0 and MaxHealth by its setters.
/// </summary>
public class HealthData
{
	public int CurrentHealth { get; private set; }
	public int MaxHealth { get; private set; }
	public float HealthRatio => (float) CurrentHealth / (float) MaxHealth;
	/// <summary>
	/// Depleted once current health reaches zero.
	/// </summary>
	public bool HealthDepleted => CurrentHealth < 1;

	public HealthData(int health)
    {
        MaxHealth = health;
        CurrentHealth = health;
    }

    public void TakeDamage(int damage)
    {
        CurrentHealth -= damage;
        // Because of the clamp, negative damage heals but never above MaxHealth.
        CurrentHealth = Mathf.Clamp(CurrentHealth, 0, MaxHealth);
    }

    public void SetHealth(float ratio)
    {
        // The ratio form floors and then keeps at least 1, so it never depletes; max 50 with ratio
        // 0.01 floors to 0 and becomes 1.
        int value = Mathf.FloorToInt(MaxHealth * ratio);
        CurrentHealth = Mathf.Clamp(value, 1, MaxHealth);
    }

	public void SetHealth(int value)
    {
        CurrentHealth = Mathf.Clamp(value, 0, MaxHealth);
    }

    public void SetMaxHealth(int maxHealth)
    {
        // Current health is not re-clamped here; the next TakeDamage or SetHealth applies the new
        // limit.
        MaxHealth = maxHealth;
    }

    public void DepleteHealth()
    {
		CurrentHealth = 0;
    }

    // Increment the currentHealth in relation to the given ratio
    public void ReplenishHealth(float ratio = 1.0f)
    {
		// Heals through TakeDamage with a negated, rounded-up amount; max 10 with ratio 0.25 heals
		// 3, capped at MaxHealth.
		TakeDamage(-Mathf.CeilToInt(MaxHealth * ratio));
	}
}
