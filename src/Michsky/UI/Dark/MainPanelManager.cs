using System;
using System.Collections.Generic;
using SceneLogic;
using UI;
using UnityEngine;

namespace Michsky.UI.Dark
{
    /// <summary>
    /// The menu's panels (panel 0 is home; the others are sub-panels opened from it), with the
    /// game's additions: the options, the bindings window and the save-slot list's continue and
    /// new game.
    /// </summary>
    public class MainPanelManager : MonoBehaviour
    {
        [Serializable]
        public class PanelItem
        {
            public string panelName = "My Panel";
            public GameObject panelObject;
        }

        public List<PanelItem> panels = new List<PanelItem>();
        public int currentPanelIndex;

        public QualityManager QualityManager;
        public ModalWindowManager BindingsModalWindow;

        /// <summary>
        /// The save-slot list that class select goes back to when it is closed.
        /// </summary>
        [SerializeField] private SessionSelector sessionSelector;

        private bool navigationDisabled;

        private void Start()
        {
            ShowCurrentPanel();
        }

        public void OpenPanel(string panelName)
        {
            if (navigationDisabled)
            {
                return;
            }

            currentPanelIndex = panels.FindIndex(panel => panel.panelName == panelName);
            ShowCurrentPanel();
        }

        private void ShowCurrentPanel()
        {
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].panelObject != null)
                {
                    panels[i].panelObject.SetActive(i == currentPanelIndex);
                }
            }
        }

        /// <summary>
        /// The menu's path buttons: true takes the Path of Torment, false the Path of Absolution.
        /// Set before the slot list opens; a saved slot brings back its own path when it is chosen.
        /// </summary>
        public void SetHardMode(bool hardMode)
        {
            Global.HardMode = hardMode;
        }

        /// <summary>
        /// The chosen saved session (already set by Global.SetSession) plays on in the graveyard.
        /// </summary>
        public void ContinueGame()
        {
            GraveyardLoadWrapper.Load();
        }

        /// <summary>
        /// Class select opens for the chosen empty slot: confirming a class starts the new session
        /// in the graveyard, closing it goes back to the slot list.
        /// </summary>
        public void StartNewGame()
        {
            PlayerClassUI.Activate(GraveyardLoadWrapper.Load, sessionSelector.Activate, Global.HardMode);
        }

        public void DisableNavigation()
        {
            navigationDisabled = true;
        }
    }
}
