/*
 * Rolls or reloads an equipment item's bonuses, tracks its wear, and makes weighted random picks.
 * For a new item, ItemStats raises the level with player bonuses and picks a rarity. It then
 * filters the allowed perks and sets stats and a perk, either by rarity or copied from an item
 * being upgraded, and last a name affix. DurabilityStats needs Init first, and all later changes
 * go through one setter that flags damage, raises OnBreak and marks the UI for refresh.
 * GetRandomOption sums the weights, then walks the same options again to pick one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PlayerActionLogic;
using PlayerLogic;
using UI;
using UnityEngine;
using Random = UnityEngine.Random;
using static PerkDataEquip;


public class ItemStats
{
    public int HealthBonus { get; private set; }


    public int LuckBonus { get; private set; }


    public int SpeedBonus { get; private set; }


    public int AttackBonus { get; private set; }


    public int DefenseBonus { get; private set; }


    public ItemRarity MyItemRarity { get; private set; }


    public string Prefix { get; private set; }


    public string Affix { get; private set; }


    public int ItemLevel { get; }


    public Equipment.EquipmentType EquipmentType { get; }


    /// <summary>
    /// Perk spawnables this item may roll from; filled in the constructor without perks the class
    /// has innately, bans, or that the session lists as special.
    /// </summary>
    private List<MazeSpawnable> myAllowedPerks = new List<MazeSpawnable>();


    public enum ItemRarity
    {
        Common,
        Rare,
        Legendary,
        Mythic,
        Godlike
    }

    public enum ItemStat
    {
        Attack,
        Defense,
        Luck,
        Speed,
        Health
    }


    /// <summary>
    /// Holds a level for every EquipPerkType, seeded to 0, so a lookup by any perk type finds a
    /// key; 1 or more means the item has that perk.
    /// </summary>
    public Dictionary<EquipPerkType, int> PerkBonuses = new Dictionary<EquipPerkType, int>();


    /// <summary>
    /// A saved item keeps its stored bonuses, rarity, perk levels and the passed level, with no
    /// prefix or affix. A new item runs through level, rarity, perks, stats and name in that order,
    /// because stats scale with the final ItemLevel and the name reads the stats.
    /// </summary>
    public ItemStats(int itemLevel, Equipment.EquipmentType equipmentType, ItemRarity rarityOverride = ItemRarity.Common, List<MazeSpawnable> allowedSpawnablePerks = null, ItemSaveData itemSaveData = null, ItemStats upgradeItemStats = null)
    {
        EquipmentType = equipmentType;
        ItemLevel = itemLevel;

        foreach (EquipPerkType equipPerkType in System.Enum.GetValues(typeof(EquipPerkType))) {
            PerkBonuses.Add(equipPerkType, 0);
        }

        if (itemSaveData != null) {
            HealthBonus = itemSaveData.HealthBonus;
            DefenseBonus = itemSaveData.DefenseBonus;
            AttackBonus = itemSaveData.AttackBonus;
            SpeedBonus = itemSaveData.SpeedBonus;
            LuckBonus = itemSaveData.LuckBonus;
            MyItemRarity = itemSaveData.MyItemRarity;

            foreach (ItemSkillSaveData itemSkillSaveData in itemSaveData.MyItemSkills) {
                int value = itemSkillSaveData.PerkLevel;
                PerkBonuses[itemSkillSaveData.PerkType] = value;
            }
        }
        else {
            if (GameSession.Exists && Player.Exists) {
                if (EquipmentType != Equipment.EquipmentType.Weapon && Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.ArmorMastery)) {
                    PerkDataPermanent perkData = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.ArmorMastery);
                    ItemLevel += perkData.GetSecondaryValue(0);
                }

                ItemLevel += Player.GetChallengeOrbItemLevelTotalBonus();
            }


            // This tests the parameter, not the raised ItemLevel, so an item asked for below level
            // 1 keeps zero stats and Common rarity.
            if (itemLevel < 1) {
                return;
            }


            // Common as the override means no override, so the rarity is rolled.
            if (rarityOverride == ItemRarity.Common) {
                SetRarity();
            }
            else {
                MyItemRarity = rarityOverride;
            }

            // Gladiator items end up only Common or Mythic: Rare drops to Common, and Legendary
            // and Godlike become Mythic.
            if (Global.PlayerClass && Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Gladiator) {
                MyItemRarity = MyItemRarity switch
                {
                    ItemRarity.Rare => ItemRarity.Common,
                    ItemRarity.Legendary => ItemRarity.Mythic,
                    ItemRarity.Godlike => ItemRarity.Mythic,
                    _ => MyItemRarity
                };
            }

            if (MyItemRarity == ItemRarity.Rare) {
                ItemLevel += 3;
            }


            if (allowedSpawnablePerks != null) {
                foreach (MazeSpawnable allowedSpawnablePerk in allowedSpawnablePerks) {
                    if (allowedSpawnablePerk is MazeSpawnableItemPerk perk) {
                        var globalPlayerClass = Global.PlayerClass;
                        if (globalPlayerClass.HasInnateEquipPerkType(perk.EquipPerkType) || globalPlayerClass.BannedEquipPerks.Contains(perk.EquipPerkType) || Global.SessionProgressData.SpecialPerks.Contains(perk.EquipPerkType)) {
                            continue;
                        }
                        myAllowedPerks.Add(allowedSpawnablePerk);
                    }
                }
            }

            if (upgradeItemStats != null) {
                SetUpgradedStats(upgradeItemStats);
            }
            else {
                SetStats();
            }

            SetName();
        }
    }


    private void SetRarity()
    {
        // Thresholds are tested from the top: a roll of 80 fails Godlike and Mythic and gives
        // Legendary, and 65 or below is Common.
        float roll = MathFormulas.GetItemRollWithRarityBonus();

        if (roll > 95) {
            MyItemRarity = ItemRarity.Godlike;
        }
        else if (roll > 85) {
            MyItemRarity = ItemRarity.Mythic;
        }
        else if (roll > 75) {
            MyItemRarity = ItemRarity.Legendary;
        }
        else if (roll > 65) {
            MyItemRarity = ItemRarity.Rare;
        }
        else {
            MyItemRarity = ItemRarity.Common;
        }
    }

    private void SetUpgradedStats(ItemStats statsToUpgrade)
    {
        // Every stat the old item has above zero is carried over at its maximum for the new level.
        List<ItemStat> upgradableStats = new List<ItemStat>();

        if (statsToUpgrade.LuckBonus > 0) {
            upgradableStats.Add(ItemStat.Luck);
        }

        if (statsToUpgrade.DefenseBonus > 0) {
            upgradableStats.Add(ItemStat.Defense);
        }

        if (statsToUpgrade.SpeedBonus > 0) {
            upgradableStats.Add(ItemStat.Speed);
        }

        if (statsToUpgrade.HealthBonus > 0) {
            upgradableStats.Add(ItemStat.Health);
        }

        if (statsToUpgrade.AttackBonus > 0) {
            upgradableStats.Add(ItemStat.Attack);
        }


        // Two stats in total: one old stat gets one more random stat, and two or more get none,
        // since the count only goes down.
        SetPrimaryStat(2, upgradableStats);

        if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Gladiator) {
            return;
        }

        bool upgradedPerk = false;

        // Each perk the old item had is set again at level 1, and Prefix comes from the last one
        // set; with none, a random allowed perk is tried.
        foreach (KeyValuePair<EquipPerkType, int> perkBonusKvp in statsToUpgrade.PerkBonuses) {
            if (perkBonusKvp.Value >= 1) {
                SetPerk(perkBonusKvp.Key);
                upgradedPerk = true;
            }
        }

        if (!upgradedPerk) {
            SetRandomPerk();
        }
    }

    private void SetStats()
    {
        // Common gets one stat, Rare a perk only, Legendary one stat and a perk, Mythic two stats,
        // Godlike two stats and a perk.
        switch (MyItemRarity) {
            case ItemRarity.Common:
                SetPrimaryStat();
                break;
            case ItemRarity.Rare:
                SetRandomPerk();
                break;
            case ItemRarity.Legendary:
                SetPrimaryStat();
                SetRandomPerk();
                break;
            case ItemRarity.Mythic:
                SetPrimaryStat(2);
                break;
            case ItemRarity.Godlike:
                SetPrimaryStat(2);
                SetRandomPerk();
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    private void SetPerk(EquipPerkType equipPerkType)
    {
        // The perk level is fixed at 1; the prefix gets a trailing space, or is empty when the
        // perk data has none.
        PerkBonuses[equipPerkType] = 1;

        string newPrefix = Global.GetEquipPerkData(equipPerkType).ItemPrefix ?? "";
        Prefix = string.IsNullOrEmpty(newPrefix) ? string.Empty : newPrefix + " ";
    }

    private void SetRandomPerk()
    {
        // A result that is not an item perk, null included, leaves the item with no perk.
        if (MazeSpawnable.GetRandomSpawnable(myAllowedPerks, null) is not MazeSpawnableItemPerk mazeSpawnableItemPerk) {
            return;
        }

        EquipPerkType equipPerkType = mazeSpawnableItemPerk.EquipPerkType;
        SetPerk(equipPerkType);
    }

    /// <summary>
    /// Forced stats are set at their maximum, leave the pool and each uses up one of numStats; the
    /// rest are drawn from what is left.
    /// </summary>
    private void SetPrimaryStat(int numStats = 1, List<ItemStat> statsToUpgrade = null)
    {
        List<ItemStat> availableStats = new List<ItemStat>();
        foreach (ItemStat itemStat in System.Enum.GetValues(typeof(ItemStat))) {
            availableStats.Add(itemStat);
        }

        if (statsToUpgrade != null) {
            foreach (ItemStat itemStat in statsToUpgrade) {
                SetStat(itemStat, true);
                availableStats.Remove(itemStat);
                numStats--;
            }
        }

        for (int i = 0; i < numStats; i++) {
            // The integer Random.Range excludes its upper bound, so the index is valid. Removing
            // the pick means numStats 2 gives two different stats.
            ItemStat statSelected = availableStats[Random.Range(0, availableStats.Count)];
            SetStat(statSelected, false);

            for (var j = availableStats.Count - 1; j >= 0; j--) {
                var stat = availableStats[j];
                if (statSelected == stat) {
                    availableStats.RemoveAt(j);
                }
            }
        }
    }

    private void SetStat(ItemStat itemStat, bool useMaxValue)
    {
        switch (itemStat) {
            case ItemStat.Health:
                // Health uses a level multiplier of 2 plus a random part; the other four share
                // CritAttackScale with nothing added.
                HealthBonus = HealthManaScale(ItemLevel, 2, 1, useMaxValue);
                break;
            case ItemStat.Defense:
                DefenseBonus = CritAttackScale(ItemLevel, 0, useMaxValue);
                break;
            case ItemStat.Luck:
                LuckBonus = CritAttackScale(ItemLevel, 0, useMaxValue);
                break;
            case ItemStat.Attack:
                AttackBonus = CritAttackScale(ItemLevel, 0, useMaxValue);
                break;
            case ItemStat.Speed:
                SpeedBonus = CritAttackScale(ItemLevel, 0, useMaxValue);
                break;
        }
    }

    private void SetName()
    {
        // One stat above zero is picked at random for the affix; with none, Affix keeps its
        // current value.
        List<ItemStat> nonZeroStats = new List<ItemStat>();

        if (LuckBonus > 0) {
            nonZeroStats.Add(ItemStat.Luck);
        }

        if (DefenseBonus > 0) {
            nonZeroStats.Add(ItemStat.Defense);
        }

        if (SpeedBonus > 0) {
            nonZeroStats.Add(ItemStat.Speed);
        }

        if (HealthBonus > 0) {
            nonZeroStats.Add(ItemStat.Health);
        }

        if (AttackBonus > 0) {
            nonZeroStats.Add(ItemStat.Attack);
        }

        if (nonZeroStats.Count > 0) {
            ItemStat statSelected = nonZeroStats[Random.Range(0, nonZeroStats.Count)];
            if (nonZeroStats.Count > 0) {
                Affix = statSelected switch
                {
                    ItemStat.Luck => " of Brutality",
                    ItemStat.Defense => " of Protection",
                    ItemStat.Speed => " of Haste",
                    ItemStat.Health => " of Vitality",
                    ItemStat.Attack => " of Power",
                    _ => Affix
                };
            }
        }
    }

    /// <summary>
    /// Max is the level times itemLevelMultiplier plus a random 1 to itemLevel times
    /// totalMultiplier, floored, so even useMax varies: level 10 with multiplier 2 gives 21 to 30.
    /// Otherwise the roll runs from half of max up to max minus one: max 25 gives 12 to 24.
    /// </summary>
    private static int HealthManaScale(int itemLevel, float itemLevelMultiplier, float totalMultiplier = 1, bool useMax = false)
    {
        int max = Mathf.FloorToInt(itemLevel * itemLevelMultiplier + Random.Range(1, itemLevel + 1) * totalMultiplier);

        if (useMax) {
            return max;
        }

        int min = Mathf.FloorToInt(max * .5f);

        return Random.Range(min, max);
    }

    /// <summary>
    /// Level 10 gives max 11; otherwise the roll runs from 5 to 10.
    /// </summary>
    private static int CritAttackScale(int itemLevel, int added = 0, bool useMax = false)
    {
        int max = itemLevel + 1 + added;

        if (useMax) {
            return max;
        }

        int min = Mathf.FloorToInt(max * .5f);
        return Random.Range(min, max);
    }
    public static readonly Color Orange = new Color(0.5f, 0.35f, 0f, 1f);
}

/// <summary>
/// Call Init after TotalDurability is set, so the item starts full and later maximum changes have a
/// base.
/// </summary>
[System.Serializable]
public class DurabilityStats
{
    public int TotalDurability;


    private int initialTotal;


    public float DurabilityRatio => (float)CurrentDurability / (float)TotalDurability;
    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers does not throw.
    /// </summary>
    public event Action OnBreak = () => { };

    public Vector2Int DurabilityCostUseMinMax;


    public Vector2Int DurabilityCostHitMinMax;


    private float lastHitTimeStamp;
    private const float HitCooldown = 0.5f;


    public ChallengeOrbs.ChallengeBuffData DurabilityBuff;


    private int currentDurability;


    public int CurrentDurability
    {
        get => currentDurability;
        // Any decrease sets ItemWasDamaged, which this class never clears. Every set below 1
        // raises OnBreak, so a broken item that is hit again raises it again.
        private set
        {
            if (currentDurability > value) {
                ItemWasDamaged = true;
            }

            currentDurability = value;

            if (currentDurability < 1) {
                OnBreak();
            }

            GameUI.UpdateDurabilityUINextFrame = true;
        }
    }

    public bool ItemWasDamaged { get; set; }


    public void Init()
    {
        initialTotal = TotalDurability;
        // Writes the field directly, so filling up flags no damage, raises no OnBreak and does not
        // mark the UI.
        currentDurability = TotalDurability;
    }
    public void DeInit()
    {
        currentDurability = 0;
    }

    public void IncreaseDurabilityMaximum(float durabilityMultiplier = 1)
    {
        // Keeps the fill ratio, scaled from the Init total so calls do not compound: 50 of 100
        // with multiplier 1.5 becomes 75 of 150.
        float ratio = (float)CurrentDurability / (float)TotalDurability;
        TotalDurability = Mathf.FloorToInt(initialTotal * durabilityMultiplier);
        CurrentDurability = Mathf.FloorToInt(ratio * TotalDurability);
    }

    public void RestoreDurability(int amount)
    {
        CurrentDurability = Mathf.Clamp(CurrentDurability + amount, 0, TotalDurability);
    }

    private float DurabilityBuffMultiplier
    {
        get
        {
            // Adds the challenge buff amount, when a buff is set, to the Spell Dance value, which
            // counts only with a spell weapon in a whirlwind. The sum becomes the cost multiplier.
            int durabilityBuffAmount = DurabilityBuff == null ? 0 : Player.GetChallengeBuffAmount(DurabilityBuff.MyChallengeBuff);

            int spellDanceBuff = 0;
            if (GameSession.Exists && Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.SpellDance) && PlayerWeaponController.UsingSpellWeapon && PlayerActionController.InWhirlwind) {
                spellDanceBuff = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.SpellDance).GetSecondaryValue(0);
            }

            return MathFormulas.SubtractivePercentMultiplier(durabilityBuffAmount + spellDanceBuff);
        }
    }

    public void TakeDamageUse(float multiplier = 1f)
    {
        // No wear in the graveyard, in god mode, or while a secret room instance exists.
        if (GraveyardController.Active || TestModeController.GodMode || SecretRoom.Instance) {
            return;
        }

        float min = DurabilityCostUseMinMax.x * multiplier;
        float max = DurabilityCostUseMinMax.y * multiplier;

        // Float Random.Range includes both ends, so a 2 to 4 range with both multipliers at 1
        // costs 2 to 5 after rounding up.
        int randomHit = Mathf.CeilToInt((Random.Range(min, max + 1) * DurabilityBuffMultiplier));

        CurrentDurability -= randomHit;
    }

    public void TakeDamageHit(float multiplier = 1f, bool noCooldown = false)
    {
        // Hits within half a second of the last counted hit are ignored unless noCooldown is set;
        // only counted hits move the timestamp.
        bool hitOnCooldown = Time.time - lastHitTimeStamp < HitCooldown && !noCooldown;

        if (GraveyardController.Active || TestModeController.GodMode || hitOnCooldown) {
            return;
        }

        lastHitTimeStamp = Time.time;

        float min = DurabilityCostHitMinMax.x * multiplier;
        float max = DurabilityCostHitMinMax.y * multiplier;

        int randomHit = Mathf.CeilToInt((Random.Range(min, max + 1) * DurabilityBuffMultiplier));

        CurrentDurability -= randomHit;
    }

    public void Break()
    {
        if (TestModeController.GodMode) {
            return;
        }

        CurrentDurability = 0;
    }
}

public interface IWeightedOption<T> where T : class
{
    float Weight { get; }

    /// <summary>
    /// Each element must implement IWeightedOption&lt;T&gt; and be a T. The exclusion is dropped
    /// when there are fewer than two options, so a lone option can still be returned.
    /// </summary>
    public static T GetRandomOption(ICollection weightedOptions, T excludedOption = null)
    {
        if (weightedOptions.Count < 2) {
            excludedOption = null;
        }

        float totalWeight = 0;

        foreach (IWeightedOption<T> weightedOption in weightedOptions) {
            if ((object)weightedOption == excludedOption) {
                continue;
            }


            totalWeight += weightedOption.Weight;
        }

        // Weights 1 and 3 give a total of 4; a roll of 2.5 leaves 1.5 after the first and −1.5
        // after the second, which is returned.
        float random = UnityEngine.Random.Range(0, totalWeight);

        foreach (IWeightedOption<T> weightedOption in weightedOptions) {
            if ((object)weightedOption == excludedOption) {
                continue;
            }

            random -= weightedOption.Weight;

            if (random <= 0) {
                return (T)weightedOption;
            }
        }

        // Reached when the roll never drops to zero or below, for example with an empty
        // collection.
        UnityEngine.Debug.LogError("No Option Available!");
        return null;
    }
}
