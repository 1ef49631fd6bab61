/*
 * Checks that menu focus follows the active selectable group only once keyboard or gamepad input
 * is in use. Activating a group on its own selects nothing. A keyboard press through UI/Skip then
 * selects the active group's first entry, and after that a change of group moves the selection at
 * once.
 */
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests.Menus
{
    public class SelectableFocusTests : GameTest
    {
        [Fact]
        public void FocusMovesToTheActiveGroupOnlyWhileKeysOrAGamepadAreInUse()
        {
            GameRig.Global();
            Engine.Step();
            SelectableController controller = MenuRig.Selectables("HomeScreenSelectableGroup", "SettingsGameplaySelectableGroup");
            GameObject home = controller.HomeScreenSelectableGroup.Selectables[0].gameObject;
            GameObject settings = controller.SettingsGameplaySelectableGroup.Selectables[0].gameObject;
            Engine.Step();

            SelectableController.SetActiveGroup(controller.SettingsGameplaySelectableGroup);
            // With no key or gamepad used yet, activating a group leaves nothing selected.
            Assert.Null(EventSystem.current.currentSelectedGameObject);

            Global.GameInput.FindAction("UI/Skip").Press("<Keyboard>/enter");
            Engine.Step();
            Assert.Same(settings, EventSystem.current.currentSelectedGameObject);
            Assert.True(settings.GetComponent<MortalSelectable>().IsSelected);

            SelectableController.SetActiveGroup(controller.HomeScreenSelectableGroup);
            // Once keys are in use, switching groups selects the new group's first entry
            // immediately.
            Assert.Same(home, EventSystem.current.currentSelectedGameObject);
            Assert.Same(controller.HomeScreenSelectableGroup, controller.ActiveGroup);
            AssertNoExceptions();
        }
    }
}
