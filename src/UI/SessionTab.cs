/*
 * Represents one save slot in the session list. It shows the class icon, the play time and a
 * description read from Global.AllSessionProgressData at its index, or an empty "New Session"
 * look. SessionSelector calls SetUp with an index; Select toggles the highlight and the delete
 * prompt, Confirm raises SessionConfirmedEvent with the index, and ClearData wipes the slot and
 * redraws it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SessionTab : MonoBehaviour
    {
        public Selectable Selectable => selectable;
        
        /// <summary>
        /// Selection is read from the highlight object, so this is true only after Select(true) and
        /// while the tab is shown.
        /// </summary>
        public bool SelectedAndValid => selectHighlight.gameObject.activeInHierarchy && MySessionProgressData?.IsValid == true;
        
        [SerializeField] private Selectable selectable;
        [SerializeField] private GameObject selectHighlight;
        [SerializeField] private GameObject confirmHighlight;
        [SerializeField] private GameObject deleteSessionButtonPrompt;
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI timeText;
        [SerializeField] private TextMeshProUGUI descriptionText;
        [SerializeField] private Sprite emptySlotSprite;
        [SerializeField] private AudioSource clearSessionAudioSource;

        /// <summary>
        /// Starts with an empty handler, so Invoke works even with no subscribers.
        /// </summary>
        public event Action<int> SessionConfirmedEvent = _ => { };
        
        private int mySessionIndex;
        
        private void OnDisable()
        {
            // Clearing the highlight on disable keeps hidden tabs from being picked as delete
            // targets.
            Select(false);
        }

        /// <summary>
        /// Read from the global list on every access, so the tab follows the current data at its
        /// index.
        /// </summary>
        private SessionProgressData MySessionProgressData => Global.AllSessionProgressData[mySessionIndex];
        
        public void SetUp(int sessionIndex)
        {
            mySessionIndex = sessionIndex;

            if (!MySessionProgressData.IsValid)
            {
                iconImage.sprite = emptySlotSprite;
                timeText.text = string.Empty;
                descriptionText.text = "<color=grey>New Session</color>";
                return;
            }

            // If no class data matches, the icon keeps its previous sprite.
            foreach (PlayerClassData data in Global.AllPlayerClassData)
            {
                if (MySessionProgressData.ClassType == data.MyType)
                {
                    iconImage.sprite = data.SpecialAbility.Icon;
                    break;
                }
            }
            
            timeText.text = GameOverUI.GetFormattedTimeString(TimeSpan.FromSeconds(MySessionProgressData.TimeElapsed));

            LevelProgressKey.AreaLetterType areaNumber = (LevelProgressKey.AreaLetterType)MySessionProgressData.AreasCompleted;
            // Letters up to C read as "Area" plus the letter, D reads "Maw of Sin", and anything
            // later reads "Final Trial".
            string areaLocation = areaNumber <= LevelProgressKey.AreaLetterType.C ? $"Area {areaNumber}" : areaNumber == LevelProgressKey.AreaLetterType.D ? "Maw of Sin" : "Final Trial";
            
            // Round 1 adds nothing, while round 2 appends " 2".
            string roundNumber = MySessionProgressData.CurrentRound < 2 ? string.Empty : $" {MySessionProgressData.CurrentRound}";

            string pathName = MySessionProgressData.HardMode ? "<color=#FF7255>Path of Torment" : "<color=lightblue>Path of Absolution";
            
            descriptionText.text = $"{pathName}{roundNumber}</color>\n{MySessionProgressData.ClassType}\n{areaLocation}";
        }

        public void Select(bool select)
        {
            selectHighlight.SetActive(select);
            // Evaluated after the highlight changes, so the prompt appears only on a selected tab
            // with valid data.
            deleteSessionButtonPrompt.SetActive(SelectedAndValid);
        }
        
        public void Confirm()
        {
            if (MySessionProgressData.IsValid)
            {
                selectHighlight.SetActive(false);
                confirmHighlight.SetActive(true);
            }
            
            SessionConfirmedEvent.Invoke(mySessionIndex);
        }
        
        public void ClearData()
        {
            Global.ClearSessionProgressData(mySessionIndex, true);
            
            SetUp(mySessionIndex);
            
            deleteSessionButtonPrompt.SetActive(false);
            clearSessionAudioSource.Play();
        }
    }
}
