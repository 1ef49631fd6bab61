// Stand-in for Michsky Dark UI (with this game's additions): the main menu's panel manager; keeps the panel index, switches panels, and hands the game-specific actions to events the scene wires.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Michsky.UI.Dark
{
    public class MainPanelManager : MonoBehaviour
    {
        [Serializable]
        public class PanelItem
        {
            public string panelName = "My Panel";
            public GameObject panelObject;
        }

        /// <summary>Panel 0 is the home panel; the others are sub-panels opened from it.</summary>
        public List<PanelItem> panels = new List<PanelItem>();
        public int currentPanelIndex;

        /// <summary>
        /// The scene's Michsky.UI.Dark.QualityManager (a game class the stand-ins cannot name); callers use its Init().
        /// </summary>
        public dynamic QualityManager;

        public ModalWindowManager BindingsModalWindow;

        /// <summary>Raised by ContinueGame: the scene wires the load of the chosen session (the Graveyard load).</summary>
        public UnityEvent onContinueGame = new UnityEvent();

        /// <summary>Raised by StartNewGame: the scene wires the start of a new session.</summary>
        public UnityEvent onStartNewGame = new UnityEvent();

        /// <summary>True once DisableNavigation ran: panels no longer switch.</summary>
        public bool NavigationDisabled { get; private set; }

        private void Start()
        {
            for (int i = 0; i < panels.Count; i++)
            {
                if (panels[i].panelObject != null)
                {
                    panels[i].panelObject.SetActive(i == currentPanelIndex);
                }
            }
        }

        public void ContinueGame()
        {
            onContinueGame.Invoke();
        }

        public void StartNewGame()
        {
            onStartNewGame.Invoke();
        }

        public void DisableNavigation()
        {
            NavigationDisabled = true;
        }
    }
}
