/*
 * Exposes the scene's effect players and jump scare danger zone objects through static properties
 * that read from the single protected instance, so callers need no reference to it. It also builds
 * the whirlwind effect attached to the player camera.
 */
using PlayerLogic;
using UnityEngine;


public class EffectsReferences : ProtectedSingletonBehavior<EffectsReferences>
{
    /// <summary>
    /// Each static getter goes through Instance at the moment it is called.
    /// </summary>
    public static EffectsPlayer PortalPlayerEffectsPlayer => Instance.portalEffectsPlayer;
    public static EffectsPlayer RedPortalPlayerEffectsPlayer => Instance.redPortalEffectsPlayer;
    public static EffectsPlayer BloodExplosionEffectsPlayer => Instance.bloodExplosionEffectsPlayer;
    public static EffectsPlayer HealthPotionEffectsPlayer => Instance.healthPotionEffectsPlayer;
    public static EffectsPlayer WizardOilEffectsPlayer => Instance.wizardOilEffectsPlayer;
    public static EffectsPlayer BloodSpawnEffectsPlayer => Instance.bloodSpawnEffectsPlayer;
    public static EffectsPlayer WhirlwindEffectsPlayer => Instance.whirlwindEffectsPlayer;
    public static EffectsPlayer CraftingSparkEffectsPlayer => Instance.craftingSparkEffectsPlayer;
    public static EffectsPlayer RareSparkEffectsPlayer => Instance.rareSparkEffectsPlayer;
    public static EffectsPlayer SellItemEffectsPlayer => Instance.sellItemEffectsPlayer;
    public static EffectsPlayer StatUpgradeEffectsPlayer => Instance.statUpgradeEffectsPlayer;
    /// <summary>
    /// The two danger zone entries are plain GameObjects, not effect players.
    /// </summary>
    public static GameObject JumpScareDangerZone => Instance.jumpScareDangerZone;
    public static GameObject JumpScareDangerZoneAlternate => Instance.jumpScareDangerZoneAlternate;

    [SerializeField] private EffectsPlayer portalEffectsPlayer;
    [SerializeField] private EffectsPlayer redPortalEffectsPlayer;
    [SerializeField] private EffectsPlayer healthPotionEffectsPlayer;
    [SerializeField] private EffectsPlayer wizardOilEffectsPlayer;
    [SerializeField] private EffectsPlayer bloodSpawnEffectsPlayer;
    [SerializeField] private EffectsPlayer whirlwindEffectsPlayer;
    [SerializeField] private EffectsPlayer craftingSparkEffectsPlayer;
    [SerializeField] private EffectsPlayer rareSparkEffectsPlayer;
    [SerializeField] private EffectsPlayer sellItemEffectsPlayer;
    [SerializeField] private EffectsPlayer bloodExplosionEffectsPlayer;
    [SerializeField] private EffectsPlayer statUpgradeEffectsPlayer;

    [SerializeField] private GameObject jumpScareDangerZone;
    [SerializeField] private GameObject jumpScareDangerZoneAlternate;

    /// <summary>
    /// Plays the whirlwind at the camera, passing the camera transform, and returns the particle
    /// system to the caller.
    /// </summary>
    public static ParticleSystem SetupWhirlwindEffect(bool halfWhirlwind)
    {
        Transform cameraTransform = Player.PlayerCam.transform;
        
        const float halfWhirlwindAlpha = 0.15f;
        // Half whirlwind is faint white at alpha 0.15; full whirlwind is red at alpha 0.5.
        Color whirlwindColor = halfWhirlwind ? new Color(1f, 1f, 1f, halfWhirlwindAlpha) : new Color(1f, 0f, 0f, 0.5f);
        ParticleSystem effect = WhirlwindEffectsPlayer.PlayEffect(cameraTransform.position, cameraTransform.transform, true,
                                                            null, whirlwindColor);

        // Switching the object off and on re-runs the OnDisable and OnEnable callbacks of its
        // components.
        effect.gameObject.SetActive(false);
        effect.gameObject.SetActive(true);

        Transform effectTransform = effect.transform;
        // Places the effect one unit down from its parent in local space, with no rotation
        // relative to it.
        effectTransform.localPosition = new Vector3(0f, -1f, 0f);
        effectTransform.localRotation = Quaternion.identity;

        return effect;
    }
}
