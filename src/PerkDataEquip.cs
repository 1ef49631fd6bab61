/*
 * Describes one equipment perk as an asset created from the editor menu: its icon, description
 * text, item prefix, durability cost and perk type. GetDescription builds the tooltip text from
 * Description and the durability cost, and a static set marks five perk types that are shared by
 * every asset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Perk Data Equip")]
public class PerkDataEquip : ScriptableObject
{
    public enum DurabilityCostType
    {
        Low,
        High,
        None
    }
    public enum EquipPerkType
    {
        Headhunter,
        ManaShield,
        InnerFire,
        IcyVeins,
        Waveblade,
        BerserkerRage,
        Regenerator,
        Trapper,
        SoulCleave,
        ReactiveMind,
        EscapeArtist,
        RoundhouseKick,
        FistsOfSteel,
        IronGrip,
        Clarity,
        CheatDeath,
        SoulSiphon,
        Thorns,
        Volatility,
        Echo,
        Fracture,
        Quake,
        PowerInfusion,
        IndomitableSpirit,
        Judgment,
        ManaBattery,
        SinWard,
        ManifestWeapon,
        FocusedStrike,
        QuickStep,
        HotStreak,
        BodySlam,
        BloodyPalm,
        Deliverance,
        Vortex,
        UnyieldingFaith,
        Transcendence
    }
    
    public Sprite Icon;
    [TextArea]
    public string Description;
    public string ItemPrefix;
    public DurabilityCostType DurabilityCost = DurabilityCostType.Low;
    public EquipPerkType myEquipPerkType;

    /// <summary>
    /// Five perk types held in one static set, so a membership check is a constant-time lookup
    /// shared by every asset.
    /// </summary>
    public static readonly HashSet<EquipPerkType> BannedInnatePerks = new()
    {
        EquipPerkType.CheatDeath,
        EquipPerkType.SinWard,
        EquipPerkType.UnyieldingFaith,
        EquipPerkType.PowerInfusion,
        EquipPerkType.IndomitableSpirit
    };

    /// <summary>
    /// With hideCost false, Low adds one coloured line, High adds a stronger one and None adds
    /// nothing. For example, a Description of "Heals." with High gives "Heals." followed by a
    /// newline and the high-durability sentence.
    /// </summary>
    public string GetDescription(bool hideCost = false)
    {
        var extraDescription = string.Empty;

        if (!hideCost)
        {
            switch (DurabilityCost)
            {
                case DurabilityCostType.Low:
                    extraDescription = "\n<color=#ADD8E6>Consumes durability on use.</color>";
                    break;
                case DurabilityCostType.High:
                    extraDescription = "\n<color=#ADD8E6>Consumes high durability on use.</color>";
                    break;
                case DurabilityCostType.None:
                    extraDescription = string.Empty;
                    break;
            }
        }

        // A null Description joins as an empty string, so the result holds just the cost line.
        return Description + extraDescription;
    }
}
