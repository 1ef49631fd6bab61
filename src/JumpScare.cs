/*
 * Base class for a scare prop that fires once, when the player enters its trigger or when it is
 * enabled, and leaves the visible scare to DoScare in a subclass. Without an EnemyHitReceiver it
 * first runs ScareWarning, which grows a danger zone and grabs the player only if they are inside
 * it when the wait ends. With one, or when the wait ends with the player in the zone, ScareGrab
 * locks the player, pulls them to the scare, deals damage and releases them. The scareTriggered
 * and scareComplete flags stop re-triggering, and OnDisable and OnEnable save and restore the
 * animator pose so a finished scare stays finished.
 */
using System;
using System.Collections;
using ch.sycoforge.Decal;
using Colorful;
using UI;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Rendering.PostProcessing;
using Random = UnityEngine.Random;

public abstract class JumpScare : MonoBehaviour
{
    /// <summary>
    /// Optional anchor for placement, wall checks and facing; when it is unset, TransformToUse
    /// falls back to this object's transform.
    /// </summary>
    [SerializeField]
    private Transform referenceTransform;

    [SerializeField]
    protected Animator scareAnimator;

    /// <summary>
    /// When set, the scare skips the warning and grabs at once, and the player is held at
    /// enemyGrabOffset relative to this receiver; the receiver is unfrozen when the grab ends or
    /// the object is disabled.
    /// </summary>
    [SerializeField]
    private EnemyLogic.EnemyHitReceiver enemyHitReceiver;

    [SerializeField]
    private Vector3 enemyGrabOffset;

    /// <summary>
    /// Camera angle applied during the pull: it is added to yaw in an enemy grab and used as the
    /// pitch otherwise.
    /// </summary>
    [SerializeField]
    private float angleLookOffset;

    [SerializeField]
    private bool triggerOnEnable;

    /// <summary>
    /// Bypasses both the random odds in Start and the ScareController.ScareReady check in
    /// OnTriggerEnter.
    /// </summary>
    [SerializeField]
    private bool alwaysTrigger;

    [SerializeField]
    private bool alignWithFloor;

    /// <summary>
    /// Forces the player back to where the grab began, even when no wall blocks the way back.
    /// </summary>
    [SerializeField]
    private bool returnToStart;

    [SerializeField]
    private bool useAlternateColor;

    /// <summary>
    /// Subclasses must set this before Start runs. Random.Range(0, TriggerOdds) on ints excludes
    /// the upper bound, so 1 always fires and 4 fires one time in four.
    /// </summary>
    protected int TriggerOdds { get; set; } = 1;
    /// <summary>
    /// When true, entering the trigger runs TriggerScare directly, with no warning zone and no
    /// grab.
    /// </summary>
    public bool DespawnScare { get; set; }

    /// <summary>
    /// Once set, further trigger entries are ignored; after Start, only
    /// AnimationEvent_ResetScareTriggered clears it.
    /// </summary>
    private bool scareTriggered;
    /// <summary>
    /// Set when the scare has run or the warning ended without a grab; TriggerScare returns early
    /// once it is set, and OnDisable and OnEnable use it to keep the animator's end pose.
    /// </summary>
    private bool scareComplete;
    private bool scareGrabbed;
    /// <summary>
    /// Kept in a field so OnDisable can restore ambient occlusion if the grab coroutine is stopped
    /// partway through.
    /// </summary>
    private float grabStartAOIntensity;
    private AudioSource[] audioSources;
    /// <summary>
    /// Layer-0 animator state of a completed scare, saved on disable and replayed at its end on
    /// enable.
    /// </summary>
    private int lastStateHash;
    /// <summary>
    /// Owned by this scare: destroyed at the end of a missed warning, by ScareGrab, or on disable.
    /// </summary>
    private GameObject dangerZoneInstance;

