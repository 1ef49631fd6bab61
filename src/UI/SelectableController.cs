/*
 * Confines keyboard and gamepad navigation to one group of MortalSelectables at a time and
 * remembers the last selected element of each group. SelectableController is a static single
 * instance holding named groups for screens, settings tabs and dropdowns. SetActiveGroup first
 * stores the selection of the outgoing group, then moves focus into the new one, but only while
 * button input is in use. Update watches the input type and, when input switches from the mouse
 * back to buttons, gives focus to the group recorded meanwhile.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace UI
{
    [Serializable]
    public class SelectableGroup
    {
        /// <summary>
        /// Set in the inspector, or at runtime by PopulateGroup or OverrideSelectables.
        /// </summary>
        [SerializeField] private MortalSelectable[] selectables;
        private MortalSelectable lastSelectable;
        
        public MortalSelectable[] Selectables => selectables;
        
        public void PopulateGroup(Transform parent, bool includeInactive = true)
        {
            selectables = parent.GetComponentsInChildren<MortalSelectable>(includeInactive);

            foreach (MortalSelectable selectable in selectables)
            {
                selectable.Awake();
            }
        }
        
        public void OverrideSelectables(MortalSelectable[] mortalSelectables)
        {
            selectables = mortalSelectables;
        }
     
        public void SetActiveGroup()
        {
            if (selectables.Length < 1 || UnityEngine.EventSystems.EventSystem.current == null)
            {
                return;
            }

            // In case nothing has been selected yet
            if (lastSelectable == null)
            {
                lastSelectable = selectables[0];
            }

            // Clearing the selection first makes Select raise a fresh select event even when the
            // target object was already selected.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
            
            lastSelectable.MySelectable.Select();
            lastSelectable.OnSelect(null);
        }
        
        public void ConfineSelectableToGroup()
        {
            // Does nothing without an event system or a current selection; otherwise, if the
            // selected object belongs to no member of this group, focus returns to the group's
            // remembered element.
            if (!UnityEngine.EventSystems.EventSystem.current || !UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject)
            {
                return;
            }

            bool selectableIsInGroup = false;
			
            foreach (MortalSelectable mortalSelectable in selectables)
            {
                if (UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject == mortalSelectable.gameObject)
                {
                    selectableIsInGroup = true;
                    break;
                }
            }
			
            if (!selectableIsInGroup)
            {
                SetActiveGroup();
            }
        }

        public void SetLastActiveSelectable(MortalSelectable overrideSelectable = null)
        {
            // An explicit override wins; otherwise the first member whose IsSelected flag is set
            // is remembered.
            if (overrideSelectable)
            {
                lastSelectable = overrideSelectable;
                return;
            }
            
            foreach (MortalSelectable mortalSelectable in selectables)
            {
                if (mortalSelectable.IsSelected)
                {
                    lastSelectable = mortalSelectable;
                    return;
                }
            }
            
            // Crude safeguard if nothing is selected currently, should just pick first selectable
            SetFirstSelectable();
        }
        
        public void SetFirstSelectable()
        {
            if (selectables.Length == 0)
            {
                return;
            }
            
            lastSelectable = selectables[0];
        }

        public void EnableAllButtons(bool enable)
        {
            foreach (MortalSelectable selectable in selectables)
            {
                // Only members whose Selectable is a Button are toggled; sliders, dropdowns and
                // other Selectables keep their state.
                if (selectable.MySelectable as UnityEngine.UI.Button is { } button)
                {
                    button.interactable = enable;
                }
            }
        }
    }
    
    public class SelectableController : MonoBehaviour 
    {
        [Header("Screens")]
        public SelectableGroup HomeScreenSelectableGroup;
        public SelectableGroup QuitSelectableGroup;
        public SelectableGroup ContinueSelectableGroup;
        public SelectableGroup ClearDataSelectableGroup;
        public SelectableGroup StartGameSelectableGroup;
        
        [Header("Settings Tabs")]
        public SelectableGroup SettingsGameplaySelectableGroup;
        public SelectableGroup SettingsControlsSelectableGroup;
        public SelectableGroup SettingsAudioSelectableGroup;
        public SelectableGroup SettingsVisualsSelectableGroup;
        public SelectableGroup SettingsDisplaySelectableGroup;
        
        [Header("Dropdowns")]
        public SelectableGroup SettingsWindowModeDropdownGroup;
        public SelectableGroup SettingsAntiAliasingDropdownGroup;
        public SelectableGroup SettingsTexturesDropdownGroup;
        public SelectableGroup SettingsTextureFilteringDropdownGroup;
        public SelectableGroup SettingsResolutionDropdownGroup;
        public SelectableGroup SettingsShadowsDropdownGroup;
        public SelectableGroup SettingsVisualPresetsDropdownGroup;
        
        /// <summary>
        /// Latches: it stays true until the mouse is used again, so an input type that is neither a
        /// button type nor the mouse leaves it unchanged.
        /// </summary>
        private bool currentlyUsingButtons;
        private bool wasUsingButtons;
        private static bool UsingButtons => InputManager.CurrentInputType == InputManager.InputType.Gamepad || InputManager.CurrentInputType == InputManager.InputType.Keyboard;
        private static bool UsingMouse => InputManager.CurrentInputType == InputManager.InputType.Mouse;
        
        public static SelectableController Instance { get; private set; }
        public SelectableGroup LastSelectableGroup { get; private set; }
        
        public SelectableGroup ActiveGroup { get; private set; }
        
        private void Awake()
        {
            if (Instance != null)
            {
                // A newer controller replaces the previous one; DestroyImmediate removes the old
                // component, not its GameObject.
                DestroyImmediate(Instance);
            }
            
            Instance = this;
        }
        
        private void OnEnable()
        {
            // Must be set before SetActiveGroup, which first stores the selection of
            // LastSelectableGroup and would fail on a null group when first enabled.
            LastSelectableGroup = HomeScreenSelectableGroup;

            SetActiveGroup(HomeScreenSelectableGroup);
        }

        private void Update()
        {
            if (UsingButtons)
            {
                currentlyUsingButtons = true;
            }
            
            if (UsingMouse)
            {
                currentlyUsingButtons = false;
            }

            // Only a switch from mouse to button input reselects, and only when the group chosen
            // during mouse use differs from the one that last received focus.
            if (currentlyUsingButtons && !wasUsingButtons) 
            {
                if (ActiveGroup != LastSelectableGroup)
                {
                    SetActiveGroup(LastSelectableGroup);
                }
            }
            
            wasUsingButtons = currentlyUsingButtons;
        }

        public static void SetActiveGroup(SelectableGroup selectableGroup)
        {
            // Needs Instance to exist; this runs before the switch so that the outgoing group
            // remembers its selected element for when it becomes active again.
            Instance.LastSelectableGroup.SetLastActiveSelectable();
                
            // While the mouse is in use the group is only recorded as LastSelectableGroup, and
            // Update gives it focus once button input resumes.
            if (Instance.currentlyUsingButtons)
            {
                selectableGroup.SetActiveGroup();
                Instance.ActiveGroup = selectableGroup;
            }

            Instance.LastSelectableGroup = selectableGroup;
        }
    }
}
