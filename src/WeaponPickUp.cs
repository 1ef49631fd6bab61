/*
 * MonoBehaviour for a weapon lying in the world or held in hand. It builds the weapon's item
 * stats, scales hit damage by item level, tracks durability and reacts to hits and breakage. Awake
 * prepares hitboxes, durability and cached transforms. Start calls SetUp, which runs once under
 * the didSetup guard: it rolls or restores the item level, names the object, spawns its highlight
 * and applies durability bonuses from permanent perks. Hits wear durability down, a break unequips
 * and destroys the weapon, and destruction sells the item unless it was already sold or broken.
 */
using Ara;
using EnemyLogic;
using PlayerActionLogic;
using PlayerLogic;
using static SoundBridge;
using VLB;
using HitDetection;
using UnityEngine;
using static ItemStats;

public class WeaponPickUp : MonoBehaviour
{
    public enum WeaponAttackType
    {
        Normal,
        Thrust,
        Whirlwind,
    }

    /// <summary>
    /// Rotation for a weapon lying on the floor, a quarter turn about Z.
    /// </summary>
    public static Quaternion FloorRestingRotation = Quaternion.Euler(0, 0, 90);

    [SerializeField] public float AnimationSpeed = 1f;
    [SerializeField] public float RapidFireInterval = .1f;
    [SerializeField] public string BaseName;
    [SerializeField] private Sprite uiIcon;
    [SerializeField] private Transform corpseReference;
    [SerializeField] private ProjectileWeapon projectileWeapon;
    [SerializeField] private AnimatorOverrideController animatorOverride;
    [SerializeField] private SfxGroup swingSfx;
    [SerializeField] private SfxGroup hitSfx;
    [SerializeField] private WeaponAttackType attackType;
    [SerializeField] private DurabilityStats durabilityStats;
    [SerializeField] private WeaponContent weaponContentMainHand;
    [SerializeField] private WeaponContent weaponContentOffHand;
    [SerializeField] private System.Collections.Generic.List<MazeSpawnableItemPerk> allowedPerks;

    private int startingLevel;
    private bool didSetup;
    private bool sold;
    private VolumetricLightBeamSD itemHighlight;
    private Hitbox[] hitboxes;

    public int WeaponBaseDamage => weaponContentMainHand.HitData.Damage;
    public int GetDamage() => PlayerWeaponController.GetWeaponContentDamage(weaponContentMainHand);
    public int ItemLevel => ItemStats?.ItemLevel ?? 0;
    public SfxGroup SwingSfx => swingSfx;
    public SfxGroup HitSfx => hitSfx;
    /// <summary>
    /// The off-hand setup decides the grip. A hand reference with a hitbox means a second weapon, a
    /// hand reference without one means a shield, and no hand reference means neither.
    /// </summary>
    public bool DualWield => WeaponContentOffHand.HandReference && WeaponContentOffHand.weaponHitbox;
    public bool OneHandShield => WeaponContentOffHand.HandReference && !WeaponContentOffHand.weaponHitbox;
    public WeaponAttackType MyAttackType => attackType;
    public Sprite UIIcon => uiIcon;
    public Transform CorpseReference => corpseReference;
    public ProjectileWeapon ProjectileWeapon => projectileWeapon;
    public DurabilityStats DurabilityStats => durabilityStats;
    public WeaponContent WeaponContentMainHand => weaponContentMainHand;
    public WeaponContent WeaponContentOffHand => weaponContentOffHand;
    public AnimatorOverrideController AnimatorOverrideController => animatorOverride;

    public Vector3 InitialScale { get; private set; }
    public int LevelBonus { get; set; }
    public ItemRarity RarityOverride { get; set; }
    public string FullName { get; set; }
    public ItemSaveData ItemSaveData { get; set; }
    public ItemStats ItemStats { get; set; }
    public EmissionLerp EmissionLerp { get; private set; }

    private void OnValidate()
    {
        // Keeps BaseName matched to the object name in the editor, since SetUp builds the full
        // name from BaseName and then renames the object.
        if (!string.Equals(BaseName, name))
        {
            BaseName = name;
        }
    }

    private void Awake()
    {
        // Stalker-class players get a normal swing in place of the whirlwind attack.
        if (Global.PlayerClass && Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Stalker && attackType == WeaponAttackType.Whirlwind)
        {
            attackType = WeaponAttackType.Normal;
        }
        durabilityStats.Init();
        hitboxes = GetComponentsInChildren<Hitbox>();
        EmissionLerp = GetComponentInChildren<EmissionLerp>();
        InitialScale = transform.localScale;
        // Both hands are cached; an off hand with no weapon transform is skipped by the cache
        // method's guard.
        weaponContentMainHand.CacheInitialTransformValues();
        weaponContentOffHand.CacheInitialTransformValues();
        foreach (var hitbox in hitboxes)
        {
            hitbox.HitboxCollisionEvent += OnWeaponHit;
        }
        DurabilityStats.OnBreak += OnWeaponBreak;
    }

