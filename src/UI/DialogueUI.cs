/*
 * Drives the quest-giver conversation screen. DoActivate fills pooled dialogue tabs from the
 * giver's DialogueData, adding completed quests when the giver has level data, and shows a
 * placeholder section. Tab callbacks then go to OnDialogueSelect or OnQuestDialogueSelect, which
 * fill either the text sections panel or the reward-choice panel. Tabs, sections and reward tabs
 * are fixed child pools gathered in ProcessAwake, and an item counts as in use while its
 * GameObject is active. currentQuestGiver, set on activation, is shared by the unlock checks and
 * by the experience method, which compares unlocks before and after adding XP to flag newly
 * reachable topics.
 */
using PlayerLogic;
using Quests;
using System.Collections.Generic;
using ChallengeOrbs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using UnityEngine.UI.Extensions;

namespace UI
{
    /// <summary>
    /// Singleton whose static methods forward to the instance and do nothing when no instance
    /// exists, so callers need no null check.
    /// </summary>
    public class DialogueUI : ProtectedSingletonBehavior<DialogueUI>
    {

        public GameObject DialogueTabParent;
        public GameObject DialogueBoxParent;
        public GameObject QuestRewardParent;
        public GameObject CanvasRoot;

        /// <summary>
        /// Scrolled to the top one frame after content is rebuilt, once the layout group is back
        /// on.
        /// </summary>
        public UIScrollToSelection ScrollToSelection;
        /// <summary>
        /// Turned off while sections are swapped and turned on again a frame later by
        /// DelayedLayoutEnable.
        /// </summary>
        public VerticalLayoutGroup DialogueContentVerticalLayoutGroup;
        public TextMeshProUGUI SpeakerNameText;
        public TextMeshProUGUI QuestDialogueText;
        public TextMeshProUGUI LevelText;
        public ProgressBar LevelBar;
        public SelectableGroup DialogueSelectableGroup;

        /// <summary>
        /// Set only by DoActivate and never cleared, so experience added after Deactivate still
        /// goes to the last giver shown; DoAddQuestGiverExperience and DialogueUnlocked dereference
        /// it and so need an activation first.
        /// </summary>
        private QuestGiver currentQuestGiver;

        private DialogueSection[] dialogueSections;
        private DialogueTab[] dialogueTabs;
        private QuestRewardTab[] questRewardTabs;
        /// <summary>
        /// Scratch set reused by each experience call; it is cleared before use, so its contents
        /// matter only within one call.
        /// </summary>
        private HashSet<DialogueData> dialogueDataUnlockedBefore = new HashSet<DialogueData>();


        protected override void ProcessAwake()
        {
            // Passing true includes inactive children, which matters because every pooled element
            // sits inactive until one of the GetAvailable methods claims it.
            dialogueSections = DialogueBoxParent.GetComponentsInChildren<DialogueSection>(true);
            dialogueTabs = DialogueTabParent.GetComponentsInChildren<DialogueTab>(true);
            questRewardTabs = QuestRewardParent.GetComponentsInChildren<QuestRewardTab>(true);

            // Builds the keyboard or gamepad selection group from everything under the canvas
            // root, including inactive objects, so pooled tabs are registered before they are
            // first shown.
            this.DialogueSelectableGroup.PopulateGroup(CanvasRoot.transform, true);
        }

        public static void AddQuestGiverExperience(int amount)
        {
            if (ProtectedSingletonBehavior<DialogueUI>.Instance)
            {
                ProtectedSingletonBehavior<DialogueUI>.Instance.DoAddQuestGiverExperience(amount);
            }
        }

