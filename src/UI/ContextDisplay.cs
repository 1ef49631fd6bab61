/*
 * Fills an item info panel: a name line colored by rarity and level change, a level badge, a
 * base-rarity border, a stat line, a pool of bonus-stat lines, one perk preview, a description and
 * an essence cost. ShowWeapon and ShowEquipment turn a WeaponPickUp or Equipment into a
 * ContextData through SetUpContextData. They then pass it through ShowNameAndLevel,
 * ShowImplicitStats, ShowBonusStats and ShowDescription in that order. Callers can also build a
 * ContextData themselves and call those steps one by one. Colors are TextMeshPro rich-text tags,
 * picked from the delta fields or from a comparison with the item the player has equipped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace UI {
public class ContextDisplay : MonoBehaviour {
    [SerializeField] private TMPro.TextMeshProUGUI nameAndLevelText;
    [SerializeField] private TMPro.TextMeshProUGUI stats;
    [SerializeField] private TMPro.TextMeshProUGUI description;
    [SerializeField] private TMPro.TextMeshProUGUI essenceCostText;
    [SerializeField] private TMPro.TextMeshProUGUI levelText;
    [SerializeField] private GameObject levelParent;
    [SerializeField] private GameObject costParent;
    [SerializeField] private GameObject equippedIndicator;
    [SerializeField] private Image nameImage;
    [SerializeField] private Image nameImageBorder;
    [SerializeField] private Image debuffImage;
    [SerializeField] private Image buffImage;
    [SerializeField] private Image rareBorderImage;
    [SerializeField] private Image ultraRareBorderImage;
    [SerializeField] private PerkPreviewTooltip perkPreviewTooltip;
    [SerializeField] private TMPro.TextMeshProUGUI[] bonusStatTexts;
    
    /// <summary>
    /// Shared placeholder stats built with 0, type None and Common rarity. They stand in as the
    /// comparison item when no equipped item of the slot is found, and whenever ShowBonusStats runs
    /// without swap.
    /// </summary>
    private static ItemStats dummyItemStats = new(0, Equipment.EquipmentType.None, ItemStats.ItemRarity.Common);

    /// <summary>
    /// Base names that get the rare border. HashSet&lt;string&gt; uses its default ordinal,
    /// case-sensitive comparer, so a name must match exactly.
    /// </summary>
    private static HashSet<string> rareEquipment = new() {
        "Sinblade",
        "Sickle",
        "Claws",
        "Guillotine",
        "Hundred Man Slayer",
        "Ram Dao",
        "Guan Dao",
        "Serpent Stinger",
        "Katanas",
        "Blood Ritual",
        "Devil Arm",
        "Sceptre",
    };

    /// <summary>
    /// Base names that get the ultra-rare border. Names are matched exactly, as in the rare set.
    /// </summary>
    private static HashSet<string> ultraRareEquipment = new() {
        "Caestus",
        "Divine Radiance",
        "Divine Retribution",
        "Divine Judgement",
        "Rapiers",
        "Two Hundred Man Slayer",
        "Twinspears",
        "Scythe",
        "Cleavers",
        "Spirit Drill",
    };

    public enum BaseRarityType {
        None,
        Rare,
        UltraRare,
    }

    public static bool IsUltraRare(string baseName) => ultraRareEquipment.Contains(baseName);
    public static bool IsRare(string baseName) => rareEquipment.Contains(baseName);

    /// <summary>
    /// The ultra-rare set is checked first, so a name present in both sets counts as UltraRare. A
    /// name in neither set, including null, gives None.
    /// </summary>
    public static BaseRarityType GetBaseRarityType(string equipmentName) {
        if (ultraRareEquipment.Contains(equipmentName)) {
            return BaseRarityType.UltraRare;
        }

        if (rareEquipment.Contains(equipmentName)) {
            return BaseRarityType.Rare;
        }

        return BaseRarityType.None;
    }
    
    /// <summary>
    /// Plain value bag read by the Show methods. Neither SetUpContextData overload sets the *Delta
    /// fields, so they stay 0 and those paths show no comparison colors. A null NameBorderColor
    /// means the border falls back to the rarity color.
    /// </summary>
    public struct ContextData {
        public string Name;
        public string Description;
        public int Level;
        public int WeaponAttack;
        public float WeaponSpeed;
        public float Range;
        public int EssenceCost;
        public int ImplicitDefense;
        public int ImplicitSpeed;
        public int ImplicitAttack;
        public int ImplicitHealth;
        public int ImplicitAttackDelta;
        public int ImplicitHealthDelta;
        public int WeaponAttackDelta;
        public float WeaponSpeedDelta;
        public float ImplicitSpeedDelta;
        public float RangeDelta;
        public int LevelDelta;
        public int ImplicitDefenseDelta;
        public bool IsProjectileWeapon;
        public bool EquippedWeapon;
        public bool NonWeapon;
        public BaseRarityType BaseRarityType;
        public ItemStats ItemStats;
        public Sprite NameImage;
        public Color? NameBorderColor;
    }

    public void HideStats() {
        stats.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides the panel's section roots and the equipped marker. Bonus stat texts and challenge
    /// sprites are cleared separately, by DisableBonusStats.
    /// </summary>
    public void CloseAll() {
        nameAndLevelText.gameObject.SetActive(false);
        stats.gameObject.SetActive(false);
        description.gameObject.SetActive(false);
        costParent.SetActive(false);
        perkPreviewTooltip.gameObject.SetActive(false);
        rareBorderImage.gameObject.SetActive(false);
        ultraRareBorderImage.gameObject.SetActive(false);
        levelParent.SetActive(false);
        ShowEquippedIndicator(false);
    }
    
    public void ShowNameAndLevel(ContextData contextData) {
        nameAndLevelText.gameObject.SetActive(true);
        SetAnyNameText(nameAndLevelText, contextData.Name, contextData.Level, contextData.LevelDelta, contextData.ItemStats);
        // An explicit border color wins over the rarity color. With neither one, the border keeps
        // the color left by the previously shown item.
        if (contextData.NameBorderColor.HasValue) {
            nameImageBorder.color = contextData.NameBorderColor.Value;
        } else if (contextData.ItemStats != null) {
            nameImageBorder.color = StatsUI.GetRarityColor(contextData.ItemStats.MyItemRarity);
        }
        // The badge appears only for positive levels, and ToNumberSkipOne shows one more than the
        // stored level: level 3 displays "4".
        levelParent.SetActive(contextData.Level > 0);
        levelText.text = ToNumberSkipOne(contextData.Level);
        // Sprite converts to bool as a Unity object, so a null or destroyed sprite hides the image
        // and the old sprite is not replaced.
        nameImage.gameObject.SetActive(contextData.NameImage);
        if (contextData.NameImage) {
            nameImage.sprite = contextData.NameImage;
        }
        
        // Both borders are reset first, so an item of base rarity None does not keep the previous
        // item's border.
        rareBorderImage.gameObject.SetActive(false);
        ultraRareBorderImage.gameObject.SetActive(false);
        
        switch (contextData.BaseRarityType) {
            case BaseRarityType.Rare:
                rareBorderImage.gameObject.SetActive(true);
                break;
            case BaseRarityType.UltraRare:
                ultraRareBorderImage.gameObject.SetActive(true);
                break;
            case BaseRarityType.None:
            default:
                break;
        }

        // This only hides the cost block for costs below 1. Showing it and writing the amount is
        // left to SetCost.
        if (contextData.EssenceCost < 1) {
            costParent.SetActive(false);
        }
    }

    /// <summary>
    /// Writes the rarity tag, the name, then a level-delta tag and suffix. A Rare item with
    /// levelDelta 2 gives "&lt;color=purple&gt;Name&lt;color=green&gt; (+2)". A delta of -1 gives
    /// "&lt;color=red&gt; (-1)", because the number carries its own minus sign. A delta of 0
    /// appends only the cyan tag, with no suffix.
    /// </summary>
    public static void SetAnyNameText(TMPro.TextMeshProUGUI nameLevelText, string name, int level, int levelDelta, ItemStats itemStats = null) {
        // use colors to indicate level improvement or not and level text mentions the improvement
        string color = "<color=#00FFFF>";
        switch (levelDelta) {
            case > 0:
                color = "<color=green>";
                break;
            case < 0:
                color = "<color=red>";
                break;
        }

        // level text
        string levelDifferenceFormat = string.Empty;
        if (levelDelta != 0) {
            string sign = levelDelta > 0 ? "+" : "";
            levelDifferenceFormat = $" ({sign}{levelDelta})"; 
        }

        // Without item stats, no rarity tag is added and the name keeps the text object's own
        // color. Any rarity not mapped in GetRarityHtmlColor throws here.
        string raritStart = itemStats == null ? string.Empty : GetRarityHtmlColor(itemStats.MyItemRarity);
        
        nameLevelText.text = $"{raritStart}{name}{color}{levelDifferenceFormat}";
    }

    public void ShowEquippedIndicator(bool show) {
        equippedIndicator.SetActive(show);
    }

    /// <summary>
    /// Each image is shown only when its sprite is non-null. DisableBonusStats calls this with two
    /// nulls to hide both.
    /// </summary>
    public void SetChallengeSprites(Sprite buffSprite, Sprite debuffSprite) {
        debuffImage.gameObject.SetActive(debuffSprite != null);
        buffImage.gameObject.SetActive(buffSprite != null);
        buffImage.sprite = buffSprite;
        debuffImage.sprite = debuffSprite;
    }

    /// <summary>
    /// Bonus stats are shown without swap, so they are not compared with the equipped weapon and
    /// show no deltas.
    /// </summary>
    public void ShowWeapon(WeaponPickUp w) {
        ContextData contextData = SetUpContextData(w);
        ShowNameAndLevel(contextData);
        ShowImplicitStats(contextData);
        ShowBonusStats(contextData, false);
        ShowDescription(contextData);
    }

    /// <summary>
    /// Bonus stats are shown without swap here too, so no comparison with the equipped item
    /// appears.
    /// </summary>
    public void ShowEquipment(Equipment e) {
        ContextData contextData = SetUpContextData(e);
        ShowNameAndLevel(contextData);
        ShowImplicitStats(contextData);
        ShowBonusStats(contextData, false);
        ShowDescription(contextData);
    }
    
    /// <summary>
    /// NonWeapon makes ShowImplicitStats replace the damage/speed line with the equipment's first
    /// positive implicit stat. Weapon fields stay 0.
    /// </summary>
    public static ContextData SetUpContextData(Equipment e) {
        return new ContextData {
            NonWeapon = true,
            Name = e.name,
            Level = e.ItemLevel,
            ItemStats = e.ItemStats,
            ImplicitDefense = e.ImplicitDefense,
            ImplicitSpeed = e.ImplicitSpeed,
            ImplicitAttack = e.ImplicitAttack,
            ImplicitHealth = e.ImplicitHealth,
            BaseRarityType = GetBaseRarityType(e.BaseName),
            NameImage = e.UIIcon,
        };
    }

    public static ContextData SetUpContextData(WeaponPickUp w) {
        // A projectile component's damage takes precedence over the pickup's own damage. The null
        // check uses Unity's object-to-bool conversion.
        int damage = w.ProjectileWeapon ? w.ProjectileWeapon.GetDamage() : w.GetDamage();
        // Speed is shown as the reciprocal of the main hand's hit force: a Force of 2 shows 0.5. A
        // Force of 0 yields positive infinity rather than an exception.
        float attackSpeed = 1f / w.WeaponContentMainHand.HitData.Force;
        // Weapons without a projectile component get range 0. ShowImplicitStats does not print
        // range for them anyway.
        float range = w.ProjectileWeapon ? w.ProjectileWeapon.Range : 0f;
        int itemLevel = w.ItemLevel;
        return new ContextData {
            Name = w.name,
            Description = w.ProjectileWeapon ? w.ProjectileWeapon.DescriptionText : string.Empty,
            WeaponAttack = damage,
            WeaponSpeed = attackSpeed,
            Level = itemLevel,
            Range = range,
            IsProjectileWeapon = w.ProjectileWeapon,
            ItemStats = w.ItemStats,
            EquippedWeapon = true,
            BaseRarityType = GetBaseRarityType(w.BaseName),
            NameImage = w.UIIcon,
        };
    }

    /// <summary>
    /// Any rarity value not listed here throws ArgumentOutOfRangeException, and that reaches
    /// SetAnyNameText. The returned tag is left open.
    /// </summary>
    public static string GetRarityHtmlColor(ItemStats.ItemRarity itemRarity) {
        return itemRarity switch {
            ItemStats.ItemRarity.Common => "<color=white>",
            ItemStats.ItemRarity.Rare => "<color=purple>",
            ItemStats.ItemRarity.Legendary => "<color=orange>",
            ItemStats.ItemRarity.Mythic => "<color=#66CDAA>",
            ItemStats.ItemRarity.Godlike => "<color=#FF1493>",
            _ => throw new ArgumentOutOfRangeException()
        };
    }

    /// <summary>
    /// A zero delta gives yellow and no suffix. Otherwise the color is green or red, and
    /// biggerIsNotBetter flips which sign counts as bad. With the default, -1.234 gives red and "
    /// (-1.23)", and 0.5 gives green and " (+0.5)".
    /// </summary>
    private void GetStatColorAndDeltaText(float deltaVal, out string color, out string delta, bool biggerIsNotBetter = false) {
        if (deltaVal == 0f) {
            color = "<color=yellow>";
            delta = string.Empty;
            return;
        }

        bool isBad = biggerIsNotBetter ? deltaVal > 0f : deltaVal < 0f;
        color = isBad ? "<color=red>" : "<color=green>";
        delta = $" ({(deltaVal > 0f ? "+" : string.Empty)}{Math.Round(deltaVal, 2)})";
    }

    public void ShowImplicitStats(ContextData contextData) {
        GetStatColorAndDeltaText(contextData.WeaponAttackDelta, out string attackColorHtml, out string attackDeltaText);
        GetStatColorAndDeltaText(contextData.ImplicitDefenseDelta, out string defenseColorHtml, out string defenseDeltaText);
        GetStatColorAndDeltaText(contextData.ImplicitSpeedDelta, out string speedColorHtml, out string speedDeltaText);
        GetStatColorAndDeltaText(contextData.ImplicitAttackDelta, out string implicitAttackColorHtml, out string implicitAttackDeltaText);
        GetStatColorAndDeltaText(contextData.ImplicitHealthDelta, out string implicitHealthColorHtml, out string implicitHealthDeltaText);
        GetStatColorAndDeltaText(contextData.RangeDelta, out string rangeColorHtml, out string rangeDeltaText);
        GetStatColorAndDeltaText(contextData.WeaponSpeedDelta, out string weaponSpeedColorHtml, out string weaponSpeedDeltaText);
        
        stats.gameObject.SetActive(true);
        
        // Projectile weapons add a Range section. Melee weapons show only damage and speed.
        if (contextData.IsProjectileWeapon) {
            stats.text = $"Damage  {attackColorHtml}{contextData.WeaponAttack}{attackDeltaText}</color>" +
                         $"    Speed  {weaponSpeedColorHtml}{Math.Round(contextData.WeaponSpeed, 2)}{weaponSpeedDeltaText}</color>" +
                         $"    Range  {rangeColorHtml}{Math.Round(contextData.Range, 2)}{rangeDeltaText}</color>";
        } else {
            stats.text = $"Damage  {attackColorHtml}{contextData.WeaponAttack}{attackDeltaText}</color>" +
                         $"    Speed  {weaponSpeedColorHtml}{Math.Round(contextData.WeaponSpeed, 2)}{weaponSpeedDeltaText}</color>";
        }
        
        // Weapons stop here. For equipment, the text below replaces the whole line with only the
        // first positive implicit stat, checked in the order defense, speed, attack, health. If
        // none is positive, the zero damage/speed line remains.
        if (!contextData.NonWeapon) return;
        
        if (contextData.ImplicitDefense > 0) {
            stats.text = $"Defense  {defenseColorHtml}{contextData.ImplicitDefense}{defenseDeltaText}</color>";
        } else if (contextData.ImplicitSpeed > 0) {
            stats.text = $"Speed  {speedColorHtml}{contextData.ImplicitSpeed}{speedDeltaText}</color>";
        } else if (contextData.ImplicitAttack > 0) {
            stats.text = $"Attack  {implicitAttackColorHtml}{contextData.ImplicitAttack}{implicitAttackDeltaText}</color>";
        } else if (contextData.ImplicitHealth > 0) {
            stats.text = $"Health  {implicitHealthColorHtml}{contextData.ImplicitHealth}{implicitHealthDeltaText}</color>";
        }
    }

    /// <summary>
    /// Must run before any bonus line is claimed, because GetAvailableStatText hands out only
    /// inactive texts. It also hides the perk preview and both challenge sprites.
    /// </summary>
    public void DisableBonusStats() {
        foreach (TMPro.TextMeshProUGUI statText in bonusStatTexts) {
            statText.text = string.Empty;
            statText.gameObject.SetActive(false);
        }
        perkPreviewTooltip.gameObject.SetActive(false);
        SetChallengeSprites(null, null);
    }

    /// <summary>
    /// Returns the stats to compare against for a slot. An empty armor-type slot yields the
    /// placeholder stats. For Weapon, the stats come from the weapon controller's container, or the
    /// placeholder if nothing is equipped there.
    /// </summary>
    private ItemStats GetEquippedItemStats(Equipment.EquipmentType equipmentType) {
        Equipment equippedItem = PlayerLogic.Player.PlayerInventory.GetEquippedItemOfType(equipmentType);
        
        if (equippedItem == null && equipmentType != Equipment.EquipmentType.None && equipmentType != Equipment.EquipmentType.Weapon) {
            return dummyItemStats;
        }
        
        ItemStats weaponItemStats = null;
        if (equipmentType == Equipment.EquipmentType.Weapon) {
            weaponItemStats = PlayerLogic.PlayerWeaponController.EquippedWeaponContainer.Equipped
                ? PlayerLogic.PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp.ItemStats
                : dummyItemStats;
        }

        return equipmentType switch {
            Equipment.EquipmentType.None or Equipment.EquipmentType.Weapon => weaponItemStats,
            _ => equippedItem.ItemStats
        };
    }

    /// <summary>
    /// With swap, each bonus is compared with the equipped item of the same type. For example, item
    /// health 5 against equipped 8 gives a red "+5 Health (-3)". A line is shown if the item has
    /// the bonus or the delta is nonzero, so losing an equipped luck bonus of 4 shows "+0 Luck
    /// (-4)". Lines fill the pool in the order health, luck, attack, defense, speed.
    /// </summary>
    public void ShowBonusStats(ContextData contextData, bool swap) {
        DisableBonusStats();
        if (contextData.ItemStats == null) {
            return;
        }

        // Without swap, all deltas below are forced to 0, so the placeholder is never actually
        // read.
        ItemStats equippedItemStats = swap ? GetEquippedItemStats(contextData.ItemStats.EquipmentType) : dummyItemStats;

        int healthDelta = swap ? contextData.ItemStats.HealthBonus - equippedItemStats.HealthBonus : 0;
        int attackDelta = swap ? contextData.ItemStats.AttackBonus - equippedItemStats.AttackBonus : 0;
        int defenseDelta = swap ? contextData.ItemStats.DefenseBonus - equippedItemStats.DefenseBonus : 0;
        int luckDelta = swap ? contextData.ItemStats.LuckBonus - equippedItemStats.LuckBonus : 0;
        int speedDelta = swap ? contextData.ItemStats.SpeedBonus - equippedItemStats.SpeedBonus : 0;
        
        if (contextData.ItemStats.HealthBonus > 0 || Mathf.Abs(healthDelta) > 0) {
            // When every pool text is already in use, this is null. GetAvailableStatText has
            // already logged an error, and the stat is skipped.
            TMPro.TextMeshProUGUI t = GetAvailableStatText();
            if (t) {
                t.text = GetDeltaText($"{FormatBonusStat($"{contextData.ItemStats.HealthBonus} Health")}", healthDelta);
            }
        }

        if (contextData.ItemStats.LuckBonus > 0 || Mathf.Abs(luckDelta) > 0) {
            TMPro.TextMeshProUGUI t = GetAvailableStatText();
            if (t) {
                t.text = GetDeltaText($"{FormatBonusStat($"{contextData.ItemStats.LuckBonus} Luck")}", luckDelta);
            }
        }

        if (contextData.ItemStats.AttackBonus > 0 || Mathf.Abs(attackDelta) > 0) {
            TMPro.TextMeshProUGUI t = GetAvailableStatText();
            if (t) {
                t.text = GetDeltaText($"{FormatBonusStat($"{contextData.ItemStats.AttackBonus} Attack")}", attackDelta);
            }
        }

        if (contextData.ItemStats.DefenseBonus > 0 || Mathf.Abs(defenseDelta) > 0) {
            TMPro.TextMeshProUGUI t = GetAvailableStatText();
            if (t) {
                t.text = GetDeltaText($"{FormatBonusStat($"{contextData.ItemStats.DefenseBonus} Defense")}", defenseDelta);
            }
        }
        
        if (contextData.ItemStats.SpeedBonus > 0 || Mathf.Abs(speedDelta) > 0) {
            TMPro.TextMeshProUGUI t = GetAvailableStatText();
            if (t) {
                t.text = GetDeltaText($"{FormatBonusStat($"{contextData.ItemStats.SpeedBonus} Speed")}", speedDelta);
            }
        }
        
        // Only the first perk with value 1 or more, in the collection's enumeration order, is
        // previewed. The break leaves any others unshown.
        foreach (KeyValuePair<PerkDataEquip.EquipPerkType, int> perkBonus in contextData.ItemStats.PerkBonuses) {
            if (perkBonus.Value >= 1) {
                perkPreviewTooltip.gameObject.SetActive(true);
                PerkDataEquip perkData = Global.GetEquipPerkData(perkBonus.Key);
                perkPreviewTooltip.PerkDescriptionText.text = perkData.GetDescription();
                perkPreviewTooltip.PerkTitleText.text = perkData.name;
                Global.SetEquipPerkSprite(perkBonus.Key, perkPreviewTooltip!.PerkPreviewIcon);
                break;
            }
        }
    }

    private string FormatBonusStat(string stat) {
        return "+" + stat;
    }

    /// <summary>
    /// A zero delta gives a closed blue tag. Positive and negative deltas leave their tag open and
    /// append the delta, with "%" when percent is set. For example, "+5 Attack" with delta 2
    /// becomes "&lt;color=green&gt;+5 Attack (+2)".
    /// </summary>
    private string GetDeltaText(string text, int delta, bool percent = false) {
        switch (delta) {
            case 0:
                return $"<color=#7288FF>{text}</color>";
            case > 0:
                return $"<color=green>{text} (+{delta}{(percent ? "%" : string.Empty)})";
            default:
                return $"<color=red>{text} ({delta}{(percent ? "%" : string.Empty)})";
        }
    }

    /// <summary>
    /// Claims the first inactive text in array order and activates it, so successive calls fill the
    /// pool front to back until DisableBonusStats frees it.
    /// </summary>
    private TMPro.TextMeshProUGUI GetAvailableStatText() {
        foreach (TMPro.TextMeshProUGUI statText in bonusStatTexts) {
            if (!statText.gameObject.activeSelf) {
                statText.gameObject.SetActive(true);
                return statText;
            }
        }
        
        Debug.LogError("Need more stat texts!");
        return null;
    }

    public void ShowDescription(ContextData contextData) {
        // A null or empty description hides the block instead of showing an empty box.
        if (string.IsNullOrEmpty(contextData.Description)) {
            description.gameObject.SetActive(false);
            return;
        }
        
        description.gameObject.SetActive(true);
        description.text = contextData.Description;
    }

    public void SetCost(ContextData contextData) {
        if (contextData.EssenceCost > 0) {
            costParent.SetActive(true);
            // The amount turns red when the player holds less essence than it costs: 40 essence
            // against a cost of 50 shows a red 50. An exact match stays white.
            string playerEssenceHasEnoughHtmlColor = PlayerLogic.PlayerInventory.Essence < contextData.EssenceCost ? "<color=red>" : "<color=white>";
            essenceCostText.text = $"{playerEssenceHasEnoughHtmlColor}{contextData.EssenceCost}";
        } else {
            costParent.SetActive(false);
        }
    }

    /// <summary>
    /// Positive numbers are shown one higher, while 0 and negatives pass through unchanged: 0 shows
    /// "0" and 1 shows "2".
    /// </summary>
    public static string ToNumberSkipOne(int number) {
        if (number > 0) {
            number += 1;
        }
        return $"{number}";
    }
}
}
