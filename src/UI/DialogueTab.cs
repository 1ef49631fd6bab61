/*
 * Holds one selectable topic tab, loaded with either a dialogue or a quest reward through the
 * matching LoadData overload, which also stores the callback for that kind. ActivateTab(true)
 * lights the tab, invokes the stored callback with the loaded data, and marks the tab as opened.
 * OnDisable clears the loaded data, indicators and highlights so the tab can be reused. It clears
 * the dialogue's JustUnlocked flag only if the tab was opened while shown.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace UI {
public class DialogueTab : MonoBehaviour {
    public TMPro.TextMeshProUGUI TopicText;
    public Image SelectHighlight;
    public Color QuestTextColor;
    public GameObject ActivateHighlight;
    public GameObject QuestRewardIndicator;
    public GameObject NewDialogueIndicator;

    
    public DialogueData DialogueData { get; private set; }
    
    public DialogueOptionData DialogueOptionData { get; private set; }
    public Quests.QuestData QuestData { get; private set; }

    private bool tabWasSelected;

    /// <summary>
    /// No-op defaults let ActivateTab invoke the callbacks without null checks before any LoadData
    /// call.
    /// </summary>
    private Action<DialogueData> selectDialogueCallback = (_) => {};
    private Action<Quests.QuestData> selectQuestDialogueCallback = (_) => {};

    private void OnDisable() {
        SetSelectHighlight(false);
        // Only a dialogue the player actually opened stops counting as newly unlocked. A tab that
        // was merely shown leaves the flag set.
        if (tabWasSelected && DialogueData) {
            DialogueData.JustUnlocked = false;
        }

        tabWasSelected = false;
        DialogueData = null;
        QuestData = null;
        DialogueOptionData = null;
        QuestRewardIndicator.SetActive(false);
        NewDialogueIndicator.SetActive(false);
        ActivateTab(false);
    }

    public void SetSelectHighlight(bool show) {
        SelectHighlight.gameObject.SetActive(show);
    }

    public void ActivateTab(bool show) {
        ActivateHighlight.SetActive(show);
        if (!show) return;

        // If both kinds of data were loaded, the dialogue callback runs and the quest callback is
        // skipped.
        if (DialogueData) {
            selectDialogueCallback(DialogueData);
        } else if (QuestData != null) {
            selectQuestDialogueCallback(QuestData);
        }

        tabWasSelected = true;
    }

    /// <summary>
    /// Quest tabs show the reward's name in the quest color and turn on the reward marker.
    /// </summary>
    public void LoadData(Quests.QuestData questData, Action<Quests.QuestData> callback) {
        TopicText.text = questData.MyReward.name;
        TopicText.color = QuestTextColor;
        QuestData = questData;
        selectQuestDialogueCallback = callback;
        QuestRewardIndicator.SetActive(true);
    }

    public void LoadData(DialogueData d, bool dialogueUnlocked, Action<DialogueData> callback) {
        TopicText.text = d.name;
        // Locked dialogues are grey. A valid dialogue option overrides this with the quest color,
        // whatever the unlock state, and is stored for callers to read.
        TopicText.color = dialogueUnlocked ? Color.white : Color.grey;
        
        if (d.DialogueOptionData.IsValid) {
            TopicText.color = QuestTextColor;
            DialogueOptionData = d.DialogueOptionData;
        }
        
        DialogueData = d;
        selectDialogueCallback = callback;
        NewDialogueIndicator.SetActive(d.JustUnlocked);
    }
}
}
