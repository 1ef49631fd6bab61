/*
 * Drives a quest-giving character. On enable it seeds or refreshes the shared QuestController
 * quest list, updates the reward indicator and shows the model variant for its level, all queued
 * through QuestController.DoAfterStart rather than run directly. It opens dialogue with entries
 * sorted for display. Only the Helena type has giver data, and OnEnable returns early for any
 * other type. Hits from the player on its hurtbox are marked as blocked.
 */
using System.Linq;
using UI;
using TMPro;
using Quests;
using HitDetection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Utility.Attribute;

namespace Quests
{
    public class QuestGiver : MonoBehaviour
    {
        public QuestGiverType MyQuestGiver;
        [GetComponent(SearchMode.Self)]
        public Hurtbox Hurtbox;

        //set in inspector
        public GameObject QuestRewardIndicator;
        public GameObject LevelUpDing;
        public GameObject[] LevelModelVariants;
        public DialogueData[] DialogueData;
        public UnlockableQuest[] UnlockableQuests;
        public QuestGiverData MyQuestGiverData;

        private bool enabledOnce;
        
        public enum QuestGiverDialogueOptionType
        {
            None,
            TrainingPassive,
            TrainingAggressive,
            TrainingDefensive
        }
        public enum QuestGiverType
        {
            None,
            Helena
        }

        private void Awake()
        {
            // Only Helena has stored progress data; any other type leaves MyQuestGiverData null,
            // so the methods that read the level require the Helena type.
            MyQuestGiverData = MyQuestGiver == QuestGiverType.Helena ? Global.MetaProgressData.HelenaQuestData : null;
            if (Hurtbox)
            {
                // Subscribed in Awake and removed in OnDestroy, so the handler stays attached for
                // the object's whole life, including while it is disabled.
                Hurtbox.ConfirmHitEvent += OnConfirmHit;
            }
        }

        private void OnDestroy()
        {
            if (Hurtbox)
            {
                Hurtbox.ConfirmHitEvent -= OnConfirmHit;
            }
        }

        private void OnEnable()
        {
            if (MyQuestGiver != QuestGiverType.Helena)
            {
                return;
            }
            // The first enable seeds reward quests for levels already reached; later enables only
            // refresh the quest list.
            if (enabledOnce)
            {
                QuestController.DoAfterStart(QuestController.RefreshQuests);
            }
            else
            {
                QuestController.DoAfterStart(AddUnlockedQuests); //only once the first time
            }

            QuestController.DoAfterStart(UpdateQuestIndicator);
            if (MyQuestGiver == QuestGiverType.Helena)
            {
                UpdateModelVariants();
            }
            enabledOnce = true;
        }

        private void OnDisable()
        {
            // Cancels the pending ding shutoff owned by this object, which is why the ding is
            // turned off here directly.
            DelayedActionController.StopOwnerActions(this);
            if (LevelUpDing)
            {
                LevelUpDing.SetActive(false);
            }
        }

        public void StartDialogue()
        {
            // Sorting descending on the bool puts just-unlocked entries first, and each group then
            // runs from the lowest unlock level up; the sorted array replaces the old one.
            DialogueData = DialogueData.OrderByDescending(x => x.JustUnlocked).ThenBy(y => y.LevelUnlocked).ToArray();
            UI.DialogueUI.Activate(this);
        }

        private void AddUnlockedQuests()
        {
            foreach (var t in UnlockableQuests)
            {
                // For example, level 2 unlocks entries with LevelUnlocked 0, 1 and 2; each becomes
                // an already completed quest carrying only a reward type, added unless a quest
                // with that same reward is already in the list.
                if (MyQuestGiverData.GetLevel() >= t.LevelUnlocked)
                {
                    QuestData newQuest = new QuestData(null, QuestObjectiveData.QuestObjectiveType.None, t.QuestReward.MyRewardType);
                    newQuest.MyState = QuestData.QuestState.Completed;
                    bool foundRewardQuest = false;
                    foreach (var q in QuestController.Quests)
                    {
                        if (q.MyReward == t.QuestReward)
                        {
                            foundRewardQuest = true;
                            break;                            
                        }

                    }

                    if (!foundRewardQuest)
                    {
                        QuestController.Quests.Add(newQuest);
                    }
                }

            }
        }
        
        public void UpdateQuestIndicator()
        {
            bool activateQuestRewardIndicator = false;
            // Any completed quest in the shared list turns the indicator on, not only quests from
            // this giver.
            foreach (var q in QuestController.Quests)
            {
                if (q.MyState == QuestData.QuestState.Completed)
                {
                    activateQuestRewardIndicator = true;
                }
            }
            if (QuestRewardIndicator)
            {
                QuestRewardIndicator.SetActive(activateQuestRewardIndicator);
            }
        }

        public void PlayLevelUpDing()
        {
            if (!LevelUpDing) return;
            // Turning the ding off first restarts it if it is already showing; the delayed action
            // hides it after 10 seconds unless OnDisable cancels it.
            Deactivate();
            LevelUpDing.SetActive(true);
            DelayedActionController.StartAction(Deactivate, 10f, this);

            UpdateModelVariants();
            
            void Deactivate() => LevelUpDing.SetActive(false);
        }

        private void UpdateModelVariants()
        {
            int level = MyQuestGiverData.GetLevel();
            foreach (var g in LevelModelVariants)
            {
                g.SetActive(false);
            }

            // Levels past the last variant keep showing the last one: with 3 variants, level 5
            // shows index 2.
            if (level > LevelModelVariants.Length - 1)
            {
                LevelModelVariants[LevelModelVariants.Length - 1].SetActive(true);
            }
            else
            {
                LevelModelVariants[level].SetActive(true);   
            }
        }

        public void OnConfirmHit(Collision hitboxCollision, Hitbox hitbox, HitData hitData)
        {
            // Player hits are flagged as blocked and still get a hit marker; hits from other
            // sources are left untouched.
            if (hitData.Source != HitSource.Player) return;
            
            hitData.Blocked = true;
            HitMarkerUI.ActivateHitMarker(hitData);
        }
    }
    
    [System.Serializable]
    public class UnlockableQuest
    {
        public QuestRewardData QuestReward;
        public int LevelUnlocked;
    }
}