    private void OnDestroy()
    {
        durabilityStats.DeInit();
        foreach (var hitbox in hitboxes)
        {
            hitbox.HitboxCollisionEvent -= OnWeaponHit;
        }
        DurabilityStats.OnBreak -= OnWeaponBreak;
        if (GameSession.Exists)
        {
            GameSession.UnsubscribeActivatePermanentPerk(OnPermanentPerkActivated);
        }
        // Passes false, so destruction spawns no essence. If Sell or a break already set sold,
        // this call does nothing.
        Sell(false);
    }

    private void Start()
    {
        SetUp();
    }

    private void Update()
    {
        // Only projectile weapons refresh the highlight each frame, and that relies on SetUp
        // having spawned it.
        if (ProjectileWeapon != null)
        {
            itemHighlight.UpdateAfterManualPropertyChange();
        }
    }

    public void SetUp()
    {
        if (didSetup)
        {
            return;
        }
        // Saved items keep their stored level; new items roll one through GetItemLevel from
        // startingLevel plus LevelBonus.
        var itemLevel = ItemSaveData?.ItemLevel ?? GetItemLevel(startingLevel + LevelBonus);
        if (ItemSaveData is null)
        {
            // New items draw perks from allowedPerks, while saved items pass their save data
            // instead.
            var tempItemPerks = new System.Collections.Generic.List<MazeSpawnable>();
            MazeSpawnable.AddSpawnableToList(allowedPerks, tempItemPerks);
            var oldItemStats = ItemStats;
            ItemStats = new ItemStats(itemLevel, Equipment.EquipmentType.Weapon, RarityOverride, tempItemPerks, null, oldItemStats);
        }
        else
        {
            ItemStats = new ItemStats(itemLevel, Equipment.EquipmentType.Weapon, RarityOverride, null, ItemSaveData);
        }
        SetItemVisuals(transform, ItemStats);
        // Saved items keep their stored name; otherwise the prefix, base name and affix are joined
        // with no separator.
        FullName = ItemSaveData?.FullName ?? $"{ItemStats.Prefix}{BaseName}{ItemStats.Affix}";
        transform.name = FullName;
        // Damage is multiplied in place and floored, so running this twice would compound it,
        // which didSetup prevents. Level 0 leaves damage unchanged.
        if (ItemLevel > 0)
        {
            var itemLevelCoefficient = MathFormulas.StandardLevelMultiplier(ItemLevel);
            var mainHandDamage = weaponContentMainHand.HitData.Damage;
            var offhandDamage = weaponContentOffHand.HitData.Damage;
            weaponContentMainHand.HitData.Damage = Mathf.FloorToInt(mainHandDamage * itemLevelCoefficient);
            weaponContentOffHand.HitData.Damage = Mathf.FloorToInt(offhandDamage * itemLevelCoefficient);
        }
        // The highlight is spawned hidden; ShowItemHighlight turns it on later.
        itemHighlight = LootController.SpawnHighlight(transform);
        ShowItemHighlight(false);
        // Each later activation of a relevant permanent perk adds its own increase, so the maximum
        // can grow more than once.
        ScaleDurability();
        // The subscription is made after the initial scaling, so it reacts only to perks activated
        // later. OnDestroy unsubscribes while the session exists.
        GameSession.SubscribeActivatePermanentPerk(OnPermanentPerkActivated);
        didSetup = true;
    }

    public void OverrideStartingLevel(int level)
    {
        startingLevel = level;
    }

    private void OnPermanentPerkActivated(PerkDataPermanent.PermanentPerkType perkType)
    {
        // Weapon Mastery applies only to melee weapons and Mental Fortitude only to projectile
        // weapons.
        if ((perkType == PerkDataPermanent.PermanentPerkType.WeaponMastery && !projectileWeapon) ||
            (perkType == PerkDataPermanent.PermanentPerkType.MentalFortitude && projectileWeapon))
        {
            durabilityStats.IncreaseDurabilityMaximum(Global.GetPermanentPerkData(perkType).PercentValue);
        }
    }

    public void Sell(bool spawnEssence)
    {
        if (sold)
        {
            return;
        }
        // sold is set after the sale, so repeated calls, including the one from OnDestroy, sell
        // the item once.
        ItemSeller.SellItem(ItemStats, BaseName, transform, spawnEssence);
        sold = true;
    }

