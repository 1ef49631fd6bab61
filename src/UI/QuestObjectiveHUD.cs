/*
 * Shows the current quest objective on the HUD as an icon and a line of text, and runs the
 * countdown for timed objectives. Callers use static wrappers that do nothing or return defaults
 * when no instance exists. A single counter is shared: it holds remaining kills or parries, and
 * while a timer runs it holds the last whole second shown. ActivateTimer turns the counter value
 * into the timer and enables Update, which counts down, ends the quest when time runs out and then
 * disables itself; Activate(false) hides the HUD and resets both values.
 */
using PlayerLogic;
using Quests;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class QuestObjectiveHUD : ProtectedSingletonBehavior<QuestObjectiveHUD>
    {
        public Image ObjectiveIcon;
        public TextMeshProUGUI HUDText;

        public GameObject Root;

        /// <summary>
        /// Seconds left on the countdown; -1 means no timer, which is what TimerRunning checks for.
        /// </summary>
        private float activeTimer = -1;
        private ComboAction.BaseActionType killObjectiveType;
        private int objectiveCounter = 0;

        public static bool TimerRunning => Instance && (Instance.activeTimer >= 0);

        public static ComboAction.BaseActionType KillObjectiveType
        {
            get => Instance ? Instance.killObjectiveType : ComboAction.BaseActionType.None;
            set
            {
                if (Instance)
                {
                    Instance.killObjectiveType = value;
                }
            }
        }
        public static int ObjectiveCounter
        {
            get => Instance ? Instance.objectiveCounter : 0;
            set
            {
                if (Instance)
                {
                    Instance.objectiveCounter = value;
                }
            }
        }

        private void Update()
        {
            // The clock moves only while its objective is active. A timed completion also pauses
            // during an arena fight or while a secret room instance exists, and a sustained combo
            // counts down only while the combo level plus one reaches QuestData.ComboSustainLevel.
            bool timedCompletion = (QuestController.ActiveQuestObjective == QuestObjectiveData.QuestObjectiveType.TimedCompletion && !GameSession.ArenaInProgress && !SecretRoom.Instance);
            bool timedEvent = (QuestController.ActiveQuestObjective == QuestObjectiveData.QuestObjectiveType.TimedFloorPlateEvent);
            bool sustainCombo = (QuestController.ActiveQuestObjective == QuestObjectiveData.QuestObjectiveType.SustainCombo && ComboIndicator.GetComboLevel() + 1 >= QuestData.ComboSustainLevel);
            if (timedEvent || timedCompletion || sustainCombo)
            {
                activeTimer -= Time.deltaTime;
            }

            UpdateTimerText();

            // At zero, a timed completion ends the quest with false and a sustained combo ends it
            // with true; a floor plate event only stops the clock. Disabling the component stops
            // further Update calls until ActivateTimer runs again.
            if (activeTimer <= 0)
            {
                switch (QuestController.ActiveQuestObjective)
                {
                    case QuestObjectiveData.QuestObjectiveType.TimedCompletion:
                        QuestController.EndQuest(false);
                        break;

                    case QuestObjectiveData.QuestObjectiveType.SustainCombo:
                        QuestController.EndQuest(true);
                        break;
                }

                enabled = false;
            }
        }
        public static void Activate(bool activate)
        {
            if (Instance)
            {
                Instance.DoActivate(activate);
            }
        }
        private void DoActivate(bool activate)
        {
            if (!activate)
            {
                enabled = false;
                ObjectiveCounter = 0;
                activeTimer = -1;
            }

            // Activate(true) only shows the root; the countdown is started separately through
            // ActivateTimer.
            Root.SetActive(activate);
        }
        public static string GetKillText()
        {
            return Instance ? Instance.DoGetKillText() : string.Empty;
        }
        private string DoGetKillText()
        {
            string killText;
            switch (killObjectiveType)
            {
                case ComboAction.BaseActionType.None:
                    killText = string.Empty;
                    break;
                case ComboAction.BaseActionType.Kick:
                    killText = "a kick";
                    break;
                case ComboAction.BaseActionType.Bash:
                    killText = "a bash";
                    break;
                case ComboAction.BaseActionType.Attack:
                    killText = "an attack";
                    break;
                default:
                    killText = string.Empty;
                    break;
            }

            return killText;
        }
        public static void ActivateTimer()
        {
            if (Instance)
            {
                Instance.DoActivateTimer();
            }
        }
        private void DoActivateTimer()
        {
            // The counter must already hold the duration, for example 30 for a 30 second timer.
            // Setting it to -1 afterwards makes it differ from the rounded time, so
            // UpdateTimerText writes the text at once.
            activeTimer = ObjectiveCounter;
            ObjectiveCounter = -1;
            UpdateTimerText();
            enabled = true;
        }

        public static void UpdateObjectiveCounter(int delta)
        {
            if (Instance)
            {
                Instance.DoUpdateObjectiveCounter(delta);
            }
        }
        private void DoUpdateObjectiveCounter(int delta)
        {
            ObjectiveCounter += delta;

            // Only parry objectives react here; for other objectives the counter changes silently.
            // For example, 3 with a delta of -1 shows "2 parries remaining", and reaching 0 ends
            // the quest with true.
            if (QuestController.ActiveQuestObjective == QuestObjectiveData.QuestObjectiveType.Parries)
            {
                if (ObjectiveCounter < 1)
                {
                    QuestController.EndQuest(true);
                }
                else
                {
                    HUDText.text = string.Format("{0} parries remaining", ObjectiveCounter);
                }
            }
        }

        public static void UpdateKillCounter()
        {
            if (Instance)
            {
                Instance.DoUpdateKillCounter();
            }
        }
        private void DoUpdateKillCounter()
        {
            // The counter is not changed here, so callers adjust it first. The text is written
            // even on the final kill, before the quest ends.
            HUDText.text = string.Format("{0} enemies to kill with {1}", ObjectiveCounter, GetKillText());
            if (ObjectiveCounter < 1)
            {
                QuestController.EndQuest(true);
            }
        }

        public static void SetIcon(Sprite sprite)
        {
            if (Instance)
            {
                Instance.ObjectiveIcon.sprite = sprite;
            }
        }

        public static void SetText(string text)
        {
            if (Instance)
            {
                Instance.HUDText.text = text;
            }
        }

        private void UpdateTimerText()
        {
            // Rounds up, so 2.3 seconds left shows as 3. The text is rewritten only when that
            // whole number changes, and the number is kept in the shared counter for the next
            // comparison.
            int seconds = Mathf.CeilToInt(activeTimer);
            if (seconds != ObjectiveCounter)
            {
                HUDText.text = string.Format("{0} seconds remaining", seconds);
            }
            ObjectiveCounter = seconds;
        }
    }
}
