/*
 * Drives the player stats screen, a singleton whose static Activate opens or closes its canvas.
 * Each opening rebuilds everything from the player's current state. All pooled perk and challenge
 * orb tabs are deactivated first. Then the stat rows, sin level tooltip, perk tabs, weapon and
 * equipment rows and challenge orb tabs are refilled. Finally the selectable group is repopulated
 * from the canvas so navigation covers the tabs just activated. The tab pools only grow, and a tab
 * counts as free while it is inactive.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using static Equipment;
using ChallengeOrbs;
using PlayerLogic;
using static MathFormulas;
using static Global;
using static ItemStats;
using static PerkDataEquip;
using static PerkDataPermanent;
using SpecialAbilities;

namespace UI
{
    public class StatsUI : ProtectedSingletonBehavior<StatsUI>
    {
        [SerializeField]
        private StatTab
            weaponSlot1 = default,
            weaponSlot2 = default,
            helmet = default,
            armor = default,
            boots = default,
            gloves = default,
            health = default,
            luck = default,
            attack = default,
            defense = default,
            speed = default,
            sinLevel = default;

        [SerializeField]
        private Image
            specialAbilityIcon = default;

        [SerializeField]
        private TextMeshProUGUI specialAbilityText = default;

        [SerializeField]
        private SpecialAbilityTooltip specialAbilityTooltip = default;

        [SerializeField]
        private Transform
            challengeOrbTabRoot = default,
            perkTabsRoot = default;

        [SerializeField]
        private SelectableGroup statsSelectableGroup = default;

        [SerializeField]
        private PerkTab perkTabPrefab = default;
        [SerializeField]
        private ChallengeOrbTab challengeOrbTabPrefab = default;

        [SerializeField]
        private GameObject canvasRoot = default;

        /// <summary>
        /// Instantiated tabs are kept here for reuse and never removed; GetPerkTab and
        /// GetChallengeOrbTab hand out inactive entries before instantiating new ones.
        /// </summary>
        private readonly List<PerkTab> perkTabs = new List<PerkTab>();
        private readonly List<ChallengeOrbTab> challengeOrbTabs = new List<ChallengeOrbTab>();

        /// <summary>
        /// A scratch buffer for the sin level bonus lines that persists between openings; SetStats
        /// clears it before use, and GetStatLine reads its length.
        /// </summary>
        private readonly StringBuilder statsStringBuilder = new StringBuilder();

        /// <summary>
        /// The special ability icon, name and tooltip data are bound here only; DoActivate does not
        /// refresh them.
        /// </summary>
        protected override void ProcessStart()
        {
            SpecialAbility specialAbility = PlayerLogic.Player.SpecialAbility;
            SpecialAbilities.SpecialAbilityData specialAbilityData = specialAbility.Data;
            specialAbilityTooltip.SpecialAbilityData = specialAbilityData;
            specialAbilityIcon.sprite = specialAbilityData.Icon;
            specialAbilityText.text = specialAbilityData.name;
        }

        /// <summary>
        /// False when there is no instance, or when the canvas or any of its parents is inactive.
        /// </summary>
        public static bool Active => Instance && Instance.canvasRoot.activeInHierarchy;
        public static void Activate(bool activate)
        {
            if (Instance)
            {
                Instance.DoActivate(activate);
            }
        }
        private void DoActivate(bool activate)
        {
            canvasRoot.SetActive(activate);

            // Closing only hides the canvas; rows and tabs keep their content until the next
            // opening rebuilds them.
            if (activate == false)
            {
                return;
            }

            // Marks every pooled tab as free. GetPerkTab and GetChallengeOrbTab pick inactive
            // tabs, so this must run before SetPerks and SetChallengeOrbTabs.
            foreach (PerkTab perkTab in perkTabs)
            {
                perkTab.gameObject.SetActive(false);
            }

            foreach (ChallengeOrbTab challengeOrbTab in challengeOrbTabs)
            {
                challengeOrbTab.gameObject.SetActive(false);
            }

            SetStats();
            SetPerks();
            SetEquipmentStats();
            SetChallengeOrbTabs();

            // Runs after all tabs have been activated, so the group is built from the final set of
            // selectables.
            statsSelectableGroup.PopulateGroup(canvasRoot.transform, true);

            statsSelectableGroup.SetLastActiveSelectable(null);
            statsSelectableGroup.SetActiveGroup();
        }

        private void SetChallengeOrbTabs()
        {
            // Adds one tab per picked-up orb, in the order of the player's list. Each tab is
            // activated within its own iteration, so the next GetChallengeOrbTab call cannot hand
            // it out again.
            foreach (ChallengeOrbPickUpData pickUpData in PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum)
            {
                ChallengeOrbTab tab = GetChallengeOrbTab();
                tab.ChallengeOrbPickUpData = pickUpData;
                tab.ChallengeBuff.sprite = pickUpData.ChallengeBuffData.ChallengeBuffSprite;
                tab.ChallengeCurse.sprite = pickUpData.ChallengeOrbData.ChallengeBuffCurse;
                tab.ChallengeNameText.text = pickUpData.ChallengeOrbData.name;
                tab.UpdatePurged();
                tab.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Returns the first tab that is inactive in the hierarchy, with its data cleared, or else
        /// instantiates a new one under challengeOrbTabRoot and adds it to the pool. For example,
        /// with 3 pooled tabs and 5 orbs, the first 3 calls reuse tabs and the last 2 instantiate.
        /// </summary>
        private ChallengeOrbTab GetChallengeOrbTab()
        {
            foreach (ChallengeOrbTab tab in challengeOrbTabs)
            {
                if (tab.gameObject.activeInHierarchy == false)
                {
                    tab.ChallengeOrbPickUpData = null;
                    return tab;
                }
            }

            var newTab = Instantiate(challengeOrbTabPrefab, challengeOrbTabRoot);
            challengeOrbTabs.Add(newTab);

            return newTab;
        }

        /// <summary>
        /// Fills the five stat rows and the sin level row. AddSpeedPercent, AddCritPercent and
        /// AddDefensePercent prepend to the value text written by the SetStatText call just before
        /// each, so that order matters.
        /// </summary>
        private void SetStats()
        {
            // Prefixes a line break only when the builder already holds text. It is evaluated
            // before the Append it feeds, so health 3 and speed 2 give '+3 Health', a line break,
            // then '+2 Speed'.
            string GetStatLine(int value, string stat)
            {
                string space = statsStringBuilder.Length > 0 ? "\n" : string.Empty;
                string formatted = $"{space}+{value} {stat}";
                return formatted;
            }
            
            // Health is compared against the base health stat and the other totals against 0, so
            // any positive total shows green. Example: with base health 100, a total of 120 shows
            // a green 120 and a total of 80 shows a red 80.
            SetStatText(Global.SessionProgressData.BaseStats.Health, PlayerLogic.Player.PlayerStats.HealthTotal, health.ValueText);

            SetStatText(0, PlayerLogic.Player.PlayerStats.AttackTotal, attack.ValueText);

            SetStatText(0, PlayerLogic.Player.PlayerStats.SpeedTotal, speed.ValueText);
            AddSpeedPercent(PlayerLogic.Player.PlayerStats.SpeedConverted, speed);

            SetStatText(0, PlayerLogic.Player.PlayerStats.LuckTotal, luck.ValueText);
            AddCritPercent(PlayerLogic.Player.PlayerStats.CritChance, luck);

            SetStatText(0, PlayerLogic.Player.PlayerStats.DefenseTotal, defense.ValueText);
            AddDefensePercent(PlayerLogic.Player.PlayerStats.DefenseTotal, defense);

            int sinLevelValue = Global.SessionProgressData.SinfulOfferings;
            // Rounds the multiplier up to a whole percent; for example, 0.125 gives 12.5, which
            // becomes 13.
            int statBonus = Mathf.CeilToInt(GetSinLevelStatMultiplier() * 100);
            sinLevel.ValueText.text = $"{sinLevelValue}";

            BaseStatsSaveData baseStats = Global.SessionProgressData.BaseStats;
            int healthStat = MathFormulas.GetSinLevelBaseStatBonus(baseStats.Health);
            int attackStat = MathFormulas.GetSinLevelBaseStatBonus(baseStats.Attack);
            int defenseStat = MathFormulas.GetSinLevelBaseStatBonus(baseStats.Defense);
            int speedStat = MathFormulas.GetSinLevelBaseStatBonus(baseStats.Speed);
            int luckStat = MathFormulas.GetSinLevelBaseStatBonus(baseStats.Luck);
            
            
            // Without clearing, bonus lines from the previous opening would be repeated.
            statsStringBuilder.Clear();
            
            // Only positive bonuses get a line, so the green block can end up empty.
            if (healthStat > 0)
            {
                statsStringBuilder.Append(GetStatLine(healthStat, "Health"));
            }
            if (attackStat > 0)
            {
                statsStringBuilder.Append(GetStatLine(attackStat, "Attack"));
            }
            if (defenseStat > 0)
            {
                statsStringBuilder.Append(GetStatLine(defenseStat, "Defense"));
            }
            if (speedStat > 0)
            {
                statsStringBuilder.Append(GetStatLine(speedStat, "Speed"));
            }
            if (luckStat > 0)
            {
                statsStringBuilder.Append(GetStatLine(luckStat, "Luck"));
            }

            // The line break before the green block is added only when that block has content.
            string extraSpace = statsStringBuilder.Length < 1 ? string.Empty : "\n";
            sinLevel.TooltipDescription = $"Increases stats by {statBonus}% of base stats" +
                                          $"\nAlso gain +{MathFormulas.GetSinLevelAddStatBonus()} to all stats" +
                                          $"{extraSpace}<color=green>{statsStringBuilder}</color>" +
                                          $"\nLevel up by consuming sinful essence";
        }

        /// <summary>
        /// Prepends the crit chance to the row's existing value text and rewrites the row's
        /// tooltip. The shown value is capped at 100 and turns orange once it reaches 100, so 130
        /// shows as an orange (100%). Returns an empty string in every case.
        /// </summary>
        public static string AddCritPercent(int critPercent, StatTab statTab)
        {
            bool overtune = critPercent >= 100;
            string color = overtune ? "<color=orange>" : "<color=grey>";
            
            if (overtune)
            {
                critPercent = 100;
            }
            
            string appendage = $"{color}({critPercent}%)</color>";
            statTab.ValueText.text = appendage + " " + statTab.ValueText.text;

            statTab.TooltipDescription = $"Increases chance to critically strike by {critPercent}%" +
                                         $"\nIncreases chance to find rare items by {PlayerLogic.Player.PlayerStats.LuckRarityBonus}%";
            
            return "";
        }

        /// <summary>
        /// The result of GetDamageReduction is treated as the share of damage still taken, so the
        /// shown percent is one minus it, floored; 0.75 displays as (25%). Turns orange once it
        /// reaches MathFormulas.MaxDamageReductionDisplay.
        /// </summary>
        public static void AddDefensePercent(int defenseTotal, StatTab statTab)
        {
            float damageReductionPercent = GetDamageReduction(defenseTotal);
            int roundedPercent = Mathf.FloorToInt((1 - damageReductionPercent) * 100);
            string color = roundedPercent >= MathFormulas.MaxDamageReductionDisplay ? "<color=orange>" : "<color=grey>";

            string appendage = $"{color}({roundedPercent}%)</color>";
            statTab.ValueText.text = appendage + " " + statTab.ValueText.text;

            statTab.TooltipDescription = $"Reduces all damage taken by {roundedPercent}%";
        }
        
        /// <summary>
        /// Orange from 50% upwards and grey below; like the other helpers, it prepends to the
        /// existing value text.
        /// </summary>
        public static void AddSpeedPercent(int speedPercent, StatTab statTab)
        {
            string color = speedPercent >= 50 ? "<color=orange>" : "<color=grey>";
            
            string appendage = $"{color}({speedPercent}%)</color>";
            statTab.ValueText.text = appendage + " " + statTab.ValueText.text;

            statTab.TooltipDescription = $"Increases attack and movement speed by {speedPercent}%";
        }

        /// <summary>
        /// The weapon rows read the first two available weapon containers, so at least two must
        /// exist. The armour rows pass no container, which sends SetEquipmentText into its
        /// equipment branch.
        /// </summary>
        private void SetEquipmentStats()
        {
            SetEquipmentText(PlayerWeaponController.AvailableWeaponContainers[0], weaponSlot1, null);
            SetEquipmentText(PlayerWeaponController.AvailableWeaponContainers[1], weaponSlot2, null);
            
            SetEquipmentText(null, helmet, PlayerLogic.Player.PlayerInventory.GetEquippedItemOfType(EquipmentType.Helmet));
            SetEquipmentText(null, boots, PlayerLogic.Player.PlayerInventory.GetEquippedItemOfType(EquipmentType.Boots));
            SetEquipmentText(null, armor, PlayerLogic.Player.PlayerInventory.GetEquippedItemOfType(EquipmentType.Armor));
            SetEquipmentText(null, gloves, PlayerLogic.Player.PlayerInventory.GetEquippedItemOfType(EquipmentType.Gauntlets));
        }

        /// <summary>
        /// Prefixes the title with the rarity's rich-text colour tag, adding no closing tag, and
        /// tints the icon border with the same colour.
        /// </summary>
        private string AdjustTitleTextColor(StatTab statTab, ItemRarity itemRarity, string titleText)
        {
            string titleTextFinal = ContextDisplay.GetRarityHtmlColor(itemRarity) + titleText;
            statTab.IconBorder.color = GetRarityColor(itemRarity);

            return titleTextFinal;
        }

        /// <summary>
        /// Extracts the colour from a tag of the form &lt;color=VALUE&gt;: takes the text after the
        /// first '=', drops the final character, then parses the rest with Unity's HTML colour
        /// parser.
        /// </summary>
        public static Color GetRarityColor(ItemRarity itemRarity)
        {
            string colorHtml = ContextDisplay.GetRarityHtmlColor(itemRarity).Split('=')[1];
            colorHtml = colorHtml.Substring(0, colorHtml.Length - 1);
            ColorUtility.TryParseHtmlString(colorHtml, out Color color);

            return color;
        }

        /// <summary>
        /// A non-null weaponContainer selects the weapon branch, and equipment is then ignored.
        /// Otherwise a null equipment means an empty slot.
        /// </summary>
        private void SetEquipmentText(PlayerLogic.WeaponContainer weaponContainer, StatTab statTab, Equipment equipment)
        {
            if (weaponContainer != null)
            {
                if (weaponContainer.IsEmpty)
                {
                    SetNoStats(statTab);
                    return;
                }
                
                statTab.DurabilityProgressBar.gameObject.SetActive(true);

                int damage = weaponContainer.WeaponPickUp.GetDamage();
                
                // When a projectile weapon is present, its damage and base damage replace the
                // pickup's values, for both the shown total and its comparison colour.
                if (weaponContainer.ProjectileWeapon != null)
                {
                    damage = weaponContainer.ProjectileWeapon.GetDamage();
                }
                
                string titleTextFinal = AdjustTitleTextColor(statTab, weaponContainer.WeaponPickUp.ItemStats.MyItemRarity, weaponContainer.WeaponPickUp.name);
                statTab.TitleText.text = titleTextFinal;

                int baseDamage = weaponContainer.ProjectileWeapon == false
                    ? weaponContainer.WeaponPickUp.WeaponBaseDamage
                    : weaponContainer.ProjectileWeapon.ProjectileBaseDamage;
                SetStatText(baseDamage, damage, statTab.ValueText);

                statTab.TitleIcon.sprite = weaponContainer.WeaponPickUp.UIIcon;
                statTab.MyWeaponPickUp = weaponContainer.WeaponPickUp;
                statTab.DurabilityProgressBar.gameObject.SetActive(true);

                statTab.DurabilityProgressBar.UpdateValue(weaponContainer.WeaponPickUp.DurabilityStats.DurabilityRatio, true);

                // Highlighted only if this container is the controller's equipped one and is
                // itself marked equipped.
                statTab.EquipHighlight.gameObject.SetActive(weaponContainer == PlayerWeaponController.EquippedWeaponContainer && weaponContainer.Equipped);

                // The level badge is hidden at level 0.
                statTab.LevelParent.gameObject.SetActive(weaponContainer.WeaponLevel > 0);
                statTab.LevelText.text = ContextDisplay.ToNumberSkipOne(weaponContainer.WeaponLevel);
                
                return;
            }

            if (equipment == null)
            {
                SetNoStats(statTab);
                return;
            }

            int statValue = 0;
            // Each armour type shows only its one implicit stat. None shows 0, and any other type
            // throws ArgumentOutOfRangeException.
            switch (equipment.MyEquipmentType)
            {
                case EquipmentType.Boots:
                    statValue = equipment.ImplicitSpeed;
                    break;
                case EquipmentType.Armor:
                    statValue = equipment.ImplicitDefense;
                    break;
                case EquipmentType.Helmet:
                    statValue = equipment.ImplicitHealth;
                    break;
                case EquipmentType.Gauntlets:
                    statValue = equipment.ImplicitAttack;
                    break;
                case EquipmentType.None:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            string equipmentTitleText = AdjustTitleTextColor(statTab, equipment.ItemStats.MyItemRarity, equipment.name);
            statTab.TitleText.text = equipmentTitleText;
            // Base and total are the same value, so equipment stats are never coloured green or
            // red.
            SetStatText(statValue, statValue, statTab.ValueText);
            statTab.TitleIcon.sprite = equipment.UIIcon;
            statTab.MyEquipment = equipment;
            statTab.DurabilityProgressBar.gameObject.SetActive(true);
            statTab.DurabilityProgressBar.UpdateValue(equipment.DurabilityStats.DurabilityRatio, true);
            
            statTab.LevelParent.gameObject.SetActive(equipment.ItemLevel > 0);
            statTab.LevelText.text = ContextDisplay.ToNumberSkipOne(equipment.ItemLevel);
        }

        /// <summary>
        /// Resets a row to its empty-slot look and clears both item references, so selecting the
        /// row opens no context panel.
        /// </summary>
        private void SetNoStats(StatTab statTab)
        {
            statTab.TitleIcon.color = Color.white;
            statTab.IconBorder.color = Color.white;
            statTab.TitleText.color = Color.gray;
            statTab.TitleText.text = "--";
            statTab.ValueText.text = "0";
            statTab.DurabilityProgressBar.gameObject.SetActive(false);
            statTab.TitleIcon.sprite = EquipmentSlotUI.EmptySlotSprite;
            statTab.MyEquipment = null;
            statTab.MyWeaponPickUp = null;
        }

        /// <summary>
        /// Colours the total green when above the base, red when below, and leaves it uncoloured
        /// when equal; percentage appends a % sign. Example: base 10 and total 14 give a green 14.
        /// </summary>
        public static void SetStatText(int baseDamage, int totalDamage, TextMeshProUGUI tmp, bool percentage = false)
        {
            string percentSymbol = percentage ? "%" : "";
            string damageText;
            if (totalDamage > baseDamage)
            {
                damageText = $"<color=green>{totalDamage}{percentSymbol}</color>";
            }
            else if (totalDamage < baseDamage)
            {
                damageText = $"<color=red>{totalDamage}{percentSymbol}</color>";
            }
            else
            {
                damageText = $"{totalDamage}{percentSymbol}";
            }

            tmp.text = damageText;
        }

        /// <summary>
        /// Shows one tab per equip perk, then one per permanent perk, in dictionary order. Levels
        /// below 0 are skipped, but level 0 is still shown.
        /// </summary>
        private void SetPerks()
        {
            foreach (KeyValuePair<EquipPerkType, int> kvp in PlayerLogic.Player.PlayerStats.PerkLevels)
            {
                if (kvp.Value < 0)
                {
                    continue;
                }

                PerkTab tab = GetPerkTab();
                // Activated immediately, so the next GetPerkTab call does not return the same tab.
                tab.gameObject.SetActive(true);

                tab.PerkType = kvp.Key;
                tab.SetBorderAndTextColor();

                // The same value as kvp.Value, read again from the dictionary.
                int level = PlayerLogic.Player.PlayerStats.PerkLevels[kvp.Key];
                tab.SetLevelText(level);

                ContextDisplay.SetAnyNameText(tab.TitleText, Global.GetEquipPerkData(kvp.Key).name ?? "", level, 0, null);
                Global.SetEquipPerkSprite(kvp.Key, tab.PerkImage, null);
            }

            foreach (KeyValuePair<PermanentPerkType, int> kvp in PlayerLogic.Player.PlayerStats.PermanentPerkLevels)
            {
                if (kvp.Value < 0)
                {
                    continue;
                }

                PerkTab tab = GetPerkTab();
                tab.gameObject.SetActive(true);

                tab.PermanentPerkType = kvp.Key;
                // Permanent perks always use the legendary rarity colour for both border and
                // title.
                Color permanentColor = GetRarityColor(ItemRarity.Legendary);
                tab.PerkBorder.color = permanentColor;
                tab.TitleText.color = permanentColor;

                int i = PlayerLogic.Player.PlayerStats.PermanentPerkLevels[kvp.Key];
                tab.SetLevelText(i);

                ContextDisplay.SetAnyNameText(tab.TitleText, Global.GetPermanentPerkData(kvp.Key).name, i, 0, null);
                Global.SetPermanentPerkSprite(kvp.Key, tab.PerkImage, null);
            }
        }

        /// <summary>
        /// Returns the first inactive pooled tab with both perk type fields cleared, so a reused
        /// tab does not keep the other kind's type. If none is free, it instantiates a new tab
        /// under perkTabsRoot.
        /// </summary>
        private PerkTab GetPerkTab()
        {
            foreach (PerkTab tab in perkTabs)
            {
                if (tab.gameObject.activeInHierarchy == false)
                {
                    tab.PermanentPerkType = null;
                    tab.PerkType = null;
                    return tab;
                }
            }

            var newTab = Instantiate(perkTabPrefab, perkTabsRoot);
            perkTabs.Add(newTab);

            return newTab;
        }
    }
}
