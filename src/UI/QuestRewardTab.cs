/*
 * A pooled reward or choice button in the quest-giver dialogue. DialogueUI fills its display and
 * the data field for the reward type, then SetSelectHighlight shows a tooltip from that data and
 * ClaimReward applies it. A tab loaded with a null quest acts as a dialogue option, and claiming
 * it only closes the dialogue and raises TabSelectedEvent. While enabled, its background colors
 * ping-pong between two colors every second.
 */
using System;
using ChallengeOrbs;
using Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class QuestRewardTab : MonoBehaviour
    {
        public Image RewardImage;
        public TextMeshProUGUI RewardTitle;
        public GameObject SelectHighlight;
        public GameObject EquippedIndicator;

        [Header("Lerp Fields")]
        public Image[] BgImages;
        public Color StartBgColor;
        public Color EndBgColor;

        /// <summary>
        /// Only the field that matches the quest's reward type is set and read; the others may hold
        /// values from an earlier use of this pooled tab.
        /// </summary>
        public ChallengeOrbPickUpData ChallengeOrbPickUpData { get; set; }
        public PerkDataPermanent PerkDataPermanent { get; set; }
        public PerkDataEquip PerkDataEquip { get; set; }

        public string ItemBaseName { get; set; }
        public ItemStats ItemStats { get; set; }
        public DurabilityStats DurabilityStats { get; set; }

        public string OptionTooltip { get; set; }
        public QuestGiver.QuestGiverDialogueOptionType QuestGiverDialogueOptionType { get; set; }

        /// <summary>
        /// A no-op default handler lets the event be raised without a null check.
        /// </summary>
        public static event Action<QuestGiver.QuestGiverDialogueOptionType> TabSelectedEvent = _ => { };

        /// <summary>
        /// Null marks a dialogue option tab rather than a quest reward.
        /// </summary>
        private QuestData questData;

        private float lerpTime;
        private bool reverseColorLerp;
        private const float TimeToAnimate = 1f;

        /// <summary>
        /// Resets the highlight, equipped marker, tooltip and color cycle so a reused tab starts
        /// clean.
        /// </summary>
        private void OnDisable()
        {
            SetSelectHighlight(false);
            EquippedIndicator.SetActive(false);  // always disable equip graphic, force to reselect
            this.OptionTooltip = null;
            this.lerpTime = 0;
            this.reverseColorLerp = false;
            
        }

        private void Update()
        {
            lerpTime += Time.unscaledDeltaTime;

            // Example: 0.5 s into a cycle the colors are halfway; once lerpTime passes 1 s the
            // direction flips and the timer restarts, and Color.Lerp clamps any overshoot in that
            // last frame.
            var finalLerp = lerpTime / TimeToAnimate;

            foreach (var image in BgImages)
            {
                image.color = this.reverseColorLerp ? Color.Lerp(this.EndBgColor, this.StartBgColor, finalLerp) : Color.Lerp(this.StartBgColor, this.EndBgColor, finalLerp);
            }

            if (lerpTime > TimeToAnimate)
            {
                this.reverseColorLerp = !this.reverseColorLerp;
                lerpTime = 0;
            }
        }

        public void LoadData(QuestData newQuestData)
        {
            this.questData = newQuestData;
        }

        public void SetSelectHighlight(bool show)
        {
            this.SelectHighlight.gameObject.SetActive(show);

            if (!show)
                TooltipUI.SetTooltip(null);
            else
            {
                // The tooltip text comes from the reward type and reads the perk or curse field
                // set for that type.
                if (questData != null)
                {
                    string toolTipTest;

                    switch (questData.MyReward.MyRewardType)
                    {
                        case QuestRewardData.QuestRewardType.UpgradeWeapon:
                            toolTipTest = "Make a higher quality variant of this weapon in the crafting area.";
                            break;
                        case QuestRewardData.QuestRewardType.UpgradeArmor:
                            toolTipTest = "Make a higher quality variant of this armor in the crafting area.";
                            break;
                        case QuestRewardData.QuestRewardType.RareWeapon:
                            toolTipTest = "Make three high quality weapons of this type in the crafting area.";
                            break;
                        case QuestRewardData.QuestRewardType.RareArmor:
                            toolTipTest = "Make three high quality armors of this type in the crafting area.";
                            break;
                        case QuestRewardData.QuestRewardType.InnateItemSkill:
                            toolTipTest = this.PerkDataEquip.GetDescription(true);
                            break;
                        case QuestRewardData.QuestRewardType.MaxPassiveSkill:
                            toolTipTest = this.PerkDataPermanent.GetDescription(this.PerkDataPermanent.MaxLevel);
                            break;
                        case QuestRewardData.QuestRewardType.RemoveCurse:
                            toolTipTest = this.ChallengeOrbPickUpData.ChallengeOrbData.Description;
                            break;

                        default:
                            toolTipTest = questData.GetDynamicRewardTooltip();
                            break;
                    }

                    TooltipUI.SetTooltip(toolTipTest);
                }
                else
                {
                    // Option tabs use the tooltip copied from the option's selection data.
                    TooltipUI.SetTooltip(this.OptionTooltip);
                }
            }
        }

        public void ClaimReward()
        {
            // Option tabs only close the dialogue and report the chosen option type; no quest
            // state changes.
            if (questData == null)
            {
                InputManager.Swing.action.Reset();
                DialogueUI.Deactivate();
                TabSelectedEvent(QuestGiverDialogueOptionType);
                return;
            }

            // The quest is marked Returned before any reward is applied, and
            // QuestController.RefreshQuests runs at the end.
            questData.MyState = QuestData.QuestState.Returned;
            InputManager.Swing.action.Reset();            
            DialogueUI.Deactivate();
            UnlockUI.ActivatePrompt(questData);

            if (questData.MyObjective)
            {
                var xp = questData.MyObjective.RewardExp;

                // hard mode xp
                if (Global.HardMode)
                {
                    // Hard mode gives 1.5 times the XP, rounded down: 25 becomes 37.
                    xp = Mathf.FloorToInt(xp * 1.5f);
                }

                // Goes to the giver DialogueUI still holds, since Deactivate does not clear it.
                DialogueUI.AddQuestGiverExperience(xp);
            }

            switch (questData.MyReward.MyRewardType)
            {
                case QuestRewardData.QuestRewardType.DivineRetribution:
                    // Weapon rewards pass 1f, 0f and armor rewards 0f, 1f; upgrades also pass the
                    // old item's stats and true, true, while rare crafts pass null and false,
                    // false.
                    GraveyardController.CraftingAnvil.CraftQuestReward("Divine Retribution", 1f, 0f, null, true, true);
                    break;
                case QuestRewardData.QuestRewardType.UpgradeWeapon:
                    GraveyardController.CraftingAnvil.CraftQuestReward(this.ItemBaseName, 1f, 0f, this.ItemStats, true, true);
                    // After the upgraded variant is crafted, the original item's durability is
                    // broken.
                    this.DurabilityStats.Break();
                    break;
                case QuestRewardData.QuestRewardType.UpgradeArmor:
                    GraveyardController.CraftingAnvil.CraftQuestReward(this.ItemBaseName, 0f, 1f, this.ItemStats, true, true);
                    this.DurabilityStats.Break();
                    break;
                case QuestRewardData.QuestRewardType.RareWeapon:
                   GraveyardController.CraftingAnvil.CraftQuestReward(this.ItemBaseName, 1f, 0f, null, false, false);
                    break;
                case QuestRewardData.QuestRewardType.RareArmor:
                    GraveyardController.CraftingAnvil.CraftQuestReward(this.ItemBaseName, 0f, 1f, null, false, false);
                    break;
                case QuestRewardData.QuestRewardType.InnateItemSkill:
                    PerkOrb.AddInnatePerkWithEffect(this.PerkDataEquip);
                    break;
                case QuestRewardData.QuestRewardType.MaxPassiveSkill:
                    PerkOrb.MaxPerkWithEffect(this.PerkDataPermanent);
                    break;
                case QuestRewardData.QuestRewardType.RemoveCurse:
                    // Purges the player's curse data stored on this tab and plays the purge effect
                    // at the player.
                    ChallengeOrbPickUpData.PurgeChallenge();
                    PurgingStatue.PlayPurgeEffects(PlayerLogic.Player.Transform);
                    break;
                case QuestRewardData.QuestRewardType.GoldEssence:
                    // Adds the quest's RewardAmount as essence; it needs no tab-specific data.
                    PlayerLogic.Player.PlayerInventory.AddEssence(questData.RewardAmount);
                    break;
            }

            QuestController.RefreshQuests();
        }
    }
}
