/*
 * Builds an equipment item's stats and name once, on first SetUp. It either rolls new stats from
 * the allowed perks or rebuilds them from ItemSaveData, then sets one implicit stat according to
 * the equipment type. Durability is set up in Awake, and breaking unequips the item, plays a sound
 * and destroys it. Each ArmorMastery activation raises maximum durability. Equip sends fist and
 * leg subtypes to their weapon controllers, and Sell runs at most once, either when called or from
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using PlayerLogic;
using SideWeaponLogic;
using UI;
using UnityEngine;

/// 
/// Used for equipment, such as weapons or armor.
/// 
public class Equipment : MonoBehaviour
{
    [SerializeField]
    private EquipmentType equipmentType;
    [SerializeField]
    private SubEquipmentType subEquipmentType;
    [SerializeField]
    private Sprite uiIcon;
    [SerializeField]
    private ParticleSystem particle;
    [SerializeField]
    private DurabilityStats durabilityStats;
    [SerializeField]
    private List<MazeSpawnableItemPerk> allowedPerks;
    /// <summary>
    /// Copied from the object name in the editor; FullName wraps it in the rolled prefix and affix.
    /// </summary>
    public string BaseName;    

    private bool didSetup;
    /// <summary>
    /// Makes Sell run once; a break also sets it, so a broken item is not sold on destroy.
    /// </summary>
    private bool sold;        
    
    public string FullName { get; set; }
    public EquipmentType MyEquipmentType => equipmentType;
    public SubEquipmentType MySubEquipmentType => subEquipmentType;
    public DurabilityStats DurabilityStats => durabilityStats;
    public Sprite UIIcon => uiIcon;
    public ItemSaveData ItemSaveData { get; set; }
    public ItemStats ItemStats { get; set; }
    public int ImplicitDefense { get; private set; }
    public int ImplicitSpeed { get; private set; }
    public int ImplicitAttack { get; private set; }
    public int ImplicitHealth { get; private set; }
    public bool Equipped { get; private set; }
    public int LevelBonus { get; set; }

    /// <summary>
    /// Reads 0 until SetUp has created ItemStats.
    /// </summary>
    public int ItemLevel => ItemStats?.ItemLevel ?? 0;
    public ItemStats.ItemRarity RarityOverride { get; set; }

    private void OnValidate()
    {
        BaseName = name;
    }

    private void Awake()
    {
        DurabilityStats.Init();
        DurabilityStats.OnBreak += OnEquipmentBreak;
    }

    private void OnDestroy()
    {
        DurabilityStats.OnBreak -= OnEquipmentBreak;
        DurabilityStats.DeInit();

        if (GameSession.Exists)
        {
            GameSession.UnsubscribeActivatePermanentPerk(OnPermanentPerkActivated);
        }

        // Destroying the item sells it without essence unless it was already sold or broke.
        Sell(false);
    }

    private void Start()
    {
        SetUp();
    }

    public void SetUp()
    {
        // Prevents a second setup when SetUp is called directly and then again from Start.
        if (didSetup)
        {
            return;
        }

        // A saved level wins; otherwise the level is rolled from LevelBonus.
        int itemLevel = ItemSaveData?.ItemLevel ?? WeaponPickUp.GetItemLevel(LevelBonus);

        if (ItemSaveData == null)
        {
            List<MazeSpawnable> spawnables = new List<MazeSpawnable>();
            MazeSpawnable.AddSpawnableToList(allowedPerks, spawnables);
            // Any ItemStats set before SetUp is passed as prior data to the new roll.
            ItemStats preData = ItemStats;
            ItemStats = new ItemStats(itemLevel, equipmentType, RarityOverride, spawnables, null, preData);
        }
        else
        {
            ItemStats = new ItemStats(itemLevel, equipmentType, RarityOverride, null, ItemSaveData);
        }

        WeaponPickUp.SetItemVisuals(transform, ItemStats, this.particle);
        FullName = ItemSaveData?.FullName ?? ItemStats.Prefix + BaseName + ItemStats.Affix;
        transform.name = FullName;

        // Level 0 is treated as 1, so every implicit stat is at least 2.
        int setLevel = ItemStats.ItemLevel == 0 ? 1 : ItemStats.ItemLevel;

        switch (MyEquipmentType)
        {
            case EquipmentType.Boots:
                // Saved values win over scaling. Example: level 3 boots get speed 4, and a level 3
                // helmet gets health 6.
                ImplicitSpeed = ItemSaveData?.ImplicitSpeed ?? LevelScale(setLevel);
                break;
            case EquipmentType.Helmet:
                ImplicitHealth = ItemSaveData?.ImplicitHealth ?? LevelScaleAndExtra(setLevel);
                break;
            case EquipmentType.Armor:
                ImplicitDefense = ItemSaveData?.ImplicitDefense ?? LevelScale(setLevel);
                break;
            case EquipmentType.Gauntlets:
                ImplicitAttack = ItemSaveData?.ImplicitAttack ?? LevelScale(setLevel);
                break;
            case EquipmentType.None:
                break;
            default:
                // Weapon, or any other value not listed, reaches this throw.
                throw new ArgumentOutOfRangeException();
        }

        LootController.SpawnHighlight(transform);
        ScaleDurability();
        // Subscribed only after setup; OnDestroy unsubscribes when a GameSession exists.
        GameSession.SubscribeActivatePermanentPerk(OnPermanentPerkActivated);

        didSetup = true;
    }

    public void Sell(bool spawnEssence)
    {
        if (sold) { return; }

        ItemSeller.SellItem(ItemStats, BaseName, transform, spawnEssence);
        sold = true;
    }

    private void OnPermanentPerkActivated(PerkDataPermanent.PermanentPerkType perkType)
    {
        if (perkType == PerkDataPermanent.PermanentPerkType.ArmorMastery)
        {
            ScaleDurability();
        }
    }

    private void ScaleDurability()
    {
        if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.ArmorMastery))
        {
            // Runs in SetUp and again on each ArmorMastery activation, raising the maximum by the
            // perk's percent value each time.
            durabilityStats.IncreaseDurabilityMaximum(Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.ArmorMastery).PercentValue);
        }
    }

    public void Equip(bool equip)
    {
        Equipped = equip;

        // Only Claws, Caestus and Guillotine reach a controller; other subtypes only set Equipped.
        switch (subEquipmentType)
        {
            case SubEquipmentType.Caestus:
            case SubEquipmentType.Claws:
                if (equip)
                {
                    FistWeaponController.Equip(subEquipmentType);
                }
                else
                {
                    FistWeaponController.Unequip();
                }

                break;
            case SubEquipmentType.Guillotine:
                if (equip)
                {
                    LegWeaponController.Equip(subEquipmentType);
                }
                else
                {
                    LegWeaponController.Unequip();
                }

                break;
        }
    }

    private void OnEquipmentBreak()
    {
        PlayerLogic.Player.PlayerInventory.UnEquip(this);
        SoundBridge.Hooks.WeaponBreakSfx.Play(PlayerLogic.Player.PlayerCam.transform);
        sold = true;
        Destroy(gameObject);
    }

    
    private static int LevelScale(int itemLevel)
    {
        // Gives itemLevel + 1, so level 4 gives 5; FloorToInt does not change an integer sum.
        return Mathf.FloorToInt(itemLevel + 1);
    }

    private static int LevelScaleAndExtra(int itemLevel)
    {
        // Level 3 gives (3 + 1) × 1.5 = 6, and level 2 gives 4.5, floored to 4.
        return Mathf.FloorToInt((itemLevel + 1) * 1.5f);
    }

    public enum EquipmentType
    {
        None, Boots, Helmet, Armor, Gauntlets, Weapon
    }

    public enum SubEquipmentType
    {
        None, Claws, Guillotine, Caestus
    }
}
