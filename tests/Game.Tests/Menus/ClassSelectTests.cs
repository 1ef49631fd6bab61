/*
 * Checks the class select screen. BuildClassSelect assembles a PlayerClassUI with fifteen ClassTab
 * rows, their texts, images and clear markers, the stat tabs, and a HomeScreen group to lock.
 * OpenClassSelect sets the stored experience, builds the screen and activates it. Tests highlight
 * tabs to read the description and stat texts, then confirm them. They check which classes are
 * locked at a given experience, that the callback runs before Global.PlayerClass is set, and what
 * the screen locks.
 */
using System.Linq;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Menus
{
    public class ClassSelectTests : GameTest
    {
        private CanvasGroup lockedGroup;
        private PlayerClassUI ui;

        /// <summary>The class select screen as the game UI holds it, with a pool of fifteen class tabs.</summary>
        public static PlayerClassUI BuildClassSelect(out CanvasGroup lockedGroup)
        {
            // C# forbids capturing an out parameter in a lambda, so the group passes out through
            // this local.
            CanvasGroup locked = null;
            Host.Build("WindowManager", go => go.AddComponent<WindowManager>());
            PlayerClassUI ui = Host.Build("PlayerClassUI", go =>
            {
                GameObject root = MenuRig.Empty(go, "Root");
                GameObject tabs = MenuRig.Empty(root, "Tabs");
                for (int i = 0; i < 15; i++)
                {
                    GameObject row = MenuRig.Button(tabs, "ClassTab" + i).gameObject;
                    ClassTab tab = row.AddComponent<ClassTab>();
                    tab.MortalSelectable = row.GetComponent<MortalSelectable>();
                    foreach (string field in new[] { "NameText", "NormalRoundsText", "HardRoundsText" })
                    {
                        Host.Set(tab, field, MenuRig.Text(row, field));
                    }
                    foreach (string field in new[] { "SelectHighlight", "SelectStickyHighlight", "SelectConfirm" })
                    {
                        Host.Set(tab, field, MenuRig.Image(row, field));
                    }
                    foreach (string field in new[] { "NormalClearIcon", "NormalClearParticles", "HardClearIcon", "HardClearParticles" })
                    {
                        Host.Set(tab, field, MenuRig.Empty(row, field));
                    }
                    // The confirm mark starts hidden; only a confirm shows it.
                    tab.SelectConfirm.gameObject.SetActive(false);
                }
                // Passed as canvasGroupsToLock; the tests read its interactable flag to see the
                // open screen lock it.
                locked = new GameObject("HomeScreen").AddComponent<CanvasGroup>();
                Host.Add<PlayerClassUI>(go,
                    ("canvasGroup", go.AddComponent<CanvasGroup>()),
                    ("canvasGroupsToLock", new[] { locked }),
                    ("rootTransform", root.transform),
                    ("classTabTransform", tabs.transform),
                    ("levelText", MenuRig.Text(go, "Level")),
                    ("descriptionText", MenuRig.Text(go, "Description")),
                    ("essenceText", MenuRig.Text(go, "Essence")),
                    ("difficultyText", MenuRig.Text(go, "Difficulty")),
                    ("healthTab", MenuRig.StatTab(go, "Health")),
                    ("defenseTab", MenuRig.StatTab(go, "Defense")),
                    ("attackTab", MenuRig.StatTab(go, "Attack")),
                    ("luckTab", MenuRig.StatTab(go, "Luck")),
                    ("speedTab", MenuRig.StatTab(go, "Speed")),
                    ("startingWeaponTab", MenuRig.StatTab(go, "Weapon")),
                    ("specialAbilityTab", MenuRig.StatTab(go, "Ability")),
                    ("specialAbilityTooltip", MenuRig.Empty(go, "AbilityTooltip").AddComponent<SpecialAbilityTooltip>()),
                    ("backInputActionReference", InputActionReference.Create(Global.GameInput.FindAction("UI/CloseMenu"))));
            }).GetComponent<PlayerClassUI>();
            lockedGroup = locked;
            return ui;
        }

        private ClassTab[] OpenClassSelect(System.Action onConfirm, int experience = 0)
        {
            GameRig.Global();
            // Experience is set before the screen is built and activated.
            Global.MetaProgressData.TotalExperience = experience;
            Engine.Step();
            ui = BuildClassSelect(out lockedGroup);
            Engine.Step();
            PlayerClassUI.Activate(onConfirm, null, false);
            // Only active rows count: rows beyond the class count stay hidden, as the first test
            // checks against AllPlayerClassData.
            return ui.GetComponentsInChildren<ClassTab>().Where(t => t.gameObject.activeSelf).ToArray();
        }

        /// <summary>
        /// Single throws if no tab, or more than one tab, holds the named class.
        /// </summary>
        private static ClassTab TabOf(ClassTab[] tabs, string name) => tabs.Single(t => t.PlayerClassData.name == name);

        private string Description() => Host.Get<TMPro.TextMeshProUGUI>(ui, "descriptionText").text;

        [Fact]
        public void ClassesAreListedAndConfirmingAnUnlockedOneRunsTheCallbackThenSetsTheClass()
        {
            PlayerClassData classAtConfirm = null;
            ClassTab[] tabs = OpenClassSelect(() => classAtConfirm = Global.PlayerClass);
            Assert.Equal(PlayerClassData.AllPlayerClassData.Length, tabs.Length);
            // Struggler is the class set at experience 0, so its tab carries the sticky highlight.
            Assert.True(TabOf(tabs, "Struggler").SelectStickyHighlight.gameObject.activeSelf);
            Assert.False(lockedGroup.interactable);

            ClassTab mage = TabOf(tabs, "Mage");
            mage.SetSelectHighlight(true);
            Assert.StartsWith("A scholar of forbidden spells.", Description());
            Assert.Equal("80", Host.Get<StatTab>(ui, "healthTab").ValueText.text);
            Assert.Equal("Dualcast", Host.Get<StatTab>(ui, "specialAbilityTab").TitleText.text);
            mage.ConfirmChoice();

            // The callback saw Struggler, so it runs before Global.PlayerClass changes to Mage.
            Assert.Equal("Struggler", classAtConfirm.name);
            Assert.Equal("Mage", Global.PlayerClass.name);
            Assert.True(mage.SelectConfirm.gameObject.activeSelf);
            // After a confirm, the screen's own group stops taking input.
            Assert.False(Host.Get<CanvasGroup>(ui, "canvasGroup").interactable);
            AssertNoExceptions();
        }

        [Fact]
        public void LockedClassShowsWhyAndCannotBeConfirmed()
        {
            int confirmed = 0;
            ClassTab reaper = TabOf(OpenClassSelect(() => confirmed++), "Reaper");

            Assert.Equal(Color.grey, reaper.NameText.color);
            reaper.SetSelectHighlight(true);
            // At experience 0 the Reaper's description shows level 3 in red, then its unlock terms
            // on the next line.
            Assert.Equal("Unlock this class at level <color=red>3</color>\nReach the third level of the soul.", Description());
            reaper.ConfirmChoice();

            Assert.Equal(0, confirmed);
            Assert.Equal("Struggler", Global.PlayerClass.name);
            Assert.False(reaper.SelectConfirm.gameObject.activeSelf);
            AssertNoExceptions();
        }

        /// <summary>At the top level only the classes with terms beyond the level stay locked, each showing them.</summary>
        [Fact]
        public void AllFifteenClassesAreListedAndTheLockedOnesShowWhy()
        {
            // int.MaxValue experience reaches every level, so only classes with other terms stay
            // locked.
            ClassTab[] tabs = OpenClassSelect(null, int.MaxValue);

            Assert.Equal(15, tabs.Select(t => t.PlayerClassData.MyType).Distinct().Count());
            ClassTab[] locked = tabs.Where(t => t.NameText.color == Color.grey).ToArray();
            // The locked names are compared in tab order.
            Assert.Equal(new[] { "Stalker", "Hoarder", "Enigma" }, locked.Select(t => t.PlayerClassData.name));
            foreach (ClassTab tab in locked)
            {
                tab.SetSelectHighlight(true);
                // Each locked description starts with the level in red and a line break, followed
                // by a word character of its terms.
                Assert.Matches(@"^Unlock this class at level <color=red>\d+</color>\n\w", Description());
            }
            AssertNoExceptions();
        }
    }
}
