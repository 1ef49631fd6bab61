/*
 * Transition point between two levels, holding keys for the level ahead and the level behind.
 * UnityEvent trigger callbacks set the session's current level when the player enters. The forward
 * trigger also ends the previous level's quest if it is the active objective, starts the next
 * quest and saves the previous level as completed. The object also registers with InstanceTracker,
 * and handles the test-mode jump event by warping the player.
 */
using Quests;
using UI;
using UnityEngine;

public class LevelTransition : MonoBehaviour
{
    #region Properties
    public LevelProgressKey NextLevelKey { get; set; }
    public LevelProgressKey PreviousLevelKey { get; set; }
    #endregion

    private void Awake()
    {
        InstanceTracker<LevelTransition>.AddInstance(this);
        // Subscribed in Awake and removed in OnDestroy, so destroyed transitions stop receiving
        // the jump event.
        TestModeController.JumpToNextLevelEvent += OnJumpToNextLevel;
    }

    private void OnDestroy()
    {
        InstanceTracker<LevelTransition>.RemoveInstance(this);
        TestModeController.JumpToNextLevelEvent -= OnJumpToNextLevel;
    }

    private void OnJumpToNextLevel()
    {
        void EnableRoomCulling()
        {
            PlayerLogic.Player.ActivateRoomCulling(true, false);
        }

        Room areaRoomParent = transform.GetComponentInParent<Room>(true);
        // Room culling is off during the warp and is turned back on 0.01 seconds later by
        // DelayedActionController, tied to this component.
        PlayerLogic.Player.ActivateRoomCulling(false, false);

        // Warps onto this transition only when the current level is the one it leads out of.
        if (GameSession.CurrentLevelProgressKey == PreviousLevelKey)
        {
            PlayerLogic.PlayerMovementController.Warp(transform.position);

            if (areaRoomParent) areaRoomParent.gameObject.SetActive(true);
        }
        else if (GameSession.CurrentLevelProgressKey.FinalAreaLevel)
        {
            // On an area's final level the player goes instead to the first ArenaTrigger found, if
            // one exists.
            ArenaTrigger tracker = FindFirstObjectByType<ArenaTrigger>();

            if (tracker)
            {
                PlayerLogic.PlayerMovementController.Warp(tracker.transform.position);
            }

            if (areaRoomParent) areaRoomParent.gameObject.SetActive(true);
        }

        DelayedActionController.StartAction(EnableRoomCulling, 0.01f, this);
    }

    #region UnityEvent methods
    public void UnityEvent_NextLevelTrigger(Collider other)
    {
        // Entries by anything that has no Player in its parents are ignored.
        if (!other.GetComponentInParent<PlayerLogic.Player>()) return;

        GameSession.SetCurrentLevelProgressKey(NextLevelKey, true);

        QuestData previousQuest = QuestController.GetQuestForLevel(PreviousLevelKey);
        // Falls back to None when the previous level has no quest, so the quest then ends only if
        // the active objective is also None.
        var objectiveToEnd = previousQuest?.MyObjectiveType ?? QuestObjectiveData.QuestObjectiveType.None;

        if(QuestController.ActiveQuestObjective == objectiveToEnd)
        {
            QuestController.EndLevelQuest();
        }

        QuestController.ActivateQuest(NextLevelKey);
        // Progress is stored under the previous key's asset name.
        Global.SaveLevelProgress(PreviousLevelKey.name, ProgressBlock.ProgressState.VisitedCompleted);
    }

    public void UnityEvent_PreviousLevelTrigger(Collider other)
    {
        if (!other.GetComponentInParent<PlayerLogic.Player>()) return;

        GameSession.SetCurrentLevelProgressKey(PreviousLevelKey, true);
    }
    #endregion
}
