/*
 * Shows one session tab per entry in Global.AllSessionProgressData. The player confirms a tab to
 * continue or start a game, or holds an input to delete a valid session. Activate reuses pooled
 * tabs or clones the hidden template, links their vertical navigation and makes them the active
 * selectable group; Deactivate hides the root and unhooks the confirm handlers. The component is
 * enabled only between those two calls, which gates Update and the back action.
 */
using System.Collections.Generic;
using Michsky.UI.Dark;
using SceneLogic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UI
{
    public class SessionSelector : MonoBehaviour
    {
        [SerializeField] private GameObject root;
        [SerializeField] private SessionTab sessionTabTemplate;
        [SerializeField] private MainPanelManager mainPanelManager;
        [SerializeField] private InputActionReference backInputActionReference;
        [SerializeField] private InputActionReference deleteSessionActionReference;
        [SerializeField] private SelectableGroup sessionsSelectableGroup;
        [SerializeField] private CanvasGroup[] canvasGroupsToLock;

        private List<SessionTab> allSessionTabs = new List<SessionTab>();
        private float deleteSessionHoldTime;
        private const float TimeToHold = 1f;

        protected void Awake()
        {
            // Both actions stay enabled, and the back handler stays attached for the component's
            // whole lifetime; OnGoBack checks enabled itself.
            deleteSessionActionReference.action.Enable();
            backInputActionReference.action.Enable();
            backInputActionReference.action.performed += OnGoBack;
            enabled = false;
        }

        protected void OnDestroy()
        {
            backInputActionReference.action.performed -= OnGoBack;
        }

        private void Update()
        {
            sessionsSelectableGroup.ConfineSelectableToGroup();

            bool deleteSessionHeld = InputManager.OnButtonHeld(deleteSessionActionReference);

            // The first tab that is highlighted and holds valid data becomes the delete target.
            SessionTab sessionTabToDelete = null;
            foreach (SessionTab sessionTab in allSessionTabs)
            {
                if (sessionTab.SelectedAndValid)
                {
                    sessionTabToDelete = sessionTab;
                    break;
                }
            }
                        
            // The hold timer grows only while the input is held, no scene fade-in is running and a
            // target exists; any break resets it, so releasing after 0.8 s starts again from zero.
            if (deleteSessionHeld && !SceneTransition.FadingIn && sessionTabToDelete)
            {
                deleteSessionHoldTime += Time.unscaledDeltaTime;
                
                if (deleteSessionHoldTime > TimeToHold)
                {                    
                    sessionTabToDelete.ClearData();
                    deleteSessionHoldTime = 0f;
                    return;
                }
            }
            else
            {
                deleteSessionHoldTime = 0f;
            }
        }

        public void Activate()
        {
            enabled = true;
            root.SetActive(true);

            sessionTabTemplate.gameObject.SetActive(false);
            Transform listParent = sessionTabTemplate.transform.parent;

            // Every pooled tab is hidden first, then the inactive tabs are reused in list order,
            // and new clones are made only once the pool runs out.
            foreach (SessionTab session in allSessionTabs)
            {
                session.gameObject.SetActive(false);
            }
            
            for (int i = 0; i < Global.AllSessionProgressData.Count; ++i)
            {
                SessionTab session = null;

                foreach (SessionTab tab in allSessionTabs)
                {
                    if (!tab.gameObject.activeSelf)
                    {
                        session = tab;
                        break;
                    }
                }
                
                if (!session)
                {
                    session = Instantiate(sessionTabTemplate, listParent);
                    allSessionTabs.Add(session);
                }
                
                session.SetUp(i);
                session.gameObject.SetActive(true);
                // Deactivate removes this subscription from each tab, so Activate and Deactivate
                // must alternate for each confirm to reach OnSessionConfirmed once.
                session.SessionConfirmedEvent += OnSessionConfirmed;
                
                // Reuse walks the pool in order and clones are appended, so allSessionTabs[i - 1]
                // is the tab for index i - 1; for example, tab 1 links down to tab 2 and tab 2
                // links up to tab 1.
                SessionTab previousSession = i > 0 ? allSessionTabs[i - 1] : null;
                
                if (previousSession)
                {
                    Navigation prevSessionNav = previousSession.Selectable.navigation;
                    prevSessionNav.selectOnDown = session.Selectable;
                    previousSession.Selectable.navigation = prevSessionNav;
                    
                    Navigation sessionNav = session.Selectable.navigation;
                    sessionNav.selectOnUp = previousSession.Selectable;
                    session.Selectable.navigation = sessionNav;
                }
            }
            
            // Passing false leaves out inactive children, such as the hidden template and unused
            // pooled tabs.
            sessionsSelectableGroup.PopulateGroup(listParent, false);
            SelectableController.SetActiveGroup(sessionsSelectableGroup);
        }

        public void Deactivate()
        {
            enabled = false;
            root.SetActive(false);
            
            foreach (SessionTab session in allSessionTabs)
            {
                session.SessionConfirmedEvent -= OnSessionConfirmed;
            }
        }

        private void OnSessionConfirmed(int sessionIndex)
        {
            Global.SetSession(sessionIndex);

            // A valid session continues the game and stops the listed canvas groups from taking
            // input; an empty slot closes the selector and starts a new game.
            if (Global.AllSessionProgressData[sessionIndex].IsValid)
            {
                mainPanelManager.ContinueGame();
                
                foreach (CanvasGroup canvasGroup in canvasGroupsToLock)
                {
                    canvasGroup.interactable = false;
                    canvasGroup.blocksRaycasts = false;
                }
            }
            else
            {
                Deactivate();
                mainPanelManager.StartNewGame();
            }
        }

        private void OnGoBack(InputAction.CallbackContext context)
        {
            // Acts only while the selector is open and no scene fade-in is running, and then hands
            // focus back to the home screen group.
            if (context.performed)
            {
                if (!SceneTransition.FadingIn)
                {
                    if (enabled)
                    {
                        Deactivate();
                        
                        if (SelectableController.Instance)
                        {
                            SelectableController.SetActiveGroup(SelectableController.Instance.HomeScreenSelectableGroup);
                        }
                    }
                }
            }
        }
    }
}
