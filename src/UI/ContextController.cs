/*
 * Drives the on-screen context panel for whatever the player is near: two item displays, two
 * button prompts with their labels, and cost, swap and stats-tutorial icons. Each public static
 * Show method forwards to a private Do method on the singleton instance, and does nothing when no
 * live instance exists. Most prompts build a ContextDisplay.ContextData and either fill the
 * primary display directly or pass it through ActivatePrompt, which picks the display layout from
 * a ContextType. The Show methods only switch elements on and set text, so whatever an earlier
 * prompt turned on stays visible until CloseAll hides it and resets the label color and challenge
 * sprites.
 */
using System;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UI
{
    public class ContextController : ProtectedSingletonBehavior<ContextController>
    {
        /// <summary>
        /// The main panel, used by every prompt that shows a name and description; the secondary
        /// panel is only turned on for the Swap layout, where it shows the currently equipped item.
        /// </summary>
        [SerializeField] private ContextDisplay primaryContextDisplay;
        [SerializeField] private ContextDisplay secondaryContextDisplay;
    
        /// <summary>
        /// The first prompt is the main use button; the second is only shown by ShowUse2 as the
        /// sell button. The two action texts are their labels.
        /// </summary>
        [SerializeField] private ButtonPrompt buttonPrompt;
        [SerializeField] private ButtonPrompt buttonPrompt2;
        [SerializeField] private TextMeshProUGUI actionText;
        [SerializeField] private TextMeshProUGUI actionText2;
    
        /// <summary>
        /// costIcon marks actionText as a price in the drop chest prompt; swapIcon sits between the
        /// two displays in the Swap layout; statsPrompt is the stats tutorial hint.
        /// </summary>
        [SerializeField] private GameObject costIcon;
        [SerializeField] private GameObject swapIcon;
        [SerializeField] private GameObject statsPrompt;

        /// <summary>
        /// Set the first time the stats tutorial hint is shown. No shown code clears it, so the
        /// hint appears at most once per controller instance.
        /// </summary>
        private bool statsPromptActivatedOnce;

        /// <summary>
        /// Never assigned here. It is passed as the second data wherever no second item exists, and
        /// ActivatePrompt only reads the second data in the Swap case.
        /// </summary>
        private static ContextDisplay.ContextData dummyContextData;

        /// <summary>
        /// Selects the layout in ActivatePrompt. For every value except DisplayOnly, the enum name
        /// itself becomes the button label (for example "Craft" or "Buy") unless the caller
        /// overwrites actionText afterwards.
        /// </summary>
        public enum ContextType
        {
            Craft,
            Equip,
            Swap,
            Buy,
            DisplayOnly
        }

        private void ResetTutorialPrompts()
        {
            // Cancels a pending hide that was scheduled for this owner before the hint is hidden,
            // so an old timer cannot act on a newly shown hint.
            DelayedActionController.StopAction(DisableStatsPrompt, this);
            statsPrompt.SetActive(false);
        }

        public static void ActivateStatsTutorialPrompt()
        {
            // Instance is tested with Unity's object truthiness, so the call is skipped when the
            // singleton is missing or destroyed; every static wrapper below uses the same guard.
            if (Instance) Instance.DoActivateStatsTutorialPrompt();
        }

        private void DoActivateStatsTutorialPrompt()
        {
            // Tutorials count as enabled unless the key exists and holds exactly "false"; a
            // missing key shows the hint.
            if (PlayerPrefs.HasKey("Enable Tutorials") &&
                PlayerPrefs.GetString("Enable Tutorials") == "false")
            {
                return;
            }

            if (statsPromptActivatedOnce) return;
            
            ResetTutorialPrompts();
        
            statsPrompt.SetActive(true);
            statsPromptActivatedOnce = true;
            // The hint hides itself through DelayedActionController after 10f, keyed to this
            // controller, which is what lets ResetTutorialPrompts cancel it.
            DelayedActionController.StartAction(DisableStatsPrompt, 10f, this);
        }

        private void DisableStatsPrompt()
        {
            statsPrompt.SetActive(false);
        }

        /// <summary>
        /// Shared layout builder for the Craft, Equip, Swap, Buy and DisplayOnly prompts. It turns
        /// the primary display on and clears its bonus stats first, then fills the displays
        /// according to contextType. It only enables elements and never hides any, so callers that
        /// want a different label or a hidden button must change it after this call returns.
        /// </summary>
        private void ActivatePrompt(ContextType contextType, ContextDisplay.ContextData contextData, ContextDisplay.ContextData secondContextData)
        {
            primaryContextDisplay.gameObject.SetActive(true);
            primaryContextDisplay.DisableBonusStats();

            // DisplayOnly shows item details without any button, so the button, its label and the
            // Use binding are set only for the other types.
            if (contextType != ContextType.DisplayOnly)
            {
                buttonPrompt.gameObject.SetActive(true);
                actionText.text = contextType.ToString();
                secondaryContextDisplay.DisableBonusStats();
                buttonPrompt.InputActionReference = InputManager.Use;
            }

            switch (contextType)
            {
                case ContextType.Craft:
                    // Craft shows full item details plus a cost but no sell button; crafting
                    // callers then call HideStats to drop the stat rows.
                    ShowEquip(primaryContextDisplay, contextData, false);
                    primaryContextDisplay.SetCost(contextData);
                    break;
                case ContextType.Equip:
                    ShowEquip(primaryContextDisplay, contextData, false);
                    // Equip adds the sell button, which ShowUse2 suppresses while the graveyard is
                    // active.
                    ShowUse2();
                    break;
                case ContextType.DisplayOnly:
                    ShowEquip(primaryContextDisplay, contextData, false);
                    break;
                // Swap shows the new item in the primary display and the equipped item, from
                // secondContextData, in the secondary display with the equipped indicator and the
                // swap icon. It passes swap = true so both displays render their bonus stats in
                // swap mode.
                case ContextType.Swap:
                    secondaryContextDisplay.gameObject.SetActive(true);
                    secondaryContextDisplay.ShowEquippedIndicator(true);
                
                    swapIcon.SetActive(true);
                
                    ShowEquip(primaryContextDisplay, contextData, true);
                    ShowEquip(secondaryContextDisplay, secondContextData, true);
                    ShowUse2();
                    break;
                case ContextType.Buy:
                    // Buy shows only name, description and cost, with no implicit or bonus stats.
                    primaryContextDisplay.ShowNameAndLevel(contextData);
                    primaryContextDisplay.ShowDescription(contextData);
                    primaryContextDisplay.SetCost(contextData);
                    break;
                default:
                    // Reached only by a cast integer outside the enum's declared values.
                    throw new ArgumentOutOfRangeException(nameof(contextType), contextType, null);
            }
        }

        void ShowUse2()
        {
            // While GraveyardController.Active is true the sell button stays hidden, so Equip and
            // Swap show only the main button.
            if (GraveyardController.Active)
            {
                return;
            }
            
            buttonPrompt2.gameObject.SetActive(true);
            buttonPrompt2.InputActionReference = InputManager.Use2;
            actionText2.text = "Sell"; 
        }
    
        /// <summary>
        /// A null inputActionReference shows the text without any button; otherwise the button is
        /// bound to that action and labelled with the action's name.
        /// </summary>
        public static void ShowTutorialPrompt(string tutText, string descriptionText, InputActionReference inputActionReference = null)
        {
            if (Instance) Instance.DoShowTutorialPrompt(tutText, descriptionText, inputActionReference);
        }
        private void DoShowTutorialPrompt(string tutText, string descriptionText, InputActionReference inputActionReference = null)
        {
            primaryContextDisplay.gameObject.SetActive(true);
            primaryContextDisplay.DisableBonusStats();

            ContextDisplay.ContextData contextData = new ContextDisplay.ContextData()
            {
                Name = tutText,
                Description = descriptionText
            };
        
            primaryContextDisplay.ShowNameAndLevel(contextData);
            primaryContextDisplay.ShowDescription(contextData);

            // Hiding the button here matters because an earlier prompt may have left it on.
            if (inputActionReference == null)
            {
                buttonPrompt.gameObject.SetActive(false);
                return;
            }

            buttonPrompt.InputActionReference = inputActionReference;
            buttonPrompt.gameObject.SetActive(true);
            actionText.text = inputActionReference.action.name;
        }
        /// <summary>
        /// Fills one display in a fixed order: name and level, implicit stats, bonus stats (swap
        /// passed through), then the description. It is static and touches only the display it is
        /// given.
        /// </summary>
        private static void ShowEquip(ContextDisplay contextDisplay, ContextDisplay.ContextData contextData, bool swap)
        {
            contextDisplay.ShowNameAndLevel(contextData);
            contextDisplay.ShowImplicitStats(contextData);
            contextDisplay.ShowBonusStats(contextData, swap);
            contextDisplay.ShowDescription(contextData);
        }

        public static void ShowLeverPrompt()
        {
            if (Instance) Instance.DoShowLeverPrompt();
        }
        /// <summary>
        /// Lever, dialogue and dead guard prompts only set the Use binding and a verb; they leave
        /// the context displays as they are.
        /// </summary>
        private void DoShowLeverPrompt()
        {
            buttonPrompt.InputActionReference = InputManager.Use;
            buttonPrompt.gameObject.SetActive(true);
            actionText.text = "Open";
        }

        public static void ShowDialoguePrompt()
        {
            if (Instance) Instance.DoShowDialoguePrompt();
        }
        private void DoShowDialoguePrompt()
        {
            buttonPrompt.InputActionReference = InputManager.Use;
            buttonPrompt.gameObject.SetActive(true);
            actionText.text = "Talk";
        }

        public static void ShowStatUpgradePrompt()
        {
            if (Instance) Instance.DoShowStatUpgradePrompt();
        }
        private void DoShowStatUpgradePrompt()
        {
            // The cost is computed each time the prompt opens, so it follows whatever
            // MathFormulas.GetStatUpgradeCost returns at that moment.
            int essenceCost = MathFormulas.GetStatUpgradeCost();
            ContextDisplay.ContextData contextData = new ContextDisplay.ContextData
            {
                Name = "Sinful Offering",
                Description = "Gain one sinful essence.\nSinful essence increases your sin level.",
                EssenceCost = essenceCost
            };

            ActivatePrompt(ContextType.Buy, contextData, dummyContextData);
        }

        public static void ShowDeadGuardPrompt()
        {
            if (Instance) Instance.DoShowDeadGuardPrompt();
        }
        public void DoShowDeadGuardPrompt()
        {
            buttonPrompt.InputActionReference = InputManager.Use;
            buttonPrompt.gameObject.SetActive(true);
            actionText.text = "Check";
        }

        public static void ShowGravePrompt(Gravestone graveStone)
        {
            if (Instance) Instance.DoShowGravePrompt(graveStone);
        }
        /// <summary>
        /// Shows the gravestone text without touching any button, so no action prompt appears for
        /// graves.
        /// </summary>
        private void DoShowGravePrompt(Gravestone graveStone)
        {
            primaryContextDisplay.DisableBonusStats();
            ContextDisplay.ContextData contextData = new ContextDisplay.ContextData()
            {
                Name = graveStone.GetHeader(),
                Description = graveStone.GetDescription()
            };
        
            primaryContextDisplay.ShowNameAndLevel(contextData);
            primaryContextDisplay.ShowDescription(contextData);
            primaryContextDisplay.gameObject.SetActive(true);
        }

        public static void ShowDropChestPrompt(DropChest dropChest)
        {
            if (Instance) Instance.DoShowDropChestPrompt(dropChest);
        }
        private void DoShowDropChestPrompt(DropChest dropChest)
        {
            buttonPrompt.InputActionReference = InputManager.Use;
            buttonPrompt.gameObject.SetActive(true);

            int cost = dropChest.GetEssenceCost();

            // The label shows the cost as a number rather than a verb, in red when the player
            // cannot pay: cost 50 with 30 essence gives a red "50". Only DoCloseAll sets the color
            // back to white.
            if (PlayerLogic.PlayerInventory.Essence < cost)
            {
                actionText.color = Color.red;
            }
            
            actionText.text = $"{cost}";
            // The cost icon marks the number as an essence price; DoCloseAll hides it again.
            costIcon.gameObject.SetActive(true);
        }
    
        public static void ShowChallengeOrbPrompt(ChallengeOrbs.ChallengeOrb c)
        {
            if (Instance) Instance.DoShowChallengeOrbPrompt(c);
        }
        private void DoShowChallengeOrbPrompt(ChallengeOrbs.ChallengeOrb c)
        {
            primaryContextDisplay.DisableBonusStats();
            
            buttonPrompt.InputActionReference = InputManager.Use;
            buttonPrompt.gameObject.SetActive(true);
            actionText.text = "Activate";
        
            // The description is the orb's combined string; the name is wrapped in a rich-text
            // color tag so the display renders it in that color.
            string descriptionString = c.ChallengeOrbPickUpData.GetCombinedString();

            ContextDisplay.ContextData contextData = new ContextDisplay.ContextData()
            {
                Name = "<color=#F1463E>" + c.ChallengeOrbPickUpData.ChallengeOrbData.name + "</color>",
                Description = descriptionString
            };
        
            // Sets the buff sprite and the orb's curse sprite on the primary display; DoCloseAll
            // clears both by passing nulls.
            primaryContextDisplay.SetChallengeSprites(c.ChallengeOrbPickUpData.ChallengeBuffData.ChallengeBuffSprite,
                c.ChallengeOrbPickUpData.ChallengeOrbData.ChallengeBuffCurse);
            
            primaryContextDisplay.ShowNameAndLevel(contextData);
            primaryContextDisplay.ShowDescription(contextData);
            primaryContextDisplay.gameObject.SetActive(true);
        }

        public static void CloseAll()
        {
            if (Instance) Instance.DoCloseAll();
        }
        /// <summary>
        /// Returns every element this controller turns on to its hidden or default state: both
        /// displays, both buttons, both icons, the label color and the challenge sprites. The stats
        /// tutorial hint is left to its own timer.
        /// </summary>
        private void DoCloseAll()
        {
            primaryContextDisplay.CloseAll();
            secondaryContextDisplay.CloseAll();
        
            primaryContextDisplay.gameObject.SetActive(false);
            secondaryContextDisplay.gameObject.SetActive(false);
        
            buttonPrompt.gameObject.SetActive(false);
            buttonPrompt2.gameObject.SetActive(false);
        
            swapIcon.SetActive(false);
            costIcon.SetActive(false);
            
            actionText.color = Color.white;
            
            primaryContextDisplay.SetChallengeSprites(null,null);
        }

        /// <summary>
        /// Hides only the primary display and leaves the buttons, icons and secondary display as
        /// they are.
        /// </summary>
        public void ClosePrimaryContextDisplay()
        {
            primaryContextDisplay.CloseAll();
            primaryContextDisplay.gameObject.SetActive(false);
        }

        public static void ShowPerkOrbPrompt(PerkOrb perkOrb)
        {
            if (Instance) Instance.DoShowPerkOrbPrompt(perkOrb);
        }
        /// <summary>
        /// Builds a perk prompt. By default it shows the permanent perk for the orb type, with its
        /// level-1 description, Legendary coloring and the player's current level for that perk. If
        /// the orb carries a SpecialPerkType, the equip perk's name, description, icon and Godlike
        /// coloring replace those values, and level becomes -1.
        /// </summary>
        private void DoShowPerkOrbPrompt(PerkOrb perkOrb)
        {
            PerkDataPermanent p = Global.GetPermanentPerkData(perkOrb.PerkOrbType);
            
            string s = p.GetDescription(1);

            string name = ContextDisplay.GetRarityHtmlColor(ItemStats.ItemRarity.Legendary) + p.name + "</color>";
            // Indexes PermanentPerkLevels by the orb type, so that collection must hold an entry
            // for every PerkOrbType that can reach this prompt.
            int level = PlayerLogic.Player.PlayerStats.PermanentPerkLevels[perkOrb.PerkOrbType];
            Sprite icon = p.Icon;

            if (perkOrb.SpecialPerkType != null)
            {
                PerkDataEquip pe = Global.GetEquipPerkData(perkOrb.SpecialPerkType.Value);
                s = pe.GetDescription(false);
                name = ContextDisplay.GetRarityHtmlColor(ItemStats.ItemRarity.Godlike) + pe.name + "</color>";
                level = -1;
                icon = pe.Icon;
            }

            int perkCost = MathFormulas.GetPerkVendorCost();

            // Level shows the level after learning: current level 2 gives Level 3 with LevelDelta
            // 1. A special perk's -1 gives Level 0 and LevelDelta 0.
            ContextDisplay.ContextData contextData = new ContextDisplay.ContextData
            {
                Name = name,
                Description = s,
                Level = level + 1,
                LevelDelta = level > -1 ? 1 : 0,
                EssenceCost = perkCost,
                NameImage = icon,
                NameBorderColor = perkOrb.SpecialPerkType != null ? StatsUI.GetRarityColor(ItemStats.ItemRarity.Godlike)
                    : StatsUI.GetRarityColor(ItemStats.ItemRarity.Legendary)
            };

            // EssenceCost is always filled in, but the cost is shown only for vendor orbs; other
            // perk orbs display no price.
            if (perkOrb.IsPerkVendor)
            {
                primaryContextDisplay.SetCost(contextData);
            }

            primaryContextDisplay.DisableBonusStats();
            primaryContextDisplay.gameObject.SetActive(true);
            primaryContextDisplay.ShowNameAndLevel(contextData);
            primaryContextDisplay.ShowDescription(contextData);

            buttonPrompt.InputActionReference = InputManager.Use;
            buttonPrompt.gameObject.SetActive(true);
            actionText.text = "Learn";
        }

        public static void ShowPotionPrompt(PotionShrine potionShrine)
        {
            if (Instance) Instance.DoShowPotionPrompt(potionShrine);
        }
        private void DoShowPotionPrompt(PotionShrine potionShrine)
        {
            // Defaults keep PotionType.None valid: it opens a Buy prompt with empty name and
            // description and a cost of 0.
            string name = string.Empty;
            string description = string.Empty;
            int cost = 0;
            
            switch (potionShrine.PotionTypeGetter)
            {
                case PotionShrine.PotionType.Red:
                    name = "Health Flask";
                    description = "Restores some health.";
                    cost = MathFormulas.GetHealthPotionCost();
                    break;
                case PotionShrine.PotionType.Blue:
                    name = "Wizard Oil";
                    description = "Restores some weapon and equipment durability.";
                    cost = MathFormulas.GetWizardOilCost();
                    break;
                case PotionShrine.PotionType.None:
                    break;
                default:
                    // Thrown only for a PotionType value outside the cases listed above.
                    throw new ArgumentOutOfRangeException();
            }
            
            ActivatePrompt(ContextType.Buy, new ContextDisplay.ContextData
            {
                Name = name,
                Description = description,
                EssenceCost = cost
            }, dummyContextData);
        }

        public static void ShowCraftingPrompt(float costMultiplier)
        {
            if (Instance) Instance.DoShowCraftingPrompt(costMultiplier);
        }
        private void DoShowCraftingPrompt(float costMultiplier)
        {
            ActivatePrompt(ContextType.Craft, new ContextDisplay.ContextData
            {
                Name = "Crafting Anvil",
                Description = "Spend gold essence to craft powerful items.",
                EssenceCost = MathFormulas.GetCraftingCost(costMultiplier)
            }, dummyContextData);

            // HideStats runs after ActivatePrompt, so the stats that the Craft layout filled in
            // are hidden again and only name, description and cost remain.
            primaryContextDisplay.HideStats();
        }

        public static void ShowPerkRerollerPrompt()
        {
            if (Instance) Instance.DoShowPerkRerollerPrompt();
        }
        public void DoShowPerkRerollerPrompt()
        {
            ActivatePrompt(ContextType.Craft, new ContextDisplay.ContextData
            {
                Name = "Regenerate Skills",
                Description = "Spend gold essence to get new skill selections.",
                EssenceCost = MathFormulas.GetPerkRerollCost()
            }, dummyContextData);

            primaryContextDisplay.HideStats();
            // Overwrites the "Craft" label that ActivatePrompt set, which is why it comes after
            // that call.
            actionText.text = "Regenerate";
        }

        public static void ShowSinTokenPrompt()
        {
            if (Instance) Instance.DoShowSinTokenPrompt();
        }

        private void DoShowSinTokenPrompt()
        {
            primaryContextDisplay.DisableBonusStats();
            primaryContextDisplay.gameObject.SetActive(true);
            
            ContextDisplay.ContextData c = new ContextDisplay.ContextData
            {
                Name = "Sin Token",
                Description = "When you die, return to your last save.\nLose one sin token upon death."
            };
            
            primaryContextDisplay.ShowNameAndLevel(c);
            primaryContextDisplay.ShowDescription(c);
            
            buttonPrompt.InputActionReference = InputManager.Use;
            buttonPrompt.gameObject.SetActive(true);
            actionText.text = "Collect";
        }

        public static void ShowPurgeStatuePrompt(PurgingStatue p)
        {
            if (Instance) Instance.DoShowPurgeStatuePrompt(p);
        }
        private void DoShowPurgeStatuePrompt(PurgingStatue p)
        {
            string s = "Spend gold essence to remove a random Challenge Orb curse while retaining its bonus.";
            
            // CanBuy decides both the cost and whether the button appears.
            if (p.CanBuy)
            {
                ActivatePrompt(ContextType.Craft, new ContextDisplay.ContextData
                {
                    Name = "Purge Curse",
                    Description = s,
                    EssenceCost = MathFormulas.GetPurgingStoneCost()
                }, dummyContextData);
            }
            else
            {
                // When nothing can be purged, EssenceCost is left unset and the description gains
                // a red warning line.
                ActivatePrompt(ContextType.Craft, new ContextDisplay.ContextData
                {
                    Name = "Purge Curse",
                    Description = $"{s}\n<color=red>You have nothing to purge!</color>"
                }, dummyContextData);
                // ActivatePrompt has just turned the button on, so it is hidden again here; the
                // "Purge" label below is still written but not visible.
                buttonPrompt.gameObject.SetActive(false);
            }
        
            primaryContextDisplay.HideStats();
            actionText.text = "Purge";
        }

        public static void ShowEquipmentPrompt(Equipment toBeEquipped, ContextType contextType, Equipment alreadyEquipped = null)
        {
            if (Instance) Instance.DoShowEquipmentPrompt(toBeEquipped, contextType, alreadyEquipped);
        }
        private void DoShowEquipmentPrompt(Equipment toBeEquipped, ContextType contextType,
            Equipment alreadyEquipped = null)
        {
            // Without an equipped item, the placeholder data fills the second slot, and
            // ActivatePrompt reads it only for Swap.
            ContextDisplay.ContextData d = alreadyEquipped ? ContextDisplay.SetUpContextData(alreadyEquipped) : dummyContextData;

            ContextDisplay.ContextData newEquipData = ContextDisplay.SetUpContextData(toBeEquipped);
            // Each delta is new minus equipped: item level 12 against an equipped 10 gives +2, and
            // a lower new value gives a negative delta. With nothing equipped, every delta is 0.
            newEquipData.LevelDelta = alreadyEquipped == null ? 0 : toBeEquipped.ItemLevel - alreadyEquipped.ItemLevel;
            newEquipData.ImplicitDefenseDelta = alreadyEquipped == null ? 0 : toBeEquipped.ImplicitDefense - alreadyEquipped.ImplicitDefense;
            newEquipData.ImplicitSpeedDelta = alreadyEquipped == null ? 0 : toBeEquipped.ImplicitSpeed - alreadyEquipped.ImplicitSpeed;
            newEquipData.ImplicitAttackDelta = alreadyEquipped == null ? 0 : toBeEquipped.ImplicitAttack - alreadyEquipped.ImplicitAttack;
            newEquipData.ImplicitHealthDelta = alreadyEquipped == null ? 0 : toBeEquipped.ImplicitHealth - alreadyEquipped.ImplicitHealth;

            ActivatePrompt(contextType, newEquipData, d);
        }

        public static void ShowWeaponPrompt(WeaponPickUp weaponPickup, ContextType contextType, WeaponPickUp weaponPickup2 = null)
        {
            if (Instance) Instance.DoShowWeaponPrompt(weaponPickup, contextType, weaponPickup2);
        }
        private void DoShowWeaponPrompt(WeaponPickUp weaponPickup, ContextType contextType, WeaponPickUp weaponPickup2 = null)
        {
            // A missing pickup opens nothing, which leaves whatever prompt was showing before.
            if (weaponPickup == null) return;
            
            // Comparison values are used only when swapping with a real second weapon. A second
            // pickup passed with any other contextType still counts as an empty slot, so all
            // deltas are 0.
            bool emptySlot = contextType != ContextType.Swap || weaponPickup2 == null;
            
            ContextDisplay.ContextData weaponPickup2Data = emptySlot ? dummyContextData : ContextDisplay.SetUpContextData(weaponPickup2);
        
            ContextDisplay.ContextData newWeaponData = ContextDisplay.SetUpContextData(weaponPickup);
            // Deltas are taken from the two built ContextData values rather than the pickups, so
            // they match exactly what each display shows.
            newWeaponData.LevelDelta = emptySlot ? 0 : newWeaponData.Level - weaponPickup2Data.Level;
            newWeaponData.ImplicitAttackDelta = emptySlot ? 0 : newWeaponData.ImplicitAttack - weaponPickup2Data.ImplicitAttack;
            newWeaponData.ImplicitDefenseDelta = emptySlot ? 0 : newWeaponData.ImplicitDefense - weaponPickup2Data.ImplicitDefense;
            newWeaponData.ImplicitHealthDelta = emptySlot ? 0 : newWeaponData.ImplicitHealth - weaponPickup2Data.ImplicitHealth;
            newWeaponData.ImplicitSpeedDelta = emptySlot ? 0 : newWeaponData.ImplicitSpeed - weaponPickup2Data.ImplicitSpeed;
            newWeaponData.WeaponAttackDelta = emptySlot ? 0 : newWeaponData.WeaponAttack - weaponPickup2Data.WeaponAttack;
            newWeaponData.WeaponSpeedDelta = emptySlot ? 0 : newWeaponData.WeaponSpeed - weaponPickup2Data.WeaponSpeed;

            // Range is compared only when both pickups report the same ProjectileWeapon value;
            // otherwise RangeDelta keeps whatever SetUpContextData gave it. Since this check does
            // not test contextType, emptySlot can still force the delta to 0 here.
            if (weaponPickup2 && weaponPickup2.ProjectileWeapon == weaponPickup.ProjectileWeapon)
            {
                newWeaponData.RangeDelta = emptySlot ? 0 : newWeaponData.Range - weaponPickup2Data.Range;
            }

            
            ActivatePrompt(contextType, newWeaponData, weaponPickup2Data);
        }
    }
}
