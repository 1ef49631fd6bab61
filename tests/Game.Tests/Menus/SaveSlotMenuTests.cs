/*
 * Exercises the save-slot menu from the main menu scene: the slot list, loading a saved session
 * into the graveyard, starting a new session through class select, deleting a slot by holding a
 * key and clearing all game data. OpenSlots boots the registered scenes to the main menu and saves
 * a Mage session into slot 1. It then builds the selectable groups, the panel manager, the session
 * selector with its tab template and class select, opens the list and returns only the active
 * tabs. Tests that enter the graveyard step until its content is active and it is the active
 * scene.
 */
using System;
using System.Linq;
using Michsky.UI.Dark;
using Steamworks;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class SaveSlotMenuTests : GameTest
    {
        private SessionSelector selector;
        private MainPanelManager panels;
        private PlayerClassUI classSelect;
        private CanvasGroup lockedGroup;

        /// <summary>
        /// The start's boot to the main menu, whose scene holds the panel manager, the save-slot
        /// list (with a saved Mage session in slot 1, on the given path) and class select; the
        /// graveyard scene holds the session. Then the list is opened.
        /// </summary>
        private SessionTab[] OpenSlots(bool tormentSave = false)
        {
            Boot.RegisterScenes();
            // The graveyard wrapper gets a GameSession child, whose area count the tests read
            // after entering.
            Boot.Wrapper<SceneLogic.GraveyardLoadWrapper>("Graveyard", go => Host.Child(go, "GameSession", typeof(GameSession)));
            Boot.FirstScene();
            Assert.True(Host.StepUntil(() => SceneLogic.MainMenuLoadWrapper.ContentActive));
            SessionProgressData saved = Global.AllSessionProgressData[1];
            // Slot 1 becomes a valid Mage save of 3725 seconds with one area completed and round
            // 2; tormentSave chooses its path.
            saved.IsValid = true;
            saved.ClassType = PlayerClassData.PlayerClassType.Mage;
            saved.HardMode = tormentSave;
            saved.TimeElapsed = 3725;
            saved.AreasCompleted = 1;
            saved.CurrentRound = 2;
            // The save is written before the list is built and opened.
            Global.SaveGameData();

            MenuRig.Selectables("HomeScreenSelectableGroup", "SettingsGameplaySelectableGroup", "ClearDataSelectableGroup");
            panels = Host.Build("MainPanelManager", go => go.AddComponent<MainPanelManager>()).GetComponent<MainPanelManager>();
            selector = Host.Build("SessionSelector", go =>
            {
                GameObject root = MenuRig.Empty(go, "Root");
                GameObject template = MenuRig.Empty(MenuRig.Empty(root, "List"), "SessionTab");
                template.AddComponent<Button>();
                template.AddComponent<MortalSelectable>();
                SessionTab tab = Host.Add<SessionTab>(template,
                    ("selectable", template.GetComponent<Button>()),
                    ("selectHighlight", MenuRig.Empty(template, "Select")),
                    ("confirmHighlight", MenuRig.Empty(template, "Confirm")),
                    ("deleteSessionButtonPrompt", MenuRig.Empty(template, "DeletePrompt")),
                    ("iconImage", MenuRig.Image(template, "Icon")),
                    ("timeText", MenuRig.Text(template, "Time")),
                    ("descriptionText", MenuRig.Text(template, "Description")),
                    ("clearSessionAudioSource", template.AddComponent<AudioSource>()));
                // This canvas group is the one the selector locks; confirming a saved slot makes
                // it non-interactable.
                lockedGroup = go.AddComponent<CanvasGroup>();
                Host.Add<SessionSelector>(go,
                    ("root", root),
                    ("sessionTabTemplate", tab),
                    ("mainPanelManager", panels),
                    ("backInputActionReference", InputActionReference.Create(Global.GameInput.FindAction("UI/CloseMenu"))),
                    ("deleteSessionActionReference", InputActionReference.Create(Global.GameInput.FindAction("Player/Use2"))),
                    ("canvasGroupsToLock", new[] { lockedGroup }));
            }).GetComponent<SessionSelector>();
            // Set once both objects exist, because the panel manager and the selector reference
            // each other.
            Host.Set(panels, "sessionSelector", selector);
            // Class select is built by ClassSelectTests; its out value is not needed here.
            classSelect = ClassSelectTests.BuildClassSelect(out _);
            Engine.Step();

            selector.Activate();
            Engine.Step();
            // Only the active tabs are returned, so the count matches the save slots.
            return selector.GetComponentsInChildren<SessionTab>().Where(t => t.gameObject.activeSelf).ToArray();
        }

        private static string Description(SessionTab tab) => Host.Get<TMPro.TextMeshProUGUI>(tab, "descriptionText").text;

        private static bool GraveyardEntered() => SceneLogic.GraveyardLoadWrapper.ContentActive && SceneManager.GetActiveScene().name == "Graveyard";

        [Fact]
        public void ListShowsEverySlotAndConfirmingASavedTormentSlotPlaysItOnInTheGraveyardOnItsPath()
        {
            SessionTab[] tabs = OpenSlots(true);

            Assert.Equal(Global.AllSessionProgressData.Count, tabs.Length);
            // The empty slot 0 is shown as a grey New Session.
            Assert.Equal("<color=grey>New Session</color>", Description(tabs[0]));
            // The torment save shows the path in its colour with round 2, then the class, then
            // Area B for one completed area.
            Assert.Equal("<color=#FF7255>Path of Torment 2</color>\nMage\nArea B", Description(tabs[1]));
            // 3725 seconds is 1 h 2 min 5 s, shown as 1:02:05.
            Assert.Equal("1:02:05", Host.Get<TMPro.TextMeshProUGUI>(tabs[1], "timeText").text);

            tabs[1].Confirm();
            // Confirming locks the listed canvas group straight away, before the graveyard loads.
            Assert.False(lockedGroup.interactable);
            Assert.True(Host.StepUntil(GraveyardEntered));
            Engine.Step();

            Assert.Equal(1, Global.SessionSaveSlotIndex);
            Assert.Equal(PlayerClassData.PlayerClassType.Mage, Global.PlayerClass.MyType);
            Assert.Equal(1, GameSession.AreasCompleted);
            Assert.True(Global.HardMode);
            // A level completed on this path counts toward the Torment records.
            Host.Build("AchievementController", go => Host.Add<AchievementController>(go, ("LevelCompletionKeys", new[] { Global.GetLevelProgressKeyByName("DungeonA2") })));
            Engine.Step();
            Global.SaveLevelProgress("DungeonA2", UI.ProgressBlock.ProgressState.VisitedCompleted);
            // With hard mode on, completing DungeonA2 is expected to unlock its _Hard achievement.
            SteamUserStats.GetAchievement("DungeonA2_Hard", out bool hard);
            Assert.True(hard);
            Assert.True(LevelProgressData.CompletedLevel(Global.GetLevelProgressKeyByName("DungeonA2")));
            Global.HardMode = false;
            // Completion is tracked per path: with hard mode off, the torment completion no longer
            // counts.
            Assert.False(LevelProgressData.CompletedLevel(Global.GetLevelProgressKeyByName("DungeonA2")));
            AssertNoExceptions();
        }

        [Fact]
        public void ConfirmingAnEmptySlotOpensClassSelectWhoseClassStartsANewSessionOnTheChosenPath()
        {
            SessionTab[] tabs = OpenSlots();
            // Torment is chosen on the panel before the empty slot 2 is confirmed.
            panels.SetHardMode(true);

            tabs[2].Confirm();
            Assert.Equal(2, Global.SessionSaveSlotIndex);
            // While class select is open the list's selector is disabled.
            Assert.False(selector.enabled);
            Assert.True(PlayerClassUI.Activated);
            Assert.Equal("<color=#FF7255>Path of Torment", Host.Get<TMPro.TextMeshProUGUI>(classSelect, "difficultyText").text);

            // Closing class select goes back to the slot list.
            InputAction back = Global.GameInput.FindAction("UI/CloseMenu");
            back.Press();
            Engine.Step();
            back.Release();
            Assert.False(PlayerClassUI.Activated);
            Assert.True(selector.enabled);
            // Back from the list closes it, and the keys move the home screen again.
            back.Press();
            Engine.Step();
            back.Release();
            Assert.False(Host.Get<GameObject>(selector, "root").activeSelf);
            Assert.Same(SelectableController.Instance.HomeScreenSelectableGroup, SelectableController.Instance.ActiveGroup);

            selector.Activate();
            tabs[2].Confirm();
            // Picking the Mage tab in class select starts the run.
            classSelect.GetComponentsInChildren<ClassTab>().Single(t => t.PlayerClassData.name == "Mage").ConfirmChoice();
            Assert.True(Host.StepUntil(GraveyardEntered));
            Engine.Step();

            Assert.Equal("Mage", Global.PlayerClass.name);
            // A new session leaves the slot's stored progress invalid with no areas completed,
            // while hard mode carries over from the panel.
            Assert.False(Global.SessionProgressData.IsValid);
            Assert.Equal(0, GameSession.AreasCompleted);
            Assert.True(Global.HardMode);
            // Hard mode is reset so it does not stay on once the test ends.
            Global.HardMode = false;
            AssertNoExceptions();
        }

        [Fact]
        public void HoldingDeleteOnASelectedSavedSlotForASecondClearsIt()
        {
            SessionTab[] tabs = OpenSlots();
            // The tab must be selected for the delete action to apply to it.
            tabs[1].Select(true);
            InputAction delete = Global.GameInput.FindAction("Player/Use2");
            delete.Press();

            // After 0.6 s of holding, the save is still there; the next 0.6 s passes the
            // one-second hold and clears it.
            Engine.Run(30, 0.02f);
            Assert.True(Global.AllSessionProgressData[1].IsValid);
            Engine.Run(30, 0.02f);

            Assert.False(Global.AllSessionProgressData[1].IsValid);
            Assert.Equal("<color=grey>New Session</color>", Description(tabs[1]));
            Assert.False(Host.Get<GameObject>(tabs[1], "deleteSessionButtonPrompt").activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void ClearGameDataFromTheMenuEmptiesEverySlotThroughItsModalWindow()
        {
            OpenSlots();
            var clear = Host.Build("GameDataClear", go =>
            {
                var modal = Host.Add<ModalWindowManager>(MenuRig.Empty(go, "Modal"), ("MessageText", MenuRig.Text(go, "Message")));
                // The modal starts hidden; RequestGameDataClear opens it.
                modal.gameObject.SetActive(false);
                Host.Add<GameDataClear>(go, ("ClearDataModalWindowManager", modal));
            }).GetComponent<GameDataClear>();

            clear.RequestGameDataClear();
            Assert.True(clear.ClearDataModalWindowManager.isOn);
            // Opening the request moves the remembered group to clear-data; confirming moves it
            // back to the gameplay settings group.
            Assert.Same(SelectableController.Instance.ClearDataSelectableGroup, SelectableController.Instance.LastSelectableGroup);

            clear.ClearGameData();

            Assert.All(Global.AllSessionProgressData, s => Assert.False(s.IsValid));
            Assert.False(clear.ClearDataModalWindowManager.gameObject.activeSelf);
            Assert.Same(SelectableController.Instance.SettingsGameplaySelectableGroup, SelectableController.Instance.LastSelectableGroup);
            AssertNoExceptions();
        }
    }
}