        /// <summary>
        /// Level-up detection takes a snapshot of unlocked topics, adds the XP, and only if the
        /// level rose marks the topics that were locked before and unlocked now.
        /// </summary>
        private void DoAddQuestGiverExperience(int amount)
        {
            if (currentQuestGiver.MyQuestGiverData == null)
                return;   // no level data, so no xp

            // Compared after the XP is added; a gain that stays inside the current level plays no
            // ding and flags nothing.
            int beforeLevelUp = currentQuestGiver.MyQuestGiverData.GetLevel();

            // record anything that is unlocked before we add xp
            this.dialogueDataUnlockedBefore.Clear();
            // The snapshot has to be taken before MyTotalExperience changes, because
            // DialogueUnlocked reads the live level.
            foreach (var diagData in currentQuestGiver.DialogueData)
            {
                if (DialogueUnlocked(diagData))
                    dialogueDataUnlockedBefore.Add(diagData);
            }

            // add xp
            currentQuestGiver.MyQuestGiverData.MyTotalExperience += amount;

            // see if we leveled up
            if (currentQuestGiver.MyQuestGiverData.GetLevel() > beforeLevelUp)
            {
                // Played once per call even if the gain crosses several levels.
                currentQuestGiver.PlayLevelUpDing();

                // flag any new dialog as just unlocked
                foreach (var diagData in currentQuestGiver.DialogueData)
                {
                    // new dialog unlocked as a result of the level up
                    if (DialogueUnlocked(diagData) && !dialogueDataUnlockedBefore.Contains(diagData))
                    {
                        // Example: a topic with LevelUnlocked 3 while the giver moves from level 2
                        // to 3 was absent from the snapshot and now passes DialogueUnlocked, so it
                        // is flagged; topics already open at level 2 are left alone.
                        diagData.JustUnlocked = true;
                    }
                }
            }
        }

        public static void Activate(QuestGiver questGiver)
        {
            if (ProtectedSingletonBehavior<DialogueUI>.Instance)
            {
                ProtectedSingletonBehavior<DialogueUI>.Instance.DoActivate(questGiver);
            }
        }

        
        /// <summary>
        /// Order matters: the giver and level bar are set first, all pools are deactivated so
        /// claims start from the first free slot, completed quest tabs go in before topic tabs, and
        /// selection is reset last so it lands on the first tab.
        /// </summary>
        private void DoActivate(QuestGiver questGiver)
        {
            currentQuestGiver = questGiver;

            // Uses the giver's GameObject name, which is also the name used in the locked-topic
            // message.
            this.SpeakerNameText.text = questGiver.name;

            // level
            if (questGiver.MyQuestGiverData != null)
            {
                this.LevelBar.gameObject.SetActive(true);

                var level = questGiver.MyQuestGiverData.GetLevel();
                // XP earned inside the current level is the total minus the threshold for the
                // previous level, or the raw total at level 0.
                var levelXp = level > 0 ? questGiver.MyQuestGiverData.MyTotalExperience - questGiver.MyQuestGiverData.GetLevelExperience(level - 1) : currentQuestGiver.MyQuestGiverData.MyTotalExperience;
                // Example with thresholds GetLevelExperience(1)=200 and (2)=400 and a total of 250
                // at level 2: levelXp is 50, the span is 200, and the bar shows 0.25.
                var levelXpTotal = level > 0 ? questGiver.MyQuestGiverData.GetLevelExperience(level) - questGiver.MyQuestGiverData.GetLevelExperience(level - 1) : questGiver.MyQuestGiverData.GetLevelExperience(level);
                var progress = (float)levelXp / (float)levelXpTotal;
                this.LevelBar.UpdateValue(progress, true);
                this.LevelText.text = string.Format("{0}", level);
            }
            else
            {
                this.LevelBar.gameObject.SetActive(false);
            }


            // The gameplay canvas is hidden while the dialogue canvas is shown.
            GameUI.EnableGameplayCanvas(false);
            CanvasRoot.SetActive(true);

            // no tooltips
            TooltipUI.SetTooltip(null);

            // disable all dialogue tabs
            foreach (var dialogueTab in dialogueTabs)
            {
                // Tabs are deactivated here rather than cleared, which frees every slot for
                // GetAvailableDialogueTab below.
                dialogueTab.gameObject.SetActive(false);
            }

            DisableAllQuestTabs();
            DisableAllDialogueSections();

            // The text sections panel starts visible and the reward panel hidden; a later tab
            // selection can swap them.
            DialogueBoxParent.SetActive(true);
            QuestRewardParent.SetActive(false);

            // first show if the quest is already completed
            if (questGiver.MyQuestGiverData != null)
            {
                // Every Completed quest in QuestController.Quests gets a tab with no check against
                // this giver, and only givers with level data show them.
                foreach (var quest in QuestController.Quests)
                {
                    if (quest.MyState == QuestData.QuestState.Completed)
                    {
                        var diagTab = GetAvailableDialogueTab();
                        // Quest tabs call back into OnQuestDialogueSelect, while topic tabs below
                        // use OnDialogueSelect.
                        diagTab.LoadData(quest, OnQuestDialogueSelect);
                    }
                }
            }

            foreach (var dialogue in questGiver.DialogueData)
            {
                var diagTab = GetAvailableDialogueTab();
                // Locked topics still get a tab; the unlock flag is passed so the tab can show it,
                // and selecting one explains the level needed.
                diagTab.LoadData(dialogue, DialogueUnlocked(dialogue), OnDialogueSelect);
            }

            // add initial section
            var dialogueSection = GetAvailableDialogueSection();
            // This placeholder takes the first free section and is hidden again when any topic is
            // selected.
            dialogueSection.SectionText.text = "Select a topic from the right side.";
            dialogueSection.SectionText.color = Color.gray;

            // Selection must be set after the tabs are activated so that the first selectable is a
            // visible tab.
            this.DialogueSelectableGroup.SetFirstSelectable();
            this.DialogueSelectableGroup.SetActiveGroup();
        }

