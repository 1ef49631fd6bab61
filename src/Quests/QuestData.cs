/*
 * Holds a serializable quest record of level name, state, objective type and reward type, and
 * builds its tooltip text. The objective and reward assets are looked up through QuestController
 * on each access. The counters and reward amount come from values QuestController sets when a
 * quest is activated. RefreshQuestRewardSelections rebuilds up to three random choices for the
 * reward types that offer a selection.
 */
using System;
using System.Collections.Generic;
using ChallengeOrbs;
using PlayerLogic;
using UI;
using UnityEngine;

// namespace

namespace Quests
{
    [Serializable]
    // public class
    public class QuestData
    {
        // enums, structs
        public enum QuestState { None, Activated, Started, Completed, Failed, Returned }
        
        // public fields
        public string MyLevelKey;
        /// <summary>
        /// Advanced by QuestController from None through Activated and Started to Completed or
        /// Failed.
        /// </summary>
        public QuestState MyState;
        public QuestObjectiveData.QuestObjectiveType MyObjectiveType;
        public QuestRewardData.QuestRewardType MyRewardType;
        /// <summary>
        /// Each access looks up the asset again and returns null when no controller exists.
        /// </summary>
        public QuestObjectiveData MyObjective => QuestController.GetQuestObjectiveData(MyObjectiveType);
        public QuestRewardData MyReward => QuestController.GetQuestRewardData(MyRewardType);

        /// <summary>
        /// Set only for GoldEssence rewards, when the quest is activated.
        /// </summary>
        public int RewardAmount;

        /// <summary>
        /// Upper bound on each selection list; fewer entries are added when there are fewer valid
        /// candidates.
        /// </summary>
        public const int MaxRewardOptions = 3;
        
        public List<ChallengeOrbData.ChallengeType> CurseSelections = new List<ChallengeOrbData.ChallengeType>();
        public List<PerkDataPermanent.PermanentPerkType> PassiveSkillSelections = new List<PerkDataPermanent.PermanentPerkType>();
        public List<PerkDataEquip.EquipPerkType> ItemSkillSelections = new List<PerkDataEquip.EquipPerkType>();
        public List<string> ItemSelections = new List<string>();

        /// <summary>
        /// IsDefined rejects serialized values that are outside the enum, and None also counts as
        /// no objective.
        /// </summary>
        public bool HasValidObjective => Enum.IsDefined(typeof(QuestObjectiveData.QuestObjectiveType), MyObjectiveType) 
                                         && MyObjectiveType != QuestObjectiveData.QuestObjectiveType.None;
        // public properties
        public static int ComboSustainLevel => Mathf.Clamp(GameSession.AreasCompleted + 2, 2, 4);
        
        // public methods
        public QuestData(string levelKey, QuestObjectiveData.QuestObjectiveType objective, QuestRewardData.QuestRewardType reward)
        {
            MyLevelKey = levelKey;
            MyObjectiveType = objective;
            MyRewardType = reward;
        }

        /// <summary>
        /// MemberwiseClone copies the fields shallowly, so the clone shares the selection lists
        /// with the source instead of copying them.
        /// </summary>
        public QuestData GetClone()
        {
            return MemberwiseClone() as QuestData;
        }

        /// <summary>
        /// Rebuilds the selection list only for the reward type of this quest; other reward types
        /// change nothing. The null checks cover lists that are missing, for example after
        /// deserialization.
        /// </summary>
        public void RefreshQuestRewardSelections()
        {
            switch (MyRewardType)
            {
                case QuestRewardData.QuestRewardType.RareWeapon:
                case QuestRewardData.QuestRewardType.RareArmor:
                    if (ItemSelections == null)
                        ItemSelections = new List<string>();
                
                    ItemSelections.Clear();
                    // Copies the loot list so shuffling does not reorder it at its source; options
                    // with zero or negative probability are skipped.
                    List<MazeSpawnableGameObject> possibleItems =
                        new List<MazeSpawnableGameObject>(MyRewardType == QuestRewardData.QuestRewardType.RareWeapon
                            ? LootController.ClassFilteredSpawnableWeapons
                            : LootController.ClassFilteredSpawnableLoot);
                    possibleItems.Shuffle();
                    foreach (MazeSpawnableGameObject option in possibleItems)
                    {
                        if (option.Probability <= 0)
                            continue;

                        ItemSelections.Add(option.GetName());
                        if (ItemSelections.Count >= MaxRewardOptions)
                            break;
                    }
                
                    break;
                
                case QuestRewardData.QuestRewardType.InnateItemSkill:
                    if (ItemSkillSelections == null)
                        ItemSkillSelections = new List<PerkDataEquip.EquipPerkType>();
                
                    ItemSkillSelections.Clear();
                    List<PerkDataEquip.EquipPerkType> possibleSkills = new List<PerkDataEquip.EquipPerkType>();
                    foreach (PerkDataEquip.EquipPerkType skillType in (PerkDataEquip.EquipPerkType[])Enum.GetValues(typeof(PerkDataEquip.EquipPerkType)))
                    {
                        if (IsValidInnateSkillSelection(skillType))
                            possibleSkills.Add(skillType);
                    }
                    
                    possibleSkills.Shuffle();
                    foreach (PerkDataEquip.EquipPerkType option in possibleSkills)
                    {
                        ItemSkillSelections.Add(option);
                        if (ItemSkillSelections.Count >= MaxRewardOptions)
                            break;
                    }
                
                    break;
                
                case QuestRewardData.QuestRewardType.MaxPassiveSkill:
                    if (PassiveSkillSelections == null)
                        PassiveSkillSelections = new List<PerkDataPermanent.PermanentPerkType>();
                
                    PassiveSkillSelections.Clear();
                    // Candidates are perks listed in PermanentPerkLevels that the player owns and
                    // has not maxed.
                    List<PerkDataPermanent.PermanentPerkType> skillsNotMaxed = new List<PerkDataPermanent.PermanentPerkType>();
                    foreach (KeyValuePair<PerkDataPermanent.PermanentPerkType, int> perk in Player.PlayerStats.PermanentPerkLevels)
                    {
                        if (!Player.HasPermanentPerkType(perk.Key) || Player.MaxedPermanentPerkType(perk.Key))
                            continue;
            
                        skillsNotMaxed.Add(perk.Key);
                    }

                    skillsNotMaxed.Shuffle();
                
                    foreach (PerkDataPermanent.PermanentPerkType perk in skillsNotMaxed)
                    {
                        PassiveSkillSelections.Add(perk);
                        if (PassiveSkillSelections.Count >= MaxRewardOptions)
                            break;
                    }
                
                    break;

                case QuestRewardData.QuestRewardType.RemoveCurse:
                    if (CurseSelections == null)
                        CurseSelections = new List<ChallengeOrbData.ChallengeType>();
                
                    CurseSelections.Clear();
                    // Works on a copy of the pickups and keeps only curses that have not been
                    // purged.
                    List<ChallengeOrbPickUpData> availableSelections = new List<ChallengeOrbPickUpData>(Player.PlayerStats.ChallengeOrbPickUpDatum);
                    availableSelections.Shuffle();
                    foreach (ChallengeOrbPickUpData orb in availableSelections)
                    {
                        if (orb.ChallengePurged)
                            continue;
                        
                        CurseSelections.Add(orb.ChallengeOrbData.MyChallengeType);
                        if (CurseSelections.Count >= MaxRewardOptions)
                            break;
                    }
                
                    break;
            }
        }

