using System;
using System.Linq;
using Michsky.UI.Dark;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class SaveSlotMenuTests : GameTest
    {
        private SessionSelector selector;
        private CanvasGroup lockedGroup;
        private int continued;
        private int started;

        /// <summary>A saved Mage session in slot 1, then the save-slot list.</summary>
        private SessionTab[] OpenSlots()
        {
            GameRig.Global();
            Engine.Step();
            SessionProgressData saved = Global.AllSessionProgressData[1];
            saved.IsValid = true;
            saved.ClassType = PlayerClassData.PlayerClassType.Mage;
            saved.TimeElapsed = 3725;
            saved.AreasCompleted = 1;
            saved.CurrentRound = 2;
            Global.SaveGameData();

            MenuRig.Selectables("HomeScreenSelectableGroup", "SettingsGameplaySelectableGroup", "ClearDataSelectableGroup");
            var panels = Host.Build("MainPanelManager", go => go.AddComponent<MainPanelManager>()).GetComponent<MainPanelManager>();
            panels.onContinueGame.AddListener(() => continued++);
            panels.onStartNewGame.AddListener(() => started++);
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
                lockedGroup = go.AddComponent<CanvasGroup>();
                Host.Add<SessionSelector>(go,
                    ("root", root),
                    ("sessionTabTemplate", tab),
                    ("mainPanelManager", panels),
                    ("backInputActionReference", InputActionReference.Create(Global.GameInput.FindAction("UI/CloseMenu"))),
                    ("deleteSessionActionReference", InputActionReference.Create(Global.GameInput.FindAction("Player/Use2"))),
                    ("canvasGroupsToLock", new[] { lockedGroup }));
            }).GetComponent<SessionSelector>();
            Engine.Step();

            selector.Activate();
            Engine.Step();
            return selector.GetComponentsInChildren<SessionTab>().Where(t => t.gameObject.activeSelf).ToArray();
        }

        private static string Description(SessionTab tab) => Host.Get<TMPro.TextMeshProUGUI>(tab, "descriptionText").text;

        [Fact]
        public void ListShowsEverySlotAndConfirmingASavedSlotSelectsAndContinuesIt()
        {
            SessionTab[] tabs = OpenSlots();

            Assert.Equal(Global.AllSessionProgressData.Count, tabs.Length);
            Assert.Equal("<color=grey>New Session</color>", Description(tabs[0]));
            Assert.Equal("<color=lightblue>Path of Absolution 2</color>\nMage\nArea B", Description(tabs[1]));
            Assert.Equal("1:02:05", Host.Get<TMPro.TextMeshProUGUI>(tabs[1], "timeText").text);

            tabs[1].Confirm();

            Assert.Equal(1, Global.SessionSaveSlotIndex);
            Assert.Equal(PlayerClassData.PlayerClassType.Mage, Global.PlayerClass.MyType);
            Assert.Equal(1, continued);
            Assert.Equal(0, started);
            Assert.False(lockedGroup.interactable);
            AssertNoExceptions();
        }

        [Fact]
        public void ConfirmingAnEmptySlotStartsANewSessionAndBackClosesTheList()
        {
            SessionTab[] tabs = OpenSlots();

            tabs[2].Confirm();
            Assert.Equal(2, Global.SessionSaveSlotIndex);
            Assert.Equal(1, started);
            Assert.False(selector.enabled);

            selector.Activate();
            InputAction back = Global.GameInput.FindAction("UI/CloseMenu");
            back.Press();
            Engine.Step();
            back.Release();
            Assert.False(Host.Get<GameObject>(selector, "root").activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void HoldingDeleteOnASelectedSavedSlotForASecondClearsIt()
        {
            SessionTab[] tabs = OpenSlots();
            tabs[1].Select(true);
            InputAction delete = Global.GameInput.FindAction("Player/Use2");
            delete.Press();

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
                modal.gameObject.SetActive(false);
                Host.Add<GameDataClear>(go, ("ClearDataModalWindowManager", modal));
            }).GetComponent<GameDataClear>();

            clear.RequestGameDataClear();
            Assert.True(clear.ClearDataModalWindowManager.isOn);
            Assert.Same(SelectableController.Instance.ClearDataSelectableGroup, SelectableController.Instance.LastSelectableGroup);

            clear.ClearGameData();

            Assert.All(Global.AllSessionProgressData, s => Assert.False(s.IsValid));
            Assert.False(clear.ClearDataModalWindowManager.gameObject.activeSelf);
            Assert.Same(SelectableController.Instance.SettingsGameplaySelectableGroup, SelectableController.Instance.LastSelectableGroup);
            AssertNoExceptions();
        }
    }
}