        public static void Deactivate()
        {
            if (ProtectedSingletonBehavior<DialogueUI>.Instance)
            {
                ProtectedSingletonBehavior<DialogueUI>.Instance.DoDeactivate();
            }
        }

        private void DoDeactivate()
        {
            // Closing goes through the pause-menu close path rather than hiding CanvasRoot here.
            GameUI.ClosePauseMenus();

            if (currentQuestGiver)
            {
                // Refreshes the giver's quest indicator on close, since claiming rewards or
                // gaining levels may have changed it.
                currentQuestGiver.UpdateQuestIndicator();
            }
        }

        /// <summary>
        /// A topic whose DialogueOptionData is valid shows choice tabs in the reward panel; any
        /// other topic shows text sections in the dialogue box.
        /// </summary>
        private void OnDialogueSelect(DialogueData d)
        {
            DialogueBoxParent.SetActive(!d.DialogueOptionData.IsValid);
            QuestRewardParent.SetActive(d.DialogueOptionData.IsValid);

            DisableAllQuestTabs();
            DisableAllDialogueSections();

            // make sure we're only showing a single tab
            foreach (var dt in dialogueTabs)
            {
                // Every tab other than the chosen one is collapsed, so only the selected topic
                // stays expanded.
                if (dt.DialogueData != d)
                    dt.ActivateTab(false);
            }

            // The layout is disabled while sections change and rebuilt by the coroutine at the
            // end, including after the early paths.
            this.DialogueContentVerticalLayoutGroup.enabled = false;

            if (d.DialogueOptionData.IsValid)
            {
                // set up quest reward tabs
                this.QuestDialogueText.text = d.DialogueOptionData.SelectionText;

                // Option tabs get a null quest, so QuestRewardTab treats them as dialogue choices:
                // the tooltip comes from OptionTooltip and claiming raises TabSelectedEvent with
                // the option type.
                foreach (var sel in d.DialogueOptionData.SelectionData)
                {
                    var tab = GetAvailableQuestRewardTab();
                    tab.RewardTitle.text = sel.OptionText;
                    tab.RewardImage.sprite = sel.OptionIcon;
                    tab.OptionTooltip = sel.TooltipText;
                    tab.QuestGiverDialogueOptionType = sel.OptionType;
                    // Clears any quest left on this pooled tab from an earlier reward listing.
                    tab.LoadData(null);
                }
            }
            else
            {
                // determine if this dialogue is unlocked
                if (!DialogueUnlocked(d))
                {
                    var dialogueSection = GetAvailableDialogueSection();
                    dialogueSection.SectionText.color = Color.grey;
                    // Example: with LevelUnlocked 4 the message says the giver must reach level 4,
                    // with the number in red.
                    dialogueSection.SectionText.text = string.Format("{0} must reach level <color=red>{1}</color> to unlock this topic.", currentQuestGiver.name, d.LevelUnlocked) + 
                                                       "\nLevels are gained by completing quests.";
                }
                else
                {
                    foreach (var section in d.Sections)
                    {
                        var dialogueSection = GetAvailableDialogueSection();
                        dialogueSection.SectionText.text = section.GetFormattedContent();
                        dialogueSection.SectionText.color = section.TextColor;

                        // The image is shown only for sections with a sprite; its width delta is 0
                        // and its height comes from the section data.
                        if (section.SpriteData.MySprite)
                        {
                            dialogueSection.SectionImage.gameObject.SetActive(true);
                            dialogueSection.SectionImage.sprite = section.SpriteData.MySprite;
                            dialogueSection.SectionImage.rectTransform.sizeDelta = new Vector2(0f, section.SpriteData.MyHeight);
                        }
                    }
                }
            }

            StartCoroutine(DelayedLayoutEnable());
        }

