/*
 * Defines a class asset: type, base stats, starting weapon and ability, innate and starting perks,
 * and ban lists that other code reads, such as BannedPassivePerks in PerkOrbController. IsUnlocked
 * combines the meta level with per-class conditions. AllPlayerClassData loads and caches every
 * asset, sorted by unlock level. GenerateClass overwrites this asset's stats and perk lists with
 * random values.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Player Class Data")]
public class PlayerClassData : ScriptableObject
{
    public enum PlayerClassType
    {
        Struggler,
        Mage,
        Monk,
        Reaper,
        Berserker,
        Hunter,
        Martyr,
        Vampire,
        Duelist,
        Gladiator,
        Warlock,
        Stalker,
        Hoarder,
        Enigma,
        Paladin
    }

    public PlayerClassType MyType;
    public int Attack;
    public int Defense;
    public int Health;
    public int Speed;
    public int Luck;
    public int LevelUnlocked;

    public WeaponPickUp StartingWeapon;
    public SpecialAbilities.SpecialAbilityData SpecialAbility;
    public List<PerkDataEquip> InnateEquipPerks;
    public List<StartingPassivePerkData> StartingPassivePerks;
    public List<PerkDataEquip.EquipPerkType> BannedEquipPerks;
    public List<PerkDataPermanent.PermanentPerkType> BannedPassivePerks;
    public List<ChallengeOrbs.ChallengeOrbData.ChallengeType> BannedChallengeTypes;
    public List<ChallengeOrbs.ChallengeBuffData.ChallengeBuff> BannedChallengeBuffs;
    [TextArea]
    public string Description;
    [TextArea]
    public string UnlockDescription;

    public bool HasInnateEquipPerkType(PerkDataEquip.EquipPerkType equipPerk)
    {
        foreach (PerkDataEquip p in InnateEquipPerks)
            if (p.myEquipPerkType == equipPerk)
                return true;

        return false; 
    }

    public bool JustUnlocked { get; set; }
    public bool IsUnlocked
    {
        get
        {
            // This is false whenever Global is missing or the meta level is below LevelUnlocked.
            // Stalker also needs a best time above 0 and at most 1800, Hoarder needs its meta
            // flag, and Enigma needs 6 or more absolutions.
            return Global.Exists && Global.MetaProgressData.GetLevel() >= LevelUnlocked && MyType switch
            {
                PlayerClassType.Stalker => Global.GetBestOverallCompletionTime() is > 0 and <= 1800,
                PlayerClassType.Hoarder => Global.MetaProgressData.CanUnlockHoarder,
                PlayerClassType.Enigma => Global.GetTotalAbsolutionCount() >= 6,
                _ => true
            };
        }
    }

    /// <summary>
    /// The integer Random.Range excludes its maximum, so this yields 0 to 20.
    /// </summary>
    static int RandomStatRoll => Random.Range(0, 21);

    static PlayerClassData[] allPlayerClassData;
    /// <summary>
    /// Loaded once on first access and kept for later calls.
    /// </summary>
    public static PlayerClassData[] AllPlayerClassData => allPlayerClassData ??= 
        Resources.LoadAll<PlayerClassData>("PlayerClassData").OrderBy(p => p.LevelUnlocked).ToArray();

    void OnEnable()
    {
        JustUnlocked = false;
    }

    /// <summary>
    /// Clears the asset, then rolls stats from 0 to 20 and Health from 50 to 149. Four perk slots
    /// are split between types: an equip roll of 1 leaves 3 passive perks.
    /// </summary>
    public void GenerateClass()
    {
        ResetClass();

        Attack = RandomStatRoll;
        Defense = RandomStatRoll;
        Health = Random.Range(50, 150);
        Luck = RandomStatRoll;
        Speed = RandomStatRoll;

        int maxStartingPerks = 4;
        int startingEquipPerks = Random.Range(0, maxStartingPerks + 1);
        maxStartingPerks -= startingEquipPerks;

        var allowedPerkTypes = new List<PerkDataEquip>();
        
        foreach (PerkDataEquip p in Global.PerkDataEquip)
        {
            if (!PerkDataEquip.BannedInnatePerks.Contains(p.myEquipPerkType))
                allowedPerkTypes.Add(p);
        }

        for (int i = 0; i < startingEquipPerks; ++i)
        {
            int index = Random.Range(0, allowedPerkTypes.Count);
            InnateEquipPerks.Add(allowedPerkTypes[index]);
            allowedPerkTypes.RemoveAt(index);
        }

        int startingPermanentPerks = maxStartingPerks;

        // Works on a copy so that removing picks does not touch Global's list. Each drawn passive
        // is distinct and gets a starting level from 0 to 5.
        var allowedPermanentPerkTypes = new List<PerkDataPermanent>(Global.PerkDataPermanent);

        for (int i = 0; i < startingPermanentPerks; ++i)
        {
            int index = Random.Range(0, allowedPermanentPerkTypes.Count);

            var passivePerkData = new StartingPassivePerkData()
            {
                PassivePerk = allowedPermanentPerkTypes[index],
                StartingLevel = Random.Range(0, 6)
            };

            StartingPassivePerks.Add(passivePerkData);
            allowedPermanentPerkTypes.RemoveAt(index);
        }
    }

    /// <summary>
    /// Resets only the stats and the two perk lists. Bans, weapon, ability and LevelUnlocked are
    /// kept.
    /// </summary>
    public void ResetClass()
    {
        Attack = 0;
        Defense = 0;
        Health = 0;
        Luck = 0;
        Speed = 0;
        InnateEquipPerks.Clear();
        StartingPassivePerks.Clear();
    }
}

/// <summary>
/// Pairs a passive perk with the level it starts at, serialized inside the class asset.
/// </summary>
[System.Serializable]
public class StartingPassivePerkData
{
    public PerkDataPermanent PassivePerk;
    public int StartingLevel;
}
