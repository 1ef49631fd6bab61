/*
 * Assigns randomly chosen objectives and rewards to completed levels, then runs one active quest
 * at a time through its states. On awake it either restores the session's saved quests or keeps
 * previously completed ones. It then waits until ChallengeOrbController has awoken and Player has
 * started before generating new quests, and triggers a shared static event when finished. A quest
 * goes from None to Activated when its level is entered, then to Started, and finally to Completed
 * or Failed. The HUD counters are set on activation and read later by QuestData tooltips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChallengeOrbs;
using PlayerLogic;
using static PlayerLogic.ComboAction;
using UI;
using UnityEngine;
using Random = UnityEngine.Random;

// namespace

namespace Quests
{
    // public class

    /// <summary>
    /// A QuestController assigns quests to completed levels and tracks the active quest objective until it is completed or failed.
    /// </summary>
    public class QuestController : ProtectedSingletonBehavior<QuestController>
    {
        /// <summary>
        /// Reads Instance without checking Exists, so this needs a live controller.
        /// </summary>
        public static List<QuestData> Quests => Instance.quests;

        /// <summary>
        /// Returns None both when no controller exists and when no quest is active, so callers need
        /// not check either case.
        /// </summary>
        public static QuestObjectiveData.QuestObjectiveType ActiveQuestObjective
        {
            get
            {
                return Exists && Instance.activeQuest != null ? 
                    Instance.activeQuest.MyObjectiveType : QuestObjectiveData.QuestObjectiveType.None;
            }
        }

        // private fields

        #region Quest Variables
        
        private readonly List<QuestData> quests = new List<QuestData>();
        
        /// <summary>
        /// Loaded once from Resources on awake; both lookup methods scan this array linearly and
        /// return the first entry whose type matches.
        /// </summary>
        private QuestObjectiveData[] allQuestObjectiveData;
        /// <summary>
        /// Pool for the letter group being generated; each pick is removed so the three areas of
        /// one letter get different objectives.
        /// </summary>
        private readonly List<QuestObjectiveData> allowedObjectives = new List<QuestObjectiveData>();
        
        /// <summary>
        /// Also loaded once on awake; DoGetQuestRewardData scans it for the first matching reward
        /// type.
        /// </summary>
        private QuestRewardData[] allQuestRewardData;
        /// <summary>
        /// Filtered pool of rewards for the letter group being generated; picks are removed so the
        /// group gets no duplicate rewards.
        /// </summary>
        private readonly List<QuestRewardData> allowedRewards = new List<QuestRewardData>();
        
        /// <summary>
        /// Scratch list reused by each SetRandomQuestForLetterArea call and cleared at its start.
        /// </summary>
        private readonly List<LevelProgressKey> areaLetterLevels = new List<LevelProgressKey>();
        
        /// <summary>
        /// At most one quest is active at a time; DoActivateQuest refuses to replace it until it is
        /// cancelled or ended.
        /// </summary>
        private QuestData activeQuest;
        /// <summary>
        /// Static, so DoAfterQuestsGenerated can subscribe without checking for an instance;
        /// ProcessDestroy resets it so a later controller can trigger it again.
        /// </summary>
        private static OneTimeEvent questsGeneratedEvent = new OneTimeEvent();
        
        #endregion

        // protected override methods
        protected override void ProcessAwake()
        {
            // The null checks keep a second awake from reloading the assets.
            if (allQuestObjectiveData == null)
                allQuestObjectiveData = Resources.LoadAll<QuestObjectiveData>("QuestObjectiveData");
            
            if (allQuestRewardData == null)
                allQuestRewardData = Resources.LoadAll<QuestRewardData>("QuestRewardData");

            // A valid session that already holds quests is restored as clones and generation is
            // skipped entirely.
            if (Global.SessionProgressData.IsValid && Global.SessionProgressData.QuestDatum.Count > 0)
            {
                foreach (QuestData q in Global.SessionProgressData.QuestDatum)
                    Quests.Add(q.GetClone());

                questsGeneratedEvent.Trigger();
                return;
            }
            
            // Only Completed quests carry over; iterating backward adds them to Quests in reverse
            // list order.
            for (int q = Global.ActiveProgressData.CompletedQuestsData.Count - 1; q >= 0; --q)
            {
                QuestData data = Global.ActiveProgressData.CompletedQuestsData[q];
                if (data.MyState == QuestData.QuestState.Completed)
                    Quests.Add(data.GetClone());
            }
            
            // Cleared so the carried-over quests are not restored a second time.
            Global.ActiveProgressData.CompletedQuestsData.Clear();

            // Generation is nested inside both callbacks because reward filtering reads challenge
            // orb and player state.
            ChallengeOrbController.DoAfterAwake(() =>
            {
                Player.DoAfterStart(() =>
                {
                    // The pools are refilled before each letter group, so objectives and rewards
                    // can repeat across letters but not within one letter.
                    ResetAllowedRewardsAndObjectives();
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Dungeon, LevelProgressKey.AreaLetterType.A);
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Cave, LevelProgressKey.AreaLetterType.A);
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Forest, LevelProgressKey.AreaLetterType.A);

                    ResetAllowedRewardsAndObjectives();
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Dungeon, LevelProgressKey.AreaLetterType.B);
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Cave, LevelProgressKey.AreaLetterType.B);
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Forest, LevelProgressKey.AreaLetterType.B);

                    ResetAllowedRewardsAndObjectives();
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Dungeon, LevelProgressKey.AreaLetterType.C);
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Cave, LevelProgressKey.AreaLetterType.C);
                    SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType.Forest, LevelProgressKey.AreaLetterType.C);

                    questsGeneratedEvent.Trigger();
                });
            });
        }

        /// <summary>
        /// Without this reset, the static event would stay triggered after the controller is
        /// destroyed.
        /// </summary>
        protected override void ProcessDestroy()
        {
            questsGeneratedEvent.Reset();
        }

        // public methods
        // static methods

        /// <summary>
        /// Do an Action after the QuestController has finished setting quests for the current session.
        /// </summary>
        /// <param name="action">An action to do after the QuestController has finished setting quests.</param>
        public static void DoAfterQuestsGenerated(Action action)
        {
            questsGeneratedEvent.Subscribe(action);
        }
        
        /// <summary>
        /// Get the QuestReward object identified by the supplied QuestRewardType.
        /// </summary>
        /// <param name="rewardType">An enum identifying the QuestRewardData to get.</param>
        /// <returns>A QuestReward object that was identified by the supplied id.</returns>
        public static QuestRewardData GetQuestRewardData(QuestRewardData.QuestRewardType rewardType)
        {
            // The lookup returns null when there is no controller, which also makes
            // QuestData.MyReward null.
            return !Instance ? null : Instance.DoGetQuestRewardData(rewardType);
        }

        private QuestRewardData DoGetQuestRewardData(QuestRewardData.QuestRewardType rewardType)
        {
            foreach (QuestRewardData reward in allQuestRewardData)
                if (reward.MyRewardType == rewardType)
                    return reward;
            
            return null;
        }
        
        /// <summary>
        /// Get the QuestObjective object identified by the supplied QuestObjectiveType.
        /// </summary>
        /// <param name="objectiveType">An enum identifying the QuestObjective to get.</param>
        /// <returns>A QuestObjective object that was identified by the supplied id.</returns>
        public static QuestObjectiveData GetQuestObjectiveData(QuestObjectiveData.QuestObjectiveType objectiveType)
        {
            return !Instance ? null : Instance.DoGetQuestObjectiveData(objectiveType);
        }

        private QuestObjectiveData DoGetQuestObjectiveData(QuestObjectiveData.QuestObjectiveType objectiveType)
        {
            foreach (QuestObjectiveData objective in allQuestObjectiveData)
                if (objective.MyObjectiveType == objectiveType)
                    return objective;
            
            return null;
        }
        
        /// <summary>
        /// Returns the QuestData assigned to a level.
        /// </summary>
        /// <param name="level">The level the quest has been assigned to.</param>
        /// <returns>The QuestData assigned to the level.</returns>
        public static QuestData GetQuestForLevel(LevelProgressKey level)
        {
            // Returns null when there is no controller or when no quest matches.
            return !Instance ? null : Instance.DoGetQuestForLevel(level);
        }
        
        private QuestData DoGetQuestForLevel(LevelProgressKey level)
        {
            // The first match wins, so quests restored in ProcessAwake take precedence over ones
            // generated afterward for the same level.
            foreach (QuestData quest in quests)
                if (quest.MyLevelKey == level.name && quest.HasValidObjective)
                    return quest;

            return null;
        }

        /// <summary>
        /// Refreshes the rewards for the current quests in case criteria has changed while selections are available (like a new curse is no longer available or new passive upgrades have been unlocked)
        /// </summary>
        public static void RefreshQuests()
        {
            // Only rebuilds selection lists; it does not change states or objectives.
            foreach (QuestData q in Quests)
                q.RefreshQuestRewardSelections();
        }
        
        /// <summary>
        /// Cancel the active quest.
        /// </summary>
        public static void CancelQuest()
        {
            if (Instance)
                Instance.DoCancelQuest();
        }
        
        /// <summary>
        /// Marks the quest Failed without showing the prompt that DoEndQuest shows, and hides both
        /// the HUD and the unlock UI.
        /// </summary>
        private void DoCancelQuest()
        {
            if (activeQuest == null)
                return;

            activeQuest.MyState = QuestData.QuestState.Failed;
            activeQuest = null;
            QuestObjectiveHUD.Activate(false);
            UnlockUI.Activate(false);
        }
        
        /// <summary>
        /// End the active level quest.
        /// </summary>
        public static void EndLevelQuest()
        {
            if (Instance)
                Instance.DoEndLevelQuest();
        }
        
        /// <summary>
        /// Called when the level ends. Count-based objectives fail unless they were already
        /// completed. Avoidance and timed objectives count as success just for reaching the end.
        /// Other objective types are left as they are.
        /// </summary>
        private void DoEndLevelQuest()
        {
            if (activeQuest == null)
                return;

            switch (activeQuest.MyObjective.MyObjectiveType)
            {
                case QuestObjectiveData.QuestObjectiveType.KillEnemies:
                case QuestObjectiveData.QuestObjectiveType.SustainCombo:
                case QuestObjectiveData.QuestObjectiveType.Parries:
                case QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent:
                case QuestObjectiveData.QuestObjectiveType.EliteFloorPlateEvent:
                    if (activeQuest.MyState != QuestData.QuestState.Completed)
                        EndQuest(false);
                    break;
                case QuestObjectiveData.QuestObjectiveType.TimedCompletion:
                case QuestObjectiveData.QuestObjectiveType.NoDamage:
                case QuestObjectiveData.QuestObjectiveType.NoPotions:
                    EndQuest(true);
                    break;
            }
        }
        
        public static void ActivateQuest(LevelProgressKey levelKey)
        {
            if (Instance)
                Instance.DoActivateQuest(levelKey);
        }

        /// <summary>
        /// Activates the quest assigned to the level only if no quest is active and the level's
        /// quest is still in the None state, so each quest can be activated only once.
        /// </summary>
        private void DoActivateQuest(LevelProgressKey levelKey)
        {
            if (activeQuest != null)
                return;
            
            // Used by the floor-plate objectives: after the unlock notification hides, it shows
            // the objective HUD as a preview. The quest stays Activated and does not start. It
            // checks the state again because the quest may have ended before the callback runs.
            void ShowPreviewAfterNotification()
            {
                QuestData q = activeQuest;
                if (q == null || q.MyState != QuestData.QuestState.Activated)
                    return;
                
                QuestObjectiveHUD.Activate(true);
                QuestObjectiveHUD.SetText(activeQuest.GetDynamicObjectiveTooltip());
                QuestObjectiveHUD.SetIcon(activeQuest.MyObjective.ObjectiveIcon);
            }

            QuestData newActiveQuest = GetQuestForLevel(levelKey);
            if (newActiveQuest == null || newActiveQuest.MyState != QuestData.QuestState.None)
                return;

            activeQuest = newActiveQuest;
            activeQuest.MyState = QuestData.QuestState.Activated;
            
            switch (activeQuest.MyObjective.MyObjectiveType)
            {
                case QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent:
                    // Target scales with progress and is clamped to 0..60. For example, 1
                    // completed area and a roll of 1.0 give ceil(2*15*1.0) = 30. With 3 areas and
                    // 1.2, the value is 72, which is clamped to 60.
                    QuestObjectiveHUD.ObjectiveCounter = Mathf.Clamp(Mathf.CeilToInt((GameSession.AreasCompleted + 1) * 15 * Random.Range(0.8f, 1.2f)), 0, 60);
                    UnlockUI.AddHideNotificationCallback(ShowPreviewAfterNotification);
                    break;
                case QuestObjectiveData.QuestObjectiveType.EliteFloorPlateEvent:
                    UnlockUI.AddHideNotificationCallback(ShowPreviewAfterNotification);
                    break;
                case QuestObjectiveData.QuestObjectiveType.Parries:
                    // Target is 40% of the level's enemies, clamped to 3..12: 20 enemies give 8, 5
                    // enemies give ceil(2.0) = 2 and then 3, and 40 enemies give 16 and then 12.
                    QuestObjectiveHUD.ObjectiveCounter = Mathf.Clamp(Mathf.CeilToInt(LevelTransitionController.LevelEnemies * 0.4f), 3, 12);
                    StartActiveQuest();
                    break;
                case QuestObjectiveData.QuestObjectiveType.SustainCombo:
                    // Combo duration is half the enemy count, clamped to 5..30: 20 enemies give
                    // 10, 6 give 3 and then 5, and 70 give 35 and then 30.
                    QuestObjectiveHUD.ObjectiveCounter = Mathf.Clamp(Mathf.CeilToInt(LevelTransitionController.LevelEnemies * 0.5f), 5, 30);
                    StartActiveQuest();
                    break;
                case QuestObjectiveData.QuestObjectiveType.KillEnemies:
                    int killCount;
                    // With fewer than 2 enemies the quest is cancelled. The return skips the
                    // reward amount and the prompt.
                    if (LevelTransitionController.LevelEnemies < 2)
                    {
                        CancelQuest();
                        return;
                    }
                    else if (LevelTransitionController.LevelEnemies <= 3)
                    {
                        // With 2 or 3 enemies every enemy must be killed. Above that it is half,
                        // clamped to 3..20: 5 enemies give 3, and 50 give 25 and then 20.
                        killCount = LevelTransitionController.LevelEnemies;
                    }
                    else
                    {
                        killCount = Mathf.Clamp(Mathf.CeilToInt(LevelTransitionController.LevelEnemies * 0.5f), 3, 20);
                    }

                    List<BaseActionType> validTypes = ((BaseActionType[])Enum.GetValues(typeof(BaseActionType))).ToList();
                    // Iterating backward lets RemoveAt run without shifting the entries still to
                    // be checked.
                    for (int v = validTypes.Count - 1; v >= 0; --v)
                    {
                        BaseActionType t = validTypes[v];
                        if (t == BaseActionType.None || t == BaseActionType.Ability)
                            validTypes.RemoveAt(v);
                    }

                    // The integer overload of Random.Range excludes the upper bound, so any
                    // remaining action type can be chosen.
                    QuestObjectiveHUD.KillObjectiveType = validTypes[Random.Range(0, validTypes.Count)];
                    QuestObjectiveHUD.ObjectiveCounter = killCount;
                    StartActiveQuest();
                    break;
                case QuestObjectiveData.QuestObjectiveType.TimedCompletion:
                    QuestObjectiveHUD.ObjectiveCounter = LevelTransitionController.LevelParTime;
                    // The timer starts only when the notification is hidden; DoStartActiveQuest
                    // removes this callback again.
                    UnlockUI.AddHideNotificationCallback(StartActiveQuest);
                    break;
                default:
                    StartActiveQuest();
                    break;
            }
            
            if (activeQuest.MyReward.MyRewardType == QuestRewardData.QuestRewardType.GoldEssence)
            {
                int areas = GameSession.AreasCompleted;
                // The base is 15000 × (completed areas + 1) × current round. For example, 2 areas
                // in round 1 give 45000 before Variance is applied.
                int amount = 15000 * (1+areas) * Global.SessionProgressData.CurrentRound;
                amount = MathFormulas.Variance(amount, false);
                activeQuest.RewardAmount = amount;
            }

            // Shown after the counters and the amount are set, so the prompt's tooltip reads the
            // final values.
            UnlockUI.ActivatePrompt(activeQuest);
        }

        public static void StartActiveQuest()
        {
            if (Instance)
                Instance.DoStartActiveQuest();
        }
        
        /// <summary>
        /// Runs either directly or as a hide-notification callback. It removes that callback first
        /// so it fires once. The state guard then lets only an Activated quest become Started.
        /// </summary>
        private void DoStartActiveQuest()
        {
            UnlockUI.RemoveHideNotificationCallback(StartActiveQuest);

            QuestData q = activeQuest;
            if (q == null || q.MyState != QuestData.QuestState.Activated)
                return;
            
            activeQuest.MyState = QuestData.QuestState.Started;
            QuestObjectiveHUD.Activate(true);
            QuestObjectiveHUD.SetIcon(activeQuest.MyObjective.ObjectiveIcon);
            
            switch (activeQuest.MyObjective.MyObjectiveType)
            {
                case QuestObjectiveData.QuestObjectiveType.EliteFloorPlateEvent:
                    QuestObjectiveHUD.SetText("Kill the elite enemies");
                    break;
                case QuestObjectiveData.QuestObjectiveType.Parries:
                    // Parries and KillEnemies show their progress counters; the timed objectives
                    // start the HUD timer instead.
                    QuestObjectiveHUD.UpdateObjectiveCounter(0);
                    break;
                case QuestObjectiveData.QuestObjectiveType.NoPotions:
                    QuestObjectiveHUD.SetText("Don't use any potions");
                    break;
                case QuestObjectiveData.QuestObjectiveType.NoDamage:
                    QuestObjectiveHUD.SetText("Don't take any damage");
                    break;
                case QuestObjectiveData.QuestObjectiveType.KillEnemies:
                    QuestObjectiveHUD.UpdateKillCounter();
                    break;
                case QuestObjectiveData.QuestObjectiveType.TimedCompletion:
                case QuestObjectiveData.QuestObjectiveType.SustainCombo:
                case QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent:
                    QuestObjectiveHUD.ActivateTimer();
                    break;
            }
        }
        
        /// <summary>
        /// End the active quest.
        /// </summary>
        /// <param name="success">Whether completing the quest is a success or failure.</param>
        public static void EndQuest(bool success)
        {
            if (Instance)
                Instance.DoEndQuest(success);
        }

        /// <summary>
        /// The prompt is shown after the new state is set and before the reference is cleared, so
        /// it displays the Completed or Failed result.
        /// </summary>
        private void DoEndQuest(bool success)
        {
            if (activeQuest == null)
                return;

            activeQuest.MyState = success ? QuestData.QuestState.Completed : QuestData.QuestState.Failed;
            QuestObjectiveHUD.Activate(false);
            UnlockUI.ActivatePrompt(activeQuest);
            activeQuest = null;
        }

        /// <summary>
        /// Rebuilds both pools. Every objective is allowed. Rewards are filtered by class and by
        /// whether they could still give anything, and DivineRetribution is always excluded.
        /// </summary>
        private void ResetAllowedRewardsAndObjectives()
        {
            // add objectives
            allowedObjectives.Clear();
            foreach (QuestObjectiveData objective in allQuestObjectiveData)
                allowedObjectives.Add(objective);
            
            // determine viable rewards
            allowedRewards.Clear();
            foreach (QuestRewardData reward in allQuestRewardData)
            {
                if (reward.MyRewardType == QuestRewardData.QuestRewardType.DivineRetribution)
                    continue;
                
                switch (Global.PlayerClass.MyType)
                {
                    case PlayerClassData.PlayerClassType.Monk:
                        // Inside the switch, continue skips to the next reward in the foreach, so
                        // these rewards are left out of the pool.
                        if (reward.MyRewardType == QuestRewardData.QuestRewardType.RareWeapon 
                            || reward.MyRewardType == QuestRewardData.QuestRewardType.UpgradeWeapon)
                            continue;
                        
                        break;
                    
                    case PlayerClassData.PlayerClassType.Hoarder:
                        switch (reward.MyRewardType)
                        {
                            case QuestRewardData.QuestRewardType.RareArmor:
                                continue;
                            case QuestRewardData.QuestRewardType.UpgradeArmor:
                                continue;
                        }

                        break;
                    default:
                        // these are class-type agnostic
                        break;
                }

                if (reward.MyRewardType == QuestRewardData.QuestRewardType.MaxPassiveSkill)
                {
                    // MaxPassiveSkill is dropped only when every permanent perk type is either
                    // already maxed or banned for the class.
                    bool allMaxed = true;
                    foreach (PerkDataPermanent.PermanentPerkType perkType in (PerkDataPermanent.PermanentPerkType[])Enum.GetValues(typeof(PerkDataPermanent.PermanentPerkType)))
                    {
                        if (Player.MaxedPermanentPerkType(perkType) || Global.PlayerClass.BannedPassivePerks.Contains(perkType))
                            continue;
                        
                        allMaxed = false;
                        break;
                    }
                    
                    if (allMaxed)
                        continue;
                }
                else if (reward.MyRewardType == QuestRewardData.QuestRewardType.RemoveCurse)
                {
                    // RemoveCurse is dropped only when there is no challenge orb data and every
                    // picked-up challenge, if any, is already purged. When challenge orb data
                    // exists, the reward is kept.
                    bool hasUnpurgedChallenges = false;
                    bool noChallenges = ChallengeOrbController.ChallengeOrbDatum.Count < 1;
                    if (noChallenges)
                    {
                        foreach (ChallengeOrbPickUpData cp in Player.PlayerStats.ChallengeOrbPickUpDatum)
                        {
                            if (cp.ChallengePurged)
                                continue;

                            hasUnpurgedChallenges = true;
                            break;
                        }
                    }

                    if (noChallenges && !hasUnpurgedChallenges)
                        continue;
                }

                allowedRewards.Add(reward);
            }
        }
        
        /// <summary>
        /// Builds at most one quest for the area and letter. It considers only levels whose
        /// progress is VisitedCompleted, excluding letter-None level 1. When no level qualifies it
        /// returns before touching the pools.
        /// </summary>
        private void SetRandomQuestForLetterArea(LevelProgressKey.AreaLevelType area, LevelProgressKey.AreaLetterType letter)
        {
            areaLetterLevels.Clear();
            foreach (LevelProgressKey level in Global.AllPossibleLevelProgressKeys)
            {
                if (level.AreaLetter == LevelProgressKey.AreaLetterType.None && level.AreaLevel == 1)
                    continue;
                
                LevelProgressData data = Global.ActiveProgressData.GetLevelProgressData(level.name);
                if (level.LevelType == area && level.AreaLetter == letter && data != null && data.progressState == ProgressBlock.ProgressState.VisitedCompleted)
                    areaLetterLevels.Add(level);
            }
            
            if (areaLetterLevels.Count < 1)
                return;
            
            // Picks a level, reward and objective uniformly, then removes the reward and objective
            // from the pools so later calls in the same letter group cannot reuse them.
            LevelProgressKey levelQuest = areaLetterLevels[Random.Range(0, areaLetterLevels.Count)];
            QuestRewardData questReward = allowedRewards[Random.Range(0, allowedRewards.Count)];
            allowedRewards.Remove(questReward);
            
            QuestObjectiveData questObjective = allowedObjectives[Random.Range(0, allowedObjectives.Count)];
            allowedObjectives.Remove(questObjective);

            QuestData quest = new QuestData(levelQuest.name, questObjective.MyObjectiveType, questReward.MyRewardType);
            quests.Add(quest);
        }
    }
}