        /// <summary>
        /// Waits one frame so the new section contents exist before the layout group recalculates
        /// and the view scrolls to the top.
        /// </summary>
        private IEnumerator DelayedLayoutEnable()
        {
            yield return null;
            this.DialogueContentVerticalLayoutGroup.enabled = true;
            this.ScrollToSelection.ScrollToTop();
        }

        /// <summary>
        /// Fills the reward panel with one tab per choice for the quest's reward type; each tab
        /// gets the quest through LoadData plus the fields that QuestRewardTab.SetSelectHighlight
        /// and ClaimReward read for that type.
        /// </summary>
        private void OnQuestDialogueSelect(QuestData q)
        {
            DialogueBoxParent.SetActive(false);
            QuestRewardParent.SetActive(true);

            DisableAllQuestTabs();
            DisableAllDialogueSections();

            // make sure we're only showing a single tab
            foreach (var dt in dialogueTabs)
            {
                if (dt.QuestData != q)
                    dt.ActivateTab(false);
            }

            switch (q.MyRewardType)
            {
                case QuestRewardData.QuestRewardType.UpgradeWeapon:
                {
                    var hasWeapons = false;

                    // One tab per non-empty weapon container; the prompt text is rewritten on each
                    // pass, and hasWeapons picks the empty message when none were found.
                    foreach (var weaponContainer in PlayerWeaponController.AvailableWeaponContainers)
                    {
                        if (!weaponContainer.IsEmpty)
                        {
                            hasWeapons = true;

                            var tab = GetAvailableQuestRewardTab();
                            tab.LoadData(q);
                            // Marks which listed weapon is equipped; QuestRewardTab clears this
                            // marker when the tab is disabled.
                            tab.EquippedIndicator.SetActive(weaponContainer.Equipped);
                            tab.RewardTitle.text = weaponContainer.WeaponPickUp.BaseName;
                            tab.RewardImage.sprite = weaponContainer.WeaponPickUp.UIIcon;
                            tab.ItemBaseName = weaponContainer.WeaponPickUp.BaseName;
                            tab.ItemStats = weaponContainer.WeaponPickUp.ItemStats;
                            // Kept so that claiming the upgrade can break the item being upgraded.
                            tab.DurabilityStats = weaponContainer.WeaponPickUp.DurabilityStats;

                            QuestDialogueText.text = "You won't survive with such paltry armaments...\nWhich weapon would you like to upgrade, " + Global.PlayerClass.name + "?";

                        }
                    }

                    if (!hasWeapons)
                    {
                        QuestDialogueText.text = "<color=red>You have no weapon to upgrade.</color>\n";
                    }

                    break;
                }
                case QuestRewardData.QuestRewardType.UpgradeArmor:
                {
                    // No tabs are made when the equipment list is empty; otherwise each equipped
                    // item gets a tab carrying its stats and durability for the upgrade claim.
                    var playerEquip = Player.PlayerInventory.Equipment;

                    if (playerEquip.Count < 1)
                    {
                        QuestDialogueText.text = "<color=red>You have no armor to upgrade.</color>\n";
                        return;
                    }

                    foreach (var equip in playerEquip)
                    {
                        var tab = GetAvailableQuestRewardTab();
                        tab.LoadData(q);
                        tab.RewardTitle.text = equip.BaseName;
                        tab.RewardImage.sprite = equip.UIIcon;
                        tab.ItemBaseName = equip.BaseName;
                        tab.ItemStats = equip.ItemStats;
                        tab.DurabilityStats = equip.DurabilityStats;
                    }

                    this.QuestDialogueText.text = "An adequate set, but I can do better...\nWhich armor would you like to upgrade, " + Global.PlayerClass.name + "?";

                    break;
                }
                case QuestRewardData.QuestRewardType.RareWeapon:
                {
                    // refresh the options if it doesn't have 3 options or someone removed an item from the crafting list
                    if (q.ItemSelections.Count < 3)
                        q.RefreshQuestRewardSelections();

                    // Tabs are built before the emptiness check, so an empty selection list simply
                    // produces no tabs and the message below.
                    foreach (var itemName in q.ItemSelections)
                    {
                        var tab = GetAvailableQuestRewardTab();
                        tab.LoadData(q);
                        // Item names are resolved through LootController to the spawnable prefab,
                        // and the WeaponPickUp there supplies the title and icon.
                        var weaponPickUp = LootController.GetSpawnableWeapon(itemName).SpawnableTransform.GetComponent<WeaponPickUp>();
                        tab.RewardTitle.text = weaponPickUp.BaseName;
                        tab.RewardImage.sprite = weaponPickUp.UIIcon;
                        tab.ItemBaseName = weaponPickUp.BaseName;
                    }

                    if (q.ItemSelections.Count < 1)
                    {
                        this.QuestDialogueText.text = "<color=red>I cannot craft you a weapon, " + Global.PlayerClass.name  + "</color>\n";
                        return;
                    }

                    this.QuestDialogueText.text = "A weapon fit for a sinner...\nWhich weapon would you like crafted, " + Global.PlayerClass.name + "?";

                    break;
                }
                case QuestRewardData.QuestRewardType.RareArmor:
                {
                    // refresh the options if it doesn't have 3 options or someone removed an item from the crafting list
                    if (q.ItemSelections.Count < 3)
                        q.RefreshQuestRewardSelections();

                    foreach (var itemName in q.ItemSelections)
                    {
                        var tab = GetAvailableQuestRewardTab();
                        tab.LoadData(q);
                        // Same as the weapon path, reading the Equipment component from the
                        // spawnable loot.
                        var equipPickUp = LootController.GetSpawnableLoot(itemName).SpawnableTransform.GetComponent<Equipment>();
                        tab.RewardTitle.text = equipPickUp.BaseName;
                        tab.RewardImage.sprite = equipPickUp.UIIcon;
                        tab.ItemBaseName = equipPickUp.BaseName;
                    }

                    if (q.ItemSelections.Count < 1)
                    {
                        this.QuestDialogueText.text = "<color=red>I cannot craft you any equipment, " + Global.PlayerClass.name + "</color>\n";
                        return;
                    }

                    this.QuestDialogueText.text = "You must prepare for the battle that lies ahead...\nWhich equipment would you like crafted, " + Global.PlayerClass.name + "?";

                    break;
                }
                case QuestRewardData.QuestRewardType.InnateItemSkill:
                {
                    // The stored choices are rebuilt when there are fewer than three or when any
                    // of them fails QuestData.IsValidInnateSkillSelection; the first invalid one
                    // stops the scan.
                    var optionsAvailable = true;

                    if (q.ItemSkillSelections.Count < 3)
                    {
                        optionsAvailable = false;
                    }
                    else
                    {
                        foreach (var perkType in q.ItemSkillSelections)
                        {
                            if (!QuestData.IsValidInnateSkillSelection(perkType))
                            {
                                optionsAvailable = false;
                                break;
                            }
                        }
                    }

                    if (!optionsAvailable)
                        q.RefreshQuestRewardSelections();

                    foreach (var equipPerkType in q.ItemSkillSelections)
                    {
                        var tab = GetAvailableQuestRewardTab();
                        tab.LoadData(q);

                        // The perk data is kept on the tab for the tooltip and for granting the
                        // perk on claim.
                        var equipPerkData = Global.GetEquipPerkData(equipPerkType);
                        tab.RewardTitle.text = equipPerkData.name;
                        tab.RewardImage.sprite = equipPerkData.Icon;
                        tab.PerkDataEquip = equipPerkData;
                    }

                    if (q.ItemSkillSelections.Count < 1)
                    {
                        this.QuestDialogueText.text = "<color=red>You have no more skills to learn.</color>";
                        return;
                    }

                    this.QuestDialogueText.text = "For some, hidden talents can be awakened...\nWhich skill would you like to learn, " + Global.PlayerClass.name + "?";

                    break;
                }
                case QuestRewardData.QuestRewardType.MaxPassiveSkill:
                {
                    // Same refresh rule as the innate skills, but a choice is stale once the
                    // player has that permanent perk maxed.
                    var optionsAvailable = true;

                    if (q.PassiveSkillSelections.Count < 3)
                    {
                        optionsAvailable = false;
                    }
                    else
                    {
                        foreach (var perkType in q.PassiveSkillSelections)
                        {
                            if (Player.MaxedPermanentPerkType(perkType))
                            {
                                optionsAvailable = false;
                                break;
                            }
                        }
                    }

                    if (!optionsAvailable)
                        q.RefreshQuestRewardSelections();

                    foreach (var perkType in q.PassiveSkillSelections)
                    {
                        var tab = GetAvailableQuestRewardTab();

                        tab.LoadData(q);

                        // The tab shows this perk and its max-level description, and claiming
                        // maxes this perk.
                        var passiveSkillData = Global.GetPermanentPerkData(perkType);

                        tab.RewardTitle.text = passiveSkillData.name;
                        tab.RewardImage.sprite = passiveSkillData.Icon;
                        tab.PerkDataPermanent = passiveSkillData;
                    }

                    if (q.PassiveSkillSelections.Count < 1)
                    {
                        this.QuestDialogueText.text = "<color=red>You have no skills to empower.</color>\nCome back to me when you have new skills.";
                        return;
                    }

                    this.QuestDialogueText.text = "Let your ignorance be a remnant of the past... \nWhich skill would you like me to empower, " + Global.PlayerClass.name + "?";

                    break;
                }
                case QuestRewardData.QuestRewardType.RemoveCurse:
                {
                    // Refreshes when fewer than three curses are listed, then again on the first
                    // listed curse the player no longer holds or has already purged, ending the
                    // scan at that point.
                    if (q.CurseSelections.Count < 3)
                        q.RefreshQuestRewardSelections();

                    // find any invalid curse lists
                    foreach (var challengeType in q.CurseSelections)
                    {
                        if (!Player.HasChallengeOrb(challengeType))
                        {
                            q.RefreshQuestRewardSelections();
                            break;
                        }

                        var challengeData = Player.PlayerStats.GetChallengeOrbPickUpData(challengeType);
                        if (challengeData != null && challengeData.ChallengePurged)
                        {
                            q.RefreshQuestRewardSelections();
                            break;
                        }

                    }

                    // we have a valid list
                    foreach (var challengeType in q.CurseSelections)
                    {
                        var tab = GetAvailableQuestRewardTab();
                        tab.LoadData(q);

                        // Looked up again so the tab holds the player's live orb data, which
                        // PurgeChallenge acts on when the reward is claimed.
                        var challengeData = Player.PlayerStats.GetChallengeOrbPickUpData(challengeType);

                        tab.RewardTitle.text = challengeData.ChallengeOrbData.name;
                        tab.RewardImage.sprite = challengeData.ChallengeOrbData.ChallengeBuffCurse;
                        tab.ChallengeOrbPickUpData = challengeData;
                    }

                    if (q.CurseSelections.Count < 1)
                    {
                        this.QuestDialogueText.text = "<color=red>You have no curses to remove.</color>\nCome back to me when you need purification.";
                        return;
                    }

                    this.QuestDialogueText.text = "Allow me to purify your soul...\nWhich curse would you like me to remove, " + Global.PlayerClass.name + "?";

                    break;
                }
                case QuestRewardData.QuestRewardType.DivineRetribution:
                {
                    // A single fixed reward tab; claiming crafts it by name in
                    // QuestRewardTab.ClaimReward.
                    var tab = GetAvailableQuestRewardTab();
                    tab.LoadData(q);
                    tab.RewardTitle.text = q.MyReward.name;
                    tab.RewardImage.sprite = q.MyReward.RewardIcon;

                    this.QuestDialogueText.text = "This blade is the manifestation of my wrath...\nGo now and purge the evil from this cursed land.";
                    
                    break;
                }
                default:
                {
                    // Any other reward type shows one tab for the quest's own reward, with a
                    // tooltip from GetDynamicRewardTooltip.
                    var tab = GetAvailableQuestRewardTab();
                    tab.LoadData(q);
                    tab.RewardTitle.text = q.MyReward.name;
                    tab.RewardImage.sprite = q.MyReward.RewardIcon;

                    this.QuestDialogueText.text = "A feat worthy of praise...\nClaim your reward, " + Global.PlayerClass.name;
                    break;
                }
            }
        }

