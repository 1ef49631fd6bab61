/*
 * Checks the main menu's combo list. OpenComboList builds PlayerCombos, the ComboObjectiveHUD with
 * its fields, and a ComboList with one ComboTab row per combo plus one, then opens it. Tab 0 is
 * the shuffle choice and the other tabs show unlocked combos. Confirming a tab stores the choice
 * under ComboTab.SelectedComboTabKey and sets the HUD, and confirming the same tab again clears
 * both. Reopening the list restores the stored choice.
 */
using System.Linq;
using PlayerLogic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class ComboListTests : GameTest
    {
        private GameObject list;

        /// <summary>The player's combo tracker, the combo objective HUD and the main menu's combo list (a pool of tabs), opened.</summary>
        private ComboTab[] OpenComboList()
        {
            GameRig.Global();
            Host.Build("PlayerCombos", go => go.AddComponent<PlayerCombos>());
            Engine.Step();
            MenuRig.Selectables("HomeScreenSelectableGroup");
            Host.Build("ComboObjectiveHUD", go =>
            {
                GameObject root = MenuRig.Empty(go, "Root");
                Host.Add<ComboObjectiveHUD>(go,
                    ("Canvas", go.AddComponent<Canvas>()),
                    ("Root", root),
                    ("ShuffleCombosIndicator", MenuRig.Empty(root, "Shuffle")),
                    ("HUDText", MenuRig.Text(root, "Text")),
                    ("ObjectiveIcon", MenuRig.Image(root, "Icon")),
                    ("CombosExecutedBar", MenuRig.Image(root, "Bar")),
                    ("IconScaleBounce", Host.Child(root, "Bounce", typeof(ScaleBounce)).GetComponent<ScaleBounce>()),
                    ("MoveableRectTransform", Host.Child(root, "Moveable", typeof(RectTransform)).GetComponent<RectTransform>()),
                    ("MoveableRectConstraint", Host.Child(go, "Constraint", typeof(RectTransform)).GetComponent<RectTransform>()),
                    ("MoveUpButtonPrompt", MenuRig.Empty(root, "Up")),
                    ("MoveDownButtonPrompt", MenuRig.Empty(root, "Down")),
                    ("SelectHighlight", MenuRig.Empty(root, "Select")),
                    ("MortalSelectable", MenuRig.Button(root, "Selectable")));
            });
            list = Host.Build("ComboList", go =>
            {
                GameObject tabs = MenuRig.Empty(go, "Tabs");
                // The <= gives Length + 1 rows, one for shuffle and one per combo, so every combo
                // fits even when all are unlocked.
                for (int i = 0; i <= PlayerCombos.AllCombos.Length; i++)
                {
                    GameObject row = Host.Child(tabs, "ComboTab" + i, typeof(Button));
                    ComboTab tab = row.AddComponent<ComboTab>();
                    tab.MySelectable = row.GetComponent<Button>();
                    tab.TooltipParent = MenuRig.Empty(row, "Tooltip");
                    tab.TooltipText = MenuRig.Text(row, "TooltipText");
                    tab.ComboName = MenuRig.Text(row, "Name");
                    tab.ComboIcon = MenuRig.Image(row, "Icon");
                    tab.SelectHighlight = MenuRig.Image(row, "Select");
                    tab.ConfirmHighlight = MenuRig.Image(row, "Confirm");
                }
                Host.Add<ComboListUI>(go, ("comboTabRoot", tabs.transform));
            });
            Engine.Step();
            return ActiveTabs();
        }

        /// <summary>
        /// Rows beyond the shown choices stay inactive, so only active rows form the visible list.
        /// </summary>
        private ComboTab[] ActiveTabs() => list.GetComponentsInChildren<ComboTab>().Where(t => t.gameObject.activeSelf).ToArray();

        private void Reopen()
        {
            // Turning the list off and on runs its disable and enable again as a reopening does,
            // and the step lets it settle.
            list.SetActive(false);
            list.SetActive(true);
            Engine.Step();
        }

        [Fact]
        public void ListShowsShuffleAndTheUnlockedCombosAndStoresTheChosenOneForTheNextOpening()
        {
            ComboTab[] tabs = OpenComboList();
            // A combo counts as unlocked when it has no unlock data or its data reports unlocked;
            // Unity's object test treats a missing reference as false.
            int unlocked = PlayerCombos.AllCombos.Count(c => !c.UnlockData || c.UnlockData.IsUnlocked());
            Assert.Equal(1 + unlocked, tabs.Length);
            // The first row is shuffle and has no combo data.
            Assert.Null(tabs[0].ComboData);
            Assert.Equal(tabs[1].ComboData.name, tabs[1].ComboName.text);

            // tabs[2] exists only when at least two combos are unlocked.
            tabs[2].ConfirmChoice();

            Assert.Equal(tabs[2].ComboData.name, PlayerPrefs.GetString(ComboTab.SelectedComboTabKey));
            Assert.True(ComboObjectiveHUD.MatchesActiveCombo(tabs[2].ComboData));
            Assert.False(ComboObjectiveHUD.ShuffleCombos);
            Assert.True(tabs[2].ConfirmHighlight.gameObject.activeSelf);

            // The HUD is cleared first, so the match after reopening can only come from the stored
            // name.
            ComboObjectiveHUD.Activate(null);
            Reopen();
            Assert.True(ComboObjectiveHUD.MatchesActiveCombo(tabs[2].ComboData));
            AssertNoExceptions();
        }

        [Fact]
        public void ShuffleIsStoredAndConfirmingTheActiveChoiceAgainClearsIt()
        {
            ComboTab[] tabs = OpenComboList();

            tabs[0].ConfirmChoice();
            // Shuffle is stored under the literal name "Shuffle Combos".
            Assert.Equal("Shuffle Combos", PlayerPrefs.GetString(ComboTab.SelectedComboTabKey));
            Assert.True(ComboObjectiveHUD.ShuffleCombos);

            // Confirming the active choice again stores an empty name and turns the HUD off.
            tabs[0].ConfirmChoice();
            Assert.Equal("", PlayerPrefs.GetString(ComboTab.SelectedComboTabKey));
            Assert.False(ComboObjectiveHUD.ShuffleCombos);
            Assert.False(ComboObjectiveHUD.Active);

            tabs[1].ConfirmChoice();
            // The same toggle holds for a combo tab, which also loses its confirm highlight.
            tabs[1].ConfirmChoice();
            Assert.Equal("", PlayerPrefs.GetString(ComboTab.SelectedComboTabKey));
            Assert.False(ComboObjectiveHUD.Active);
            Assert.False(tabs[1].ConfirmHighlight.gameObject.activeSelf);
            AssertNoExceptions();
        }
    }
}
