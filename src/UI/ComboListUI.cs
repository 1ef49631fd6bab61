/*
 * Fills a fixed pool of pre-placed combo tabs each time the list is enabled. The first tab handed
 * out serves as the shuffle entry and is followed by one tab per unlocked combo, all chained with
 * up/down navigation. It then rebuilds the left/right links between the home screen buttons, the
 * combo objective HUD and the tabs. If a combo tab reports itself selected, the HUD is told
 * through a deferred call either to show that tab's confirm highlight or to activate its combo. A
 * pooled tab counts as free when its GameObject is inactive and as taken when it is active.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UI
{
    public class ComboListUI : ProtectedSingletonBehavior<ComboListUI>
    {
        [SerializeField] private Transform comboTabRoot;
        /// <summary>
        /// Collected once in ProcessAwake, including inactive children; its length caps how many
        /// tabs can be shown.
        /// </summary>
        private ComboTab[] comboTabPool;
        
        
        protected override void ProcessAwake()
        {
            comboTabPool = comboTabRoot.GetComponentsInChildren<ComboTab>(true);
        }

        private void OnEnable()
        {
            // Every tab is released first, so GetComboTab hands them out from the start of the
            // pool in order.
            DisableAllTabs();

            // Right after the release this is the first pooled tab; it gets no combo data and
            // serves as the shuffle entry.
            var comboShuffleTab = GetComboTab();
            if (comboShuffleTab.IsSelectedTab())
            {
                // The HUD changes run through ComboObjectiveHUD.DoAfterAwake rather than
                // immediately. When the shuffle tab is selected, shuffle mode is switched on if it
                // is off and the tab's confirm highlight is shown.
                ComboObjectiveHUD.DoAfterAwake(() =>
                {
                    if (!ComboObjectiveHUD.ShuffleCombos)
                        ComboObjectiveHUD.ActivateShuffleCombos(true);

                    comboShuffleTab.ConfirmHighlight.gameObject.SetActive(true);
                });
            }
            
            ComboTab selectedComboTab = null;
            
            var lastComboTab = comboShuffleTab;
            foreach (var comboData in PlayerLogic.PlayerCombos.AllCombos)
            {
                // Combos with no unlock data are always listed; combos whose unlock check fails
                // get no tab.
                if (comboData.UnlockData != null && !comboData.UnlockData.IsUnlocked())
                    continue;
                
                // When the pool is exhausted, GetComboTab logs an error and returns null.
                var comboTab = GetComboTab();
                comboTab.SetComboData(comboData);

                // If more than one combo tab reports selected, the last one seen wins.
                if (comboTab.IsSelectedTab())
                {
                    // A second tab is selected, this means we need to set active once were done setting tabs
                    selectedComboTab = comboTab;
                }

                var tabNav = comboTab.MySelectable.navigation;

                // lastComboTab starts as the shuffle tab, so the first combo links up to it,
                // giving a chain such as shuffle, then combo A, then combo B.
                if (lastComboTab)
                {
                    var topNav = lastComboTab.MySelectable.navigation;
                    topNav.selectOnDown = comboTab.MySelectable;
                    tabNav.selectOnUp = lastComboTab.MySelectable;
                    lastComboTab.MySelectable.navigation = topNav;
                }
                
                comboTab.MySelectable.navigation = tabNav;

                lastComboTab = comboTab;
            }
            
            // Runs after every tab is placed, so the selected-tab search sees the final pool
            // contents.
            UpdateMainMenuNavigation();
            
            if (selectedComboTab)
            {
                ComboObjectiveHUD.DoAfterAwake(() =>
                {
                    // If the HUD already shows this combo and shuffle is off, only the highlight
                    // is shown; otherwise the combo is activated on the HUD.
                    if (ComboObjectiveHUD.MatchesActiveCombo(selectedComboTab.ComboData) && !ComboObjectiveHUD.ShuffleCombos)
                        selectedComboTab.ConfirmHighlight.gameObject.SetActive(true);
                    else
                        ComboObjectiveHUD.Activate(selectedComboTab.ComboData);
                });
            }
        }

        /// <summary>
        /// Static entry point that does nothing while no instance exists.
        /// </summary>
        public static void UpdateMainMenuNavigation()
        {
            if (ComboListUI.Instance)
                Instance.DoUpdateMainMenuNavigation();
        }

        private void DoUpdateMainMenuNavigation()
        {
            // May be null; hudNav then starts from a default Navigation.
            Selectable comboHudSelectable = ComboObjectiveHUD.Selectable;
            
            void SetLeftNavigation(ComboTab tab)
            {
                var tabNav = tab.MySelectable.navigation;
                    
                Selectable leftSelectable = SelectableController.Instance.HomeScreenSelectableGroup.Selectables[0].MySelectable;
                // Each tab's left goes to the HUD while it is active, and otherwise to the first
                // home screen button.
                tabNav.selectOnLeft = ComboObjectiveHUD.Active ? comboHudSelectable : leftSelectable;
                    
                tab.MySelectable.navigation = tabNav;
            }
            
            // Current combo objective navigation
            var hudNav = comboHudSelectable ? comboHudSelectable.navigation : new Navigation();
            
            // Defaults to the first pooled tab as the target for right navigation from the home
            // screen.
            ComboTab tabWithNavigationToHUD = comboTabPool[0];
            
            Selectable previousTabSelectable = tabWithNavigationToHUD.MySelectable;
            // If the first tab is selected, the search below is skipped. Otherwise the target
            // becomes the last pooled tab reporting IsSelectedTab, or stays the first tab if none
            // does. The loop visits inactive pooled tabs too.
            bool foundSelectedTab = tabWithNavigationToHUD.IsSelectedTab();
            
            
            // Find the selected tab, link each tab's left to the main menu buttons
            foreach (var comboTab in comboTabPool)
            {
                SetLeftNavigation(comboTab);

                if (foundSelectedTab)
                    continue;
                
                if (comboTab.IsSelectedTab())
                    previousTabSelectable = comboTab.MySelectable;
            }
            
            // Then we link Main Menu buttons to the active combo objective
            var group = SelectableController.Instance.HomeScreenSelectableGroup;
            foreach (var selectable in group.Selectables)
            {
                var nav = selectable.MySelectable.navigation;
                    
                // With the HUD active, the route is home button to HUD to selected tab; otherwise
                // the home buttons go straight to the tab.
                nav.selectOnRight = ComboObjectiveHUD.Active ? comboHudSelectable : previousTabSelectable;
                selectable.MySelectable.navigation = nav;
            }
            
            // Finally, link combo objective and link it to main menu
            if (ComboObjectiveHUD.Active)
            {
                // The HUD's left always returns to the first home screen button, and its right
                // goes on to the chosen tab.
                hudNav.selectOnLeft = SelectableController.Instance.HomeScreenSelectableGroup.Selectables[0].MySelectable;
                hudNav.selectOnRight = previousTabSelectable;
                comboHudSelectable.navigation = hudNav;
            }
        }
        
        private void DisableAllTabs()
        {
            foreach (var comboTab in comboTabPool)
            {
                comboTab.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Returns the first inactive pooled tab after activating it, or logs an error and returns
        /// null when every tab is in use.
        /// </summary>
        private ComboTab GetComboTab()
        {
            foreach (var tab in comboTabPool)
            {
                if (tab.gameObject.activeSelf)
                    continue;

                tab.gameObject.SetActive(true);
                return tab;
            }

            Debug.LogError("Not enough combo tabs!");
            return null;
        }
    }
}
