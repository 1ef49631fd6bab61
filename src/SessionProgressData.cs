/*
 * Serializable records for one play session: class, currencies, potions, perks, permanent skills,
 * challenge orbs, completed levels, items, quests, counters and base stats, plus small nested
 * records for each kind of entry. Initialize replaces null lists and a null BaseStats with empty
 * ones. It then stamps the current version, raises CurrentRound to at least 1 and initializes
 * every saved item, so their skill lists are not null.
 */
using System.Collections.Generic;
using PlayerLogic;
using ChallengeOrbs;
using UnityEngine;

[System.Serializable]
public class SessionProgressData
{
    /// <summary>
    /// A new object gets the current version from this initializer, and Initialize overwrites any
    /// stored value with it too.
    /// </summary>
    public int VersionNumber = CurrentVersionNumber;
    public bool IsValid;
    public bool HardMode;
    public bool PerkVendorUsed;
    public const int CurrentVersionNumber = 1;
    public PlayerClassData.PlayerClassType ClassType;
    public List<PerkDataEquip.EquipPerkType> SpecialPerks = new List<PerkDataEquip.EquipPerkType>();
    public int Essence;
    public int HealthPotions;
    public int WizardOils;
    public int HealthPotionProgress;
    public int WizardOilProgress;
    public int SinfulOfferings;
    public List<PermanentSkillSaveData> PermanentSkillSaveDatum = new List<PermanentSkillSaveData>();
    public List<ChallengeOrbSaveData> ChallengeOrbSaveDatum = new List<ChallengeOrbSaveData>();

    public int TotalKills;
    public int CurrentOverallLevel;
    public List<LevelSaveData> CompletedLevelKeys = new List<LevelSaveData>();
    public List<ItemSaveData> ItemSaveDatum = new List<ItemSaveData>();
    public int AreasCompleted;
    public int TrialsCompleted;
    public int CurrentRound;
    public int SinTokens;
    public float TimeElapsed;

    public BaseStatsSaveData BaseStats;

    public List<Quests.QuestData> QuestDatum = new List<Quests.QuestData>();

    public void Initialize()
    {
        if (SpecialPerks == null)
        {
            SpecialPerks = new List<PerkDataEquip.EquipPerkType>();
        }
        if (PermanentSkillSaveDatum == null)
        {
            PermanentSkillSaveDatum = new List<PermanentSkillSaveData>();
        }
        if (ChallengeOrbSaveDatum == null)
        {
            ChallengeOrbSaveDatum = new List<ChallengeOrbSaveData>();
        }
        if (CompletedLevelKeys == null)
        {
            CompletedLevelKeys = new List<LevelSaveData>();
        }
        if (ItemSaveDatum == null)
        {
            ItemSaveDatum = new List<ItemSaveData>();
        }
        if (QuestDatum == null)
        {
            QuestDatum = new List<Quests.QuestData>();
        }
        if (BaseStats == null)
        {
            BaseStats = new BaseStatsSaveData();
        }
        // Any stored version number is replaced here, so after Initialize this field no longer
        // shows which version was loaded.
        VersionNumber = CurrentVersionNumber;

        // A zero or negative round, such as the default 0 of a new object, becomes 1.
        if(CurrentRound < 1)
        {
            CurrentRound = 1;
        }

        // By this point ItemSaveDatum has been made non-null above, so the loop always has a list
        // to walk.
        foreach (var itemSaveDatum in ItemSaveDatum)
        {
            itemSaveDatum.Initialize();
        }


    }
}

/// <summary>
/// One permanent perk as saved: its type, its level and whether its selection is guaranteed.
/// </summary>
[System.Serializable]
public class PermanentSkillSaveData
{
    public PerkDataPermanent.PermanentPerkType MyType;
    public int MyLevel;
    public bool GuaranteedSelection;
}

/// <summary>
/// One challenge orb entry: challenge type, attached buff, amount, and whether it was purged.
/// </summary>
[System.Serializable]
public class ChallengeOrbSaveData
{
    public ChallengeOrbData.ChallengeType MyChallengeType;
    public ChallengeBuffData.ChallengeBuff MyChallengeBuff;
    public int Amount;
    public bool Purged;
}

/// <summary>
/// Wraps the string key of one completed level so it can be stored in a list.
/// </summary>
[System.Serializable]
public class LevelSaveData
{
    public string LevelKey;
}

/// <summary>
/// The stored form of one equipment or weapon item: names, level, rolled bonuses, implicit stats,
/// kind, rarity and attached skills.
/// </summary>
[System.Serializable]
public class ItemSaveData
{
    public enum ItemSaveType
    {
        None,
        Equipment,
        Weapon,
    }

    public string BaseName;
    public string FullName;
    public int ItemLevel;
    public int HealthBonus;
    public int LuckBonus;
    public int SpeedBonus;
    public int AttackBonus;
    public int DefenseBonus;
    public int ImplicitHealth;
    public int ImplicitSpeed;
    public int ImplicitDefense;
    public int ImplicitAttack;
    public ItemSaveType ItemType;
    public List<ItemSkillSaveData> MyItemSkills = new List<ItemSkillSaveData>();
    public ItemStats.ItemRarity MyItemRarity;

    /// <summary>
    /// Only the skills list is repaired; all other fields keep their stored values.
    /// </summary>
    public void Initialize()
    {
        if (MyItemSkills == null)
        {
            MyItemSkills = new List<ItemSkillSaveData>();
        }
    }
}

/// <summary>
/// One skill on an item: perk type and level.
/// </summary>
[System.Serializable]
public class ItemSkillSaveData
{
    public PerkDataEquip.EquipPerkType PerkType;
    public int PerkLevel;
}

/// <summary>
/// Saved base stats, perks and ability name. It is created empty by SessionProgressData.Initialize
/// when missing, and its own list is not repaired there.
/// </summary>
[System.Serializable]
public class BaseStatsSaveData
{
    public int Health;
    public int Defense;
    public int Attack;
    public int Speed;
    public int Luck;
    public List<PerkDataEquip.EquipPerkType> Perks = new List<PerkDataEquip.EquipPerkType>();
    public string AbilityName;
    public bool IsValid;
}