        /// <summary>
        /// A skill is valid unless it is banned for innate use, already a special session perk,
        /// banned for the class, or already innate to the class.
        /// </summary>
        public static bool IsValidInnateSkillSelection(PerkDataEquip.EquipPerkType e)
        {
            return !PerkDataEquip.BannedInnatePerks.Contains(e) 
                   && !Global.SessionProgressData.SpecialPerks.Contains(e)
                   && !Global.PlayerClass.BannedEquipPerks.Contains(e)
                   && !Global.PlayerClass.HasInnateEquipPerkType(e);
        }

        public string GetTooltip(bool showReward)
        {
            // The reward line is appended in every state except Failed.
            string reward = showReward ? "\n<color=#00FFFF>Reward:</color> " + GetDynamicRewardTooltip() : string.Empty;
                
            switch (MyState)
            {
                case QuestState.None:
                case QuestState.Activated:
                case QuestState.Started:
                    return "<color=#FFA500>Quest:</color> " + GetDynamicObjectiveTooltip() + reward;
                case QuestState.Completed:
                    return "<color=#FF9000>Quest Completed!</color>\nReturn to Helena for your reward." + reward;
                case QuestState.Failed:
                    return "<color=red>Quest Failed!</color>\n Helena is not impressed...";
                case QuestState.Returned:
                    return "<color=green>Quest Returned!</color>\nYou have received your reward." + reward;
                default:
                    // Only reached for a value outside the enum, for example a corrupt serialized
                    // state.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public string GetDynamicObjectiveTooltip()
        {
            string counterText = string.Empty;
            string conditionText = string.Empty;
            // Counters are filled in only once the quest has left None, because QuestObjectiveHUD
            // values are set on activation. For SustainCombo at level 3 with a counter of 10, the
            // texts are " of 3 or greater" and "for 10 seconds".
            if (MyState != QuestState.None)
            {
                switch (MyObjectiveType)
                {
                    case QuestObjectiveData.QuestObjectiveType.KillEnemies:
                        counterText = $"{QuestObjectiveHUD.ObjectiveCounter} enemies with {QuestObjectiveHUD.GetKillText()}";
                        break;
                    case QuestObjectiveData.QuestObjectiveType.Parries:
                        counterText = $"{QuestObjectiveHUD.ObjectiveCounter}";
                        break;
                    case QuestObjectiveData.QuestObjectiveType.SustainCombo:
                        counterText = $" of {ComboSustainLevel} or greater";
                        conditionText = $"for {QuestObjectiveHUD.ObjectiveCounter} seconds";
                        break;
                    case QuestObjectiveData.QuestObjectiveType.TimedCompletion:
                        counterText = $"{QuestObjectiveHUD.ObjectiveCounter} seconds";
                        break;
                }
            }

            return MyObjective.GetTooltip(counterText, conditionText) ?? "";
        }

        public string GetDynamicRewardTooltip()
        {
            string counterText = string.Empty;
            if (MyState != QuestState.None)
            {
                // The amount is shown only for GoldEssence after activation, since RewardAmount is
                // set then.
                counterText = MyReward.MyRewardType == QuestRewardData.QuestRewardType.GoldEssence 
                    ? $"{RewardAmount}" : counterText;
            }

            return MyReward.GetTooltip(counterText) ?? "";
        }
    }
}