    private void ScaleDurability()
    {
        // Applies the same perk-to-weapon rule as OnPermanentPerkActivated, but for perks already
        // held at setup.
        if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.WeaponMastery) && !projectileWeapon)
        {
            durabilityStats.IncreaseDurabilityMaximum(Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.WeaponMastery).PercentValue);
        }

        if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.MentalFortitude) && projectileWeapon)
        {
            durabilityStats.IncreaseDurabilityMaximum(Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.MentalFortitude).PercentValue);
        }
    }

    private void OnWeaponBreak()
    {
        Hooks.WeaponBreakSfx.Play(Player.PlayerCam.transform);
        // The current action is cancelled and the IK weapon cleared only when this is the equipped
        // weapon.
        if (PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp == this)
        {
            PlayerActionController.CancelAction();
            PlayerIKController.SetActiveWeapon(null);
        }
        // Marking it sold stops OnDestroy from selling a broken weapon.
        sold = true;
        PlayerWeaponController.DestroyWeapon(transform);
    }

    private void OnWeaponHit(Collision collision, Hitbox hitbox, HitData hitData)
    {
        // The power-strike proc runs for every hitbox collision, before the check for an enemy.
        ProcController.ProcPowerStrikeOnHitEffect();
        // The hit sound needs positive damage and at least one contact, and it plays at the first
        // contact point.
        if (hitData.Damage > 0 && collision.contactCount > 0)
        {
            var point = collision.GetContact(0).point;
            hitSfx.Play(point);
        }
        var enemyHitReceiver = collision.gameObject.GetComponentInParent<EnemyHitReceiver>();
        // Collisions with non-enemies, and repeat hits on an enemy the same hitbox already struck,
        // cost no durability.
        if (!enemyHitReceiver || enemyHitReceiver.AlreadyHit(hitbox))
        {
            return;
        }
        ProcController.TryPerfectParryExplosion();
        if (PlayerCombos.PriorityComboPerformed(PlayerCombos.EyeOfTheStorm) && !PlayerWeaponController.IsRapidFire)
        {
            ProcController.FreezeProc(collision.transform, false);
        }
        // Wear per hit is 1 normally and 0.33 in rapid fire, times 0.75 for a melee weapon with
        // Iron Grip and times 0.1 for a projectile weapon. For example, rapid-fire melee with Iron
        // Grip costs 0.2475.
        var coefficient = PlayerWeaponController.IsRapidFire ? .33f : 1;
        if (!projectileWeapon && Player.HasPerkType(PerkDataEquip.EquipPerkType.IronGrip))
        {
            coefficient *= .75f;
        }
        if (projectileWeapon)
        {
            coefficient *= 0.1f;
        }
        durabilityStats.TakeDamageUse(coefficient);
    }
    
    public static int GetItemLevel(int startingLevel)
    {
        // The integer Random.Range excludes its maximum, so the roll is 0 to 99. A roll of 0 to 10
        // (11 in 100) aims one level above the current level, 11 to 55 (45 in 100) aims at it, and
        // 56 to 99 (44 in 100) aims one below.
        var chanceRoll = Random.Range(0, 100);
        var currentLevel = GameSession.CurrentOverallLevel;
        int rollMethod;
        if (chanceRoll <= 10)
        {
            rollMethod = currentLevel + 1;
        }
        else if (chanceRoll <= 55)
        {
            rollMethod = currentLevel;
        }
        else
        {
            rollMethod = currentLevel - 1;
        }
        // A negative current level bases the roll at 0.
        if (currentLevel < 0)
        {
            rollMethod = 0;
        }
        // Adds 1 to 4. For example, with current level 3, a roll of 60, startingLevel 2 and a
        // random 3, the result is 2 + 2 + 3 = 7. The clamp below keeps the result at 0 or above.
        rollMethod += startingLevel + Random.Range(1, 5);
        if (rollMethod < 0)
        {
            rollMethod = 0;
        }
        return rollMethod;
    }
    
    public static void SetItemVisuals(Transform myTransform, ItemStats itemStats, ParticleSystem particles = null)
    {
        var emissionLerp = myTransform.GetComponentInChildren<EmissionLerp>();
        // The glow colour is the fixed orange, whatever itemStats holds. Without an EmissionLerp
        // child the method returns early, so the particles are not recoloured either.
        var color = ItemStats.Orange;
        if (emissionLerp == null)
        {
            return;
        }
        emissionLerp.SetEndColor(color);
        emissionLerp.DefaultColor = color;
        if (particles != null)
        {
            var main = particles.main;
            main.startColor = color;
        }
    }

    public void ShowItemHighlight(bool show)
    {
        itemHighlight.gameObject.SetActive(show);
        if (!show)
        {
            return;
        }
        // Sets a fixed world rotation, independent of how the weapon lies.
        itemHighlight.transform.rotation = Quaternion.Euler(-90f, 0, 0);
        var tempTransform = itemHighlight.transform.parent;
        var localTransform = itemHighlight.transform;
        // Detaching and setting the scale to one makes the beam unit size in world terms.
        // Reattaching with world values kept preserves that size, so the weapon's scale does not
        // stretch the beam.
        localTransform.SetParent(null);
        localTransform.localScale = Vector3.one;
        itemHighlight.transform.SetParent(tempTransform, true);
    }
}