    /// <summary>
    /// Falls back to the first Animator in children, inactive ones included; audio sources come
    /// from the animator's subtree when there is one.
    /// </summary>
    protected virtual void Awake()
    {
        if (scareAnimator == null)
        {
            scareAnimator = GetComponentInChildren<Animator>(true);
        }

        audioSources = scareAnimator != null ? scareAnimator.GetComponentsInChildren<AudioSource>(true) : GetComponentsInChildren<AudioSource>(true);
    }

    private void Start()
    {
        // Presetting both flags makes the trigger and enable paths treat the scare as already
        // done.
        scareTriggered = scareComplete = (Random.Range(0, TriggerOdds) != 0 && !ScareController.TestScares && !alwaysTrigger);
    }

    /// <summary>
    /// Stopping the coroutines can cut a warning or grab short, so this undoes what they hold: the
    /// enemy freeze, the indicator, the horror state, the player lock, ambient occlusion and the
    /// zone object.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (enemyHitReceiver)
        {
            enemyHitReceiver.Freeze(false);
        }

        StopAllCoroutines();
        DirectionalIndicatorUI.RemoveScareIndicator(this);
        ScareController.HorrifyPlayer(this, false);

        if (scareGrabbed)
        {
            ReleasePlayer();
            GameSession.PostProcessVolume.profile.GetSetting<AmbientOcclusion>().intensity.value = grabStartAOIntensity;
        }

        if (dangerZoneInstance != null)
        {
            Destroy(dangerZoneInstance);
        }

        if (!scareComplete)
        {
            return;
        }

        // A finished scare keeps its pose, so its audio must not play again on re-enable, and the
        // current layer-0 state is stored.
        foreach (AudioSource audioSource in audioSources)
        {
            if (audioSource != null)
            {
                audioSource.playOnAwake = false;
            }
        }

