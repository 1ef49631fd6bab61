/*
 * A ScriptableObject asset holding the game's tuning colours for swings, infusion, combos and
 * enemy damage and flash effects. Static getters read them from a single instance that is loaded
 * lazily from Resources on first access. The field initialisers act only as defaults for a new
 * asset, because the serialized values in the loaded asset override them.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Global Color Data")]
public class GlobalColorData : ScriptableObject
{
    [SerializeField] private Color regularSwingColor = new Color(0.0f, 0.25f, 0, 0.5f);
    [SerializeField] private Color powerSwingColor = new Color(0.75f, 0.35f, 0f, 1f);
    [SerializeField] private Color powerSwingTrailColor = new Color(0.75f, 0.35f, 0f, 1f);
    [SerializeField] private Color weaponInfusionColor = new Color(0, 0.35f, 0.35f, 1f);
    [SerializeField] private Color highComboBodyColor = new Color(0.35f, 0.2f, 0f, 1f);
    [SerializeField] private Color enemyDamageColor = new Color(0.25f, 0.1f, 0.25f, 1f);
    [SerializeField] private Color rareEnemyDamageColor = new Color(0.5f, 0, 0.5f, 1f);
    [SerializeField] private Color enemyHitFlashColor = new Color(0.3f, 0.25f, 0f);
    [SerializeField] private Color enemyChargeFlashColor = new Color(0.49411764705f, 0.4078431372549f, 0f);
    [SerializeField] private Color enemyActionFlashColor = new Color(0f, 0.25f, 0f);
    [SerializeField] private Color enemyDefenseFlashColor = new Color(0f, 0.35f, 0.75f);
    [SerializeField] private Color fleshCreatureHitFlashColor = new Color(0.2f, 0f, 0f);

    /// <summary>
    /// The shader property id is computed once at type initialisation, so material calls can pass
    /// an integer instead of looking up the name each time.
    /// </summary>
    public static int OverrideColorID = Shader.PropertyToID("_OverrideColor");

    public static Color RegularSwingColor { get => Instance.regularSwingColor; }
    public static Color PowerSwingColor { get => Instance.powerSwingColor; }
    public static Color PowerSwingTrailColor { get => Instance.powerSwingTrailColor; }
    public static Color WeaponInfusionColor { get => Instance.weaponInfusionColor; }
    public static Color HighComboBodyColor { get => Instance.highComboBodyColor; }
    public static Color EnemyDamageColor { get => Instance.enemyDamageColor; }
    public static Color RareEnemyDamageColor { get => Instance.rareEnemyDamageColor; }
    public static Color EnemyHitFlashColor { get => Instance.enemyHitFlashColor; }
    public static Color EnemyChargeFlashColor { get => Instance.enemyChargeFlashColor; }
    public static Color EnemyActionFlashColor { get => Instance.enemyActionFlashColor; }
    public static Color EnemyDefenseFlashColor { get => Instance.enemyDefenseFlashColor; }
    public static Color FleshCreatureHitFlashColor { get => Instance.fleshCreatureHitFlashColor; }

    private static GlobalColorData instance;
    /// <summary>
    /// Loads only while instance is null or destroyed, so it can be called early to take the load
    /// cost up front. If no asset exists at that path, instance stays null and the next getter call
    /// retries the load.
    /// </summary>
    public static void Initialize()
    {
        if (!instance)
        {
            instance = Resources.Load<GlobalColorData>("GlobalColorData");
        }
    }

    private static GlobalColorData Instance {
        get {
            Initialize();
            return instance;
        }
    }
}
