/*
 * Drives one selectable class tab in a class-choice screen. Selecting the tab shows its highlights
 * and reports its class through OnSelectAction, and confirming reports it through OnConfirmAction.
 * The tabs coordinate through a static event that each enabled tab subscribes to. When one tab is
 * selected it raises the event, so every other enabled tab clears its sticky highlight and the
 * selected tab turns its own on.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ClassTab : MonoBehaviour
    {
        static event Action<ClassTab> SelectClass = _ => { };

        public TextMeshProUGUI NameText;
        public TextMeshProUGUI NormalRoundsText;
        public TextMeshProUGUI HardRoundsText;
        public Image SelectHighlight;
        public Image SelectStickyHighlight;
        public Image SelectConfirm;
        public GameObject NormalClearIcon;
        public GameObject NormalClearParticles;
        public GameObject HardClearIcon;
        public GameObject HardClearParticles;
        public MortalSelectable MortalSelectable;
        [HideInInspector] public PlayerClassData PlayerClassData;
        public Action<PlayerClassData> OnSelectAction;
        public Action<PlayerClassData> OnConfirmAction;

        /// <summary>
        /// Resets the static event when runtime subsystems register, so handlers left from an
        /// earlier play session are dropped before any tab enables.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void StaticInit()
        {
            SelectClass = _ => { };
        }

        private void OnEnable()
        {
            SelectClass += ShowStickyHighlight;
        }

        private void OnDisable()
        {
            SelectClass -= ShowStickyHighlight;
            SelectStickyHighlight.gameObject.SetActive(false);
            SelectHighlight.gameObject.SetActive(false);
        }

        private void ShowStickyHighlight(ClassTab selectedClassTab)
        {
            SelectStickyHighlight.gameObject.SetActive(selectedClassTab == this);
        }

        public void SetSelectHighlight(bool show)
        {
            // Raised first, so every enabled tab compares itself with this one. This tab's sticky
            // highlight therefore stays on even when show is false; only the plain highlight
            // follows show.
            SelectClass(this);
            SelectHighlight.gameObject.SetActive(show);
            if (show)
            {
                SelectStickyHighlight.gameObject.SetActive(true);
            }
            OnSelectAction?.Invoke(PlayerClassData);
            TooltipUI.SetTooltip(null);
        }

        public void ConfirmChoice()
        {
            // With no confirm handler, confirming does nothing and the confirm mark stays hidden.
            if (OnConfirmAction == null)
            {
                return;
            }
            SelectConfirm.gameObject.SetActive(true);
            OnConfirmAction(PlayerClassData);
        }
    }
}