        private void DisableAllQuestTabs()
        {
            foreach (var tab in questRewardTabs)
            {
                tab.gameObject.SetActive(false);
            }
        }
        
        private void DisableAllDialogueSections()
        {
            foreach (var section in dialogueSections)
            {
                section.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Givers without level data unlock every topic; otherwise the giver's current level is
        /// compared with the topic's LevelUnlocked, inclusive.
        /// </summary>
        private bool DialogueUnlocked(DialogueData d)
        {
            if (currentQuestGiver.MyQuestGiverData == null)
                return true;   // no xp, no levels: always unlocked

            return currentQuestGiver.MyQuestGiverData.GetLevel() >= d.LevelUnlocked;
        }

        /// <summary>
        /// Claims the first inactive tab by activating it, so pool order sets display order; when
        /// all are active it logs an error and returns null, so the scene must hold enough tabs for
        /// the longest listing.
        /// </summary>
        private DialogueTab GetAvailableDialogueTab()
        {
            foreach (var tab in dialogueTabs)
            {
                if (!tab.gameObject.activeInHierarchy)
                {
                    tab.gameObject.SetActive(true);
                    return tab;
                }
            }

            Debug.LogError("No more dialogue tabs!");
            return null;
        }

        /// <summary>
        /// Same claiming rule for text sections; a topic needs one section per entry in its
        /// Sections.
        /// </summary>
        private DialogueSection GetAvailableDialogueSection()
        {
            foreach (var section in dialogueSections)
            {
                if (!section.gameObject.activeInHierarchy)
                {
                    section.gameObject.SetActive(true);
                    return section;
                }
            }

            Debug.LogError("No more dialogue sections!");
            return null;
        }

        /// <summary>
        /// Same claiming rule for reward tabs; a listing needs one tab per choice.
        /// </summary>
        private QuestRewardTab GetAvailableQuestRewardTab()
        {
            foreach (var tab in questRewardTabs)
            {
                if (!tab.gameObject.activeInHierarchy)
                {
                    tab.gameObject.SetActive(true);
                    return tab;
                }
            }

            Debug.LogError("No more quest reward tabs!");
            return null;
        }
    }
}