        if (scareAnimator != null && scareAnimator.gameObject.activeInHierarchy)
        {
            lastStateHash = scareAnimator.GetCurrentAnimatorStateInfo(0).shortNameHash;
        }
    }

    protected virtual void OnDestroy()
    {

    }

    protected virtual void OnEnable()
    {
        if (triggerOnEnable && !scareTriggered && !scareComplete)
        {
            scareTriggered = true;
            // This path skips the readiness and wall checks that OnTriggerEnter applies.
            StartCoroutine(enemyHitReceiver ? ScareGrab(null) : ScareWarning());
        }

        if (!scareComplete)
        {
            return;
        }

        if (scareAnimator != null && scareAnimator.gameObject.activeInHierarchy)
        {
            // An infinite normalized time jumps to the end of the stored state, so the finished
            // pose appears instead of the scare playing from the start.
            scareAnimator.Play(lastStateHash, 0, float.PositiveInfinity);
        }
    }

    private Transform TransformToUse => referenceTransform == null ? transform : referenceTransform;

    private void OnTriggerEnter(Collider other)
    {
        // The player is ignored if a scare has already started, the scare controller is not ready
        // (unless alwaysTrigger is set), or a wall or door lies between the scare and the player.
        if (scareTriggered || !other.gameObject.CompareTag("Player") || ((!ScareController.ScareReady && !alwaysTrigger) || LayerUtility.WallIsBlocking(TransformToUse.position, PlayerLogic.Player.OffsetPos)))
        {
            return;
        }
        scareTriggered = true;
        if (DespawnScare)
        {
            TriggerScare();
        }
        else
        {
            StartCoroutine(enemyHitReceiver ? ScareGrab(null) : ScareWarning());
        }
    }

    private IEnumerator ScareWarning()
    {
        float currentTime = 0f;
        // Runs in two stages: the zone grows over 0.666 s, then waits a time that depends on
        // difficulty while its light ramps up.
        dangerZoneInstance = useAlternateColor ? Instantiate(EffectsReferences.JumpScareDangerZoneAlternate) : Instantiate(EffectsReferences.JumpScareDangerZone);
        TempObjects.ParentToActiveContainer(dangerZoneInstance.transform);
        dangerZoneInstance.transform.position = TransformToUse.position;

        var redLight = dangerZoneInstance.GetComponentInChildren<Light>();
        float startIntensity = redLight.intensity;
        // The light starts dark and reaches its original intensity exactly when the wait ends.
        redLight.intensity = 0f;

        RaycastHit floorHit;
        // When a floor point is found, the zone is snapped onto it.
        if (LayerUtility.GetFloorTrackingHit(TransformToUse.position, out floorHit))
        {
            dangerZoneInstance.transform.position = floorHit.point;
            if (alignWithFloor)
            {
                // The negated normal points the zone into the surface; the default check avoids
                // setting forward to a zero vector when the hit carries no normal.
                var surfaceNormal = -floorHit.normal;

                if (surfaceNormal != default)
                {
                    dangerZoneInstance.transform.forward = surfaceNormal;
                }

                // Moves this object onto the floor point too, so the indicator position matches
                // the zone.
                transform.position = dangerZoneInstance.transform.position;
            }
        }

        while
        (
            currentTime < 0.666f
        )
        {
            currentTime += Time.deltaTime;
            float lerpFrac = currentTime / 0.666f;
            // At 0.333 s the scale is 0.375. Lerp clamps, so a frame that passes 0.666 s still
            // ends at 0.75.
            dangerZoneInstance.transform.localScale = Vector3.Lerp(Vector3.zero, Vector3.one * 0.75f, lerpFrac);
            yield return null;
        }

        if (PlayerLogic.Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.JumpScareProjectiles))
        {
            ProcController.JumpScareProjectile(GetBestPlayerFacingTransform());
        }

        currentTime = 0f;
        float playerDistance = float.PositiveInfinity;

        bool playerExitedZone = false;

        float waitTime;
        // HardMode overrides the chosen difficulty; any difficulty value not listed throws.
        if (Global.HardMode)
        {
            waitTime = 1f;
        }
        else
        {
            switch (GameSession.Difficulty)
            {
                case GameSession.DifficultyLevel.Easy:
                    waitTime = 2f;
                    break;
                case GameSession.DifficultyLevel.Medium:
                    waitTime = 1.5f;
                    break;
                case GameSession.DifficultyLevel.Hard:
                    waitTime = 1f;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        while (currentTime < waitTime)
        {
            currentTime += Time.deltaTime;
            playerDistance = Vector3.Distance(PlayerLogic.Player.Transform.position, dangerZoneInstance.transform.position);
            redLight.intensity = Mathf.Lerp(0f, startIntensity, currentTime / waitTime);
            // Within 0.9 counts as inside and beyond 1 counts as having left. In the band between,
            // the indicator is removed but the horror state is left unchanged and no exit is
            // recorded.
            bool playerInZone = playerDistance < 0.9f;
            if (playerInZone)
            {
                ScareController.HorrifyPlayer(this, true);
                DirectionalIndicatorUI.AddScareIndicator(this, transform.position);
            }
            else
            {
                DirectionalIndicatorUI.RemoveScareIndicator(this);
            }
            // After leaving once, stepping back in ends the wait early and goes straight to the
            // grab check.
            if (playerExitedZone && playerInZone)
            {
                break;
            }
            if (playerDistance > 1f)
            {
                playerExitedZone = true;
                ScareController.HorrifyPlayer(this, false);
            }

            yield return null;
        }

        ScareController.HorrifyPlayer(this, false);
        DirectionalIndicatorUI.RemoveScareIndicator(this);

        // The check uses the last distance measured in the loop. SpookGrabbed keeps two scares
        // from grabbing at once.
        if (playerDistance < 0.9f && !ScareController.SpookGrabbed && !LayerUtility.WallIsBlocking(TransformToUse.position, PlayerLogic.Player.OffsetPos))
        {
            yield return ScareGrab(dangerZoneInstance);
        }
        else
        {
            // This miss path marks the scare complete without calling TriggerScare, so DoScare
            // does not run and the scare timer is not reset.
            scareComplete = true;
            var startScale = dangerZoneInstance.transform.localScale;
            currentTime = 0f;
            while (currentTime < 0.5f)
            {
                currentTime += Time.deltaTime;
                float lerpFrac = currentTime / 0.5f;
                dangerZoneInstance.transform.localScale = Vector3.Lerp(startScale, Vector3.zero, lerpFrac);
                redLight.intensity = Mathf.Lerp(startIntensity, 0f, lerpFrac);
                yield return null;
            }

            bool challengeActive = SceneLogic.TrialLoadWrapper.ContentActive || SceneLogic.MawLoadWrapper.ContentActive;
            // Random.Range(0, 10) == 0 gives a 1 in 10 chance of loot, and never while trial or
            // maw content is active.
            if (UnlockState.PartingGiftUnlocked && Random.Range(0, 10) == 0 && !challengeActive)
            {
                LootSpawnOptions lootParams = new LootSpawnOptions() { DropChestSpawnWeight = 1f };
                LootController.SpawnLoot(dangerZoneInstance.transform, lootParams);
            }

            Destroy(dangerZoneInstance);
        }
    }

    /// <summary>
    /// dangerZone is null when the grab starts from a trigger or enable, and then the zone fade is
    /// skipped.
    /// </summary>
    private IEnumerator ScareGrab(GameObject dangerZone)
    {
        // Every lock taken here is undone by ReleasePlayer, which OnDisable also calls if the grab
        // is cut short.
        PlayerLogic.PlayerMovementController.Activate(false);
        PlayerLogic.PlayerMovementController.Stop();
        PlayerActionLogic.PlayerActionController.CancelAction();
        PlayerLogic.Player.SetDoNotUpdatePlayerMove(true);
        PlayerLogic.CameraLook.SetEnabled(false);
        PlayerLogic.Player.PlayerCollider.enabled = false;
        InputManager.DisableInputs();
        var startPosition = PlayerLogic.Player.Transform.position;
        var facingTransform = GetBestPlayerFacingTransform();
        var startCamRot = PlayerLogic.Player.PlayerCam.transform.rotation;
        PlayerLogic.Player.PlayerPianoRoll.enabled = false;
        PlayerLogic.Player.PlayerPianoRoll.pitch = Random.Range(1f, 1.5f);
        PlayerLogic.Player.PlayerPianoRoll.enabled = true;
        // The integer Random.Range excludes the upper bound, so any index of the effects array can
        // be picked.
        PlayerLogic.Player.JumpScareCameraEffects[Random.Range(0, PlayerLogic.Player.JumpScareCameraEffects.Length)].enabled = true;
        ScareController.SetSpookGrabbed(true);
        scareGrabbed = true;

        AmbientOcclusion aoPostEffect = GameSession.PostProcessVolume.profile.GetSetting<AmbientOcclusion>();
        float startAOIntensity = aoPostEffect.intensity;
        grabStartAOIntensity = startAOIntensity;

        Vector3 dangerZoneStartScale = dangerZone ? dangerZone.transform.localScale : Vector3.zero;
        Light dangerZoneLight = dangerZone ? dangerZone.GetComponentInChildren<Light>() : null;
        float dangerZoneStartLightIntensity = dangerZoneLight ? dangerZoneLight.intensity : 0f;

        float currentTime = 0f;
        while (currentTime < 0.25f)
        {
            currentTime += Time.deltaTime;
            // Coserp eases in: 1 − cos(x·π/2), slow at the start and fastest at the end.
            float lerpFrac = LerpFunctions.Coserp(currentTime / 0.25f);

            // Coserp passes 0.25 at about 46% of the pull, roughly 0.115 s in. Later frames call
            // TriggerScare again, but it returns once scareComplete is set.
            if (lerpFrac > 0.25f)
            {
                TriggerScare();
            }

            // An enemy grab snaps the player straight to the grab point; otherwise the player
            // eases from where they stood.
            PlayerLogic.PlayerMovementController.Warp(enemyHitReceiver ? GetMovementTargetPosition() : Vector3.Lerp(startPosition, GetMovementTargetPosition(), lerpFrac));
            PlayerLogic.Player.PlayerCam.transform.rotation = Quaternion.Slerp(startCamRot, GetCamTargetRotation(), lerpFrac);

            if (dangerZone)
            {
                dangerZone.transform.localScale = Vector3.Lerp(dangerZoneStartScale, Vector3.zero, lerpFrac);
            }

            if (dangerZoneLight)
            {
                dangerZoneLight.intensity = Mathf.Lerp(dangerZoneStartLightIntensity, 0f, lerpFrac);
            }

            // These Euler overrides are applied after the Slerp each frame. An enemy grab zeroes
            // pitch and adds the yaw offset; otherwise the pitch is fixed, and roll is always
            // zero.
            Vector3 targetCamRotation = PlayerLogic.Player.PlayerCam.transform.localEulerAngles;
            if (enemyHitReceiver)
            {
                targetCamRotation.x = 0f;
                targetCamRotation.y += angleLookOffset;
            }
            else
            {
                targetCamRotation.x = angleLookOffset;
            }
            targetCamRotation.z = 0f;

            PlayerLogic.Player.PlayerCam.transform.localEulerAngles = targetCamRotation;

            aoPostEffect.intensity.value = Mathf.Lerp(startAOIntensity, 5f, lerpFrac);
            yield return null;
        }

        Destroy(dangerZone);

        currentTime = 0f;
        int healthToTake = PlayerLogic.Player.PlayerHealth.GetHealthRatioDamage(0.33f);
        float remainingArmorDamage = 20f;
        float remainingHelmDamage = 2f;
        // Deliverance skips the damage loop entirely at a cost of 9 durability. Otherwise a
        // Hoarder loses a floored quarter of their essence, for example 10 essence loses 2.
        bool deliverance = PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.Deliverance);
        if(deliverance) PlayerLogic.Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Deliverance, 9f);
        else if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Hoarder)
        {
            PlayerLogic.Player.PlayerInventory.AddEssence(-Mathf.FloorToInt(PlayerLogic.PlayerInventory.Essence * 0.25f));
        }

        Vector3 camStartLocalPos = PlayerLogic.Player.PlayerCam.transform.localPosition;
        while (currentTime < 1f && !deliverance)
        {
            currentTime += Time.deltaTime;
            float lerpFrac = currentTime / 1f;

            // Each step takes the elapsed fraction of what remains rather than of the original
            // total, and health steps are floored. For example, 30 health at lerpFrac 0.02 floors
            // to 0 for that frame.
            int takeHealthStep = Mathf.FloorToInt(Mathf.Lerp(0f, healthToTake, lerpFrac));
            healthToTake -= takeHealthStep;

            float takeArmorStep = Mathf.Lerp(0f, remainingHelmDamage, lerpFrac);
            remainingHelmDamage -= takeArmorStep;

            float takeHelmStep = Mathf.Lerp(0f, remainingArmorDamage, lerpFrac);
            remainingArmorDamage -= takeHelmStep;

            PlayerLogic.Player.TakeDamage(new HitDetection.HitData() { SourceName = "Grasp of Horror", Damage = takeHealthStep });
            PlayerLogic.Player.DamageAllEquipment(takeArmorStep, takeHelmStep);

            PlayerLogic.PlayerMovementController.Warp(GetMovementTargetPosition());
            // The shake is rebuilt from the stored local position each frame, so it never drifts;
            // its size grows with frame time.
            PlayerLogic.Player.PlayerCam.transform.localPosition = camStartLocalPos + Random.insideUnitSphere * (3f * Time.deltaTime);

            yield return null;
        }

        Vector3 originalPlayerWorldPosition = PlayerLogic.Player.OffsetPos;
        // The line runs from the grab start, raised to the player's current height, to the
        // player's current position.
        bool wallsBlockPlayerReturn = LayerUtility.WallIsBlocking(new Vector3(startPosition.x, originalPlayerWorldPosition.y, startPosition.z), originalPlayerWorldPosition);
        bool canReturn = wallsBlockPlayerReturn || returnToStart;

        currentTime = 0f;
        while (currentTime < 0.25f)
        {
            currentTime += Time.deltaTime;
            float lerpFrac = LerpFunctions.Coserp(currentTime / 0.25f);

            aoPostEffect.intensity.value = Mathf.Lerp(5f, startAOIntensity, lerpFrac);

            // Without canReturn the player stays at the grab point while ambient occlusion eases
            // back.
            PlayerLogic.PlayerMovementController.Warp(canReturn ? Vector3.Lerp(GetMovementTargetPosition(), startPosition, lerpFrac) : GetMovementTargetPosition());

            yield return null;
        }

        // Set exactly, because the last eased frame need not land on the start value.
        aoPostEffect.intensity.value = startAOIntensity;

        if (!PlayerLogic.Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.JumpScareSlow) && !PlayerLogic.Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.JumpScareProjectiles))
        {
            PlayerLogic.Player.MakeInvincible(3f);
        }

        PlayerLogic.Player.PlayerCam.transform.localPosition = camStartLocalPos;
        // Sets the final position exactly, whatever the easing reached on the last frame.
        PlayerLogic.PlayerMovementController.Warp(canReturn ? startPosition : GetMovementTargetPosition());
        ReleasePlayer();

        if (enemyHitReceiver)
        {
            enemyHitReceiver.Freeze(false);
        }


        // Enemy grab: the offset is rotated by the enemy's rotation and added to this object's
        // position. Otherwise the point is 0.25 units in front of the facing transform.
        Vector3 GetMovementTargetPosition() =>
            enemyHitReceiver ? (enemyHitReceiver.transform.rotation * enemyGrabOffset) + transform.position : facingTransform.position + (facingTransform.forward * .25f);

        // The camera looks from that grab position toward the facing transform.
        Quaternion GetCamTargetRotation() => Quaternion.LookRotation(facingTransform.position - (enemyHitReceiver ? (enemyHitReceiver.transform.rotation * enemyGrabOffset) + transform.position : facingTransform.position + (facingTransform.forward * .25f)));
    }

    /// <summary>
    /// Ends a grab: the camera effects go off, control comes back if the player survived, and
    /// collision and the grabbed state are restored.
    /// </summary>
    private void ReleasePlayer()
    {
        foreach (BaseEffect baseEffect in PlayerLogic.Player.JumpScareCameraEffects)
        {
            baseEffect.enabled = false;
        }

        if (!PlayerLogic.Player.IsDead)
        {
            InputManager.EnableInputs();
            PlayerLogic.CameraLook.ResetRotationValues();
            PlayerLogic.CameraLook.SetEnabled(true);
            PlayerLogic.PlayerMovementController.Activate(true);
            PlayerLogic.Player.SetDoNotUpdatePlayerMove(false);
        }
        PlayerLogic.Player.PlayerCollider.enabled = true;
        ScareController.SetSpookGrabbed(false);
        scareGrabbed = false;
    }

    /// <summary>
    /// Priority order: the reference transform, then the animator's transform, then this object.
    /// </summary>
    private Transform GetBestPlayerFacingTransform()
    {
        Transform toReturn = referenceTransform;
        if (toReturn == null)
        {
            toReturn = scareAnimator == null ? transform : scareAnimator.transform;
        }
        return toReturn;
    }

    /// <summary>
    /// Makes DoScare run only while the scare is incomplete, and restarts the controller's scare
    /// timer after each run.
    /// </summary>
    private void TriggerScare()
    {
        if (scareComplete)
            return;
        DoScare();
        scareComplete = true;
        ScareController.ResetScareTimer();
    }

    /// <summary>
    /// Clearing this lets OnTriggerEnter accept the player again; scareComplete is left as it is.
    /// </summary>
    public void AnimationEvent_ResetScareTriggered()
    {
        scareTriggered = false;
    }

    /// <summary>
    /// Freezes the enemy only during an active grab; the end of ScareGrab and OnDisable unfreeze
    /// it.
    /// </summary>
    public void AnimationEvent_FreezeOnGrab()
    {
        if (!enemyHitReceiver || !scareGrabbed)
            return;
        enemyHitReceiver.Freeze(true);
    }

    protected abstract void DoScare();
}
