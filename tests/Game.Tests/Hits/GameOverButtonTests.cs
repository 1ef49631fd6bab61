/*
 * Tests the game-over screen's buttons in a full run. GameOver builds Global, the session, quests,
 * the game UI, the player, the scene wrappers, the graveyard and the screen with its tip. It then
 * waits until the level, trial and maw scenes exist, and opens the screen with a fixed set of
 * death stats, as a death or as a victory. Each test presses a button by invoking its onClick and
 * checks the result: class select, the next round and its save, a return to the main menu, overlay
 * screens that hide and restore the death canvas, and the first tip shown.
 */
using Michsky.UI.Dark;
using SceneLogic;
using Tests.Run;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Tests.Hits
{
    public class GameOverButtonTests : GameTest
    {
        private PlayerLogic.Player player;

        /// <summary>
        /// A run in a level: Global, the session, the quests, the game UI, the player, the graveyard
        /// (its start loads the level, trial and maw scenes) and the game-over screen; then the
        /// screen opened as the player's death (or the victory) opens it.
        /// </summary>
        private GameOverUI GameOver(bool victory)
        {
            GameRig.Global();
            GameUIRig.Session();
            Host.Build("QuestController", go => go.AddComponent<Quests.QuestController>());
            GameUIRig.Build();
            player = PlayerRig.Build();
            Boot.Wrapper<MainMenuLoadWrapper>("MainMenu");
            Boot.Wrapper<GraveyardLoadWrapper>("Graveyard");
            RunRig.Graveyard(player, trial: RunRig.TrialContent);
            GameOverUI screen = PlayerRig.GameOver();
            // The screen's tip, shown with its canvas.
            GameObject tip = Host.Child(Host.Get<GameObject>(screen, "canvasRoot"), "Tip", typeof(CanvasGroup));
            // The tip's text and canvas group are wired by field name.
            Host.Add<GameOverTip>(tip, ("TipText", Host.Child(tip, "Text", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()), ("CanvasGroup", tip.GetComponent<CanvasGroup>()));
            // The wait lets the graveyard's start finish loading the level, trial and maw, so the
            // screen opens over a loaded run.
            Assert.True(Host.StepUntil(() => LevelGeneratorLoadWrapper.ContentActive && TrialLoadWrapper.Exists && MawLoadWrapper.Exists));
            Engine.Step();

            // The same stats are used each time; only the victory flag differs, choosing the death
            // or the victory version of the screen.
            GameOverUI.Activate(new DeathStats { KilledBy = "Ghoul", Kills = 3, LevelProgressKey = RunRig.Key("DungeonA2") }, victory);
            Assert.True(Host.StepUntil(() => GameOverUI.Active, 120));
            return screen;
        }

        /// <summary>
        /// GameObject.Find matches an active object by its name, and invoking onClick presses the
        /// button without any input.
        /// </summary>
        private static void Click(string button) => GameObject.Find(button).GetComponent<Button>().onClick.Invoke();

        [Fact]
        public void NewGameAfterADeathOpensTheClassSelect()
        {
            GameOver(false);

            Click("NewGame");

            Assert.True(PlayerClassUI.Activated);
            // Once the class select is open, EndGame can no longer be pressed.
            Assert.False(GameObject.Find("EndGame").GetComponent<Button>().interactable);
            AssertNoExceptions();
        }

        [Fact]
        public void NewGameAfterAVictoryStartsTheNextRoundInTheGraveyard()
        {
            GameOver(true);

            Click("NewGame");

            // After a victory, the round goes from 1 to 2, the completed areas reset to zero, one
            // challenge orb is held, and the new round is already in the saved slot.
            Assert.Equal(2, Global.SessionProgressData.CurrentRound);
            Assert.Equal(0, GameSession.AreasCompleted);
            Assert.Single(PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum);
            Assert.Equal(2, SaveLoadFile.Load().AllSessionProgressData[Global.SessionSaveSlotIndex].CurrentRound);
            Assert.True(Host.StepUntil(() => SceneManager.GetSceneByName("Graveyard").isLoaded, 600));
            AssertNoExceptions();
        }

        [Fact]
        public void EndGameClearsTheRunAndReturnsToTheMainMenu()
        {
            GameOver(false);
            // Set to 7 so that a reset to 0 can be seen.
            Global.SessionProgressData.CurrentOverallLevel = 7;

            Click("EndGame");

            Assert.Equal(0, Global.SessionProgressData.CurrentOverallLevel);
            Assert.True(Host.StepUntil(() => MainMenuLoadWrapper.ContentActive, 600));
            AssertNoExceptions();
        }

        [Fact]
        public void ClearingTheDataDuringARunStartsTheExitToTheMainMenuWithThePanelsHeld()
        {
            GameOver(false);
            var panels = Object.FindObjectOfType<MainPanelManager>();
            // Home sits at index 0 and Settings at index 1.
            panels.panels.Add(new MainPanelManager.PanelItem { panelName = "Home" });
            panels.panels.Add(new MainPanelManager.PanelItem { panelName = "Settings" });
            var clear = Host.Build("GameDataClear", go => Host.Add<GameDataClear>(go, ("ClearDataModalWindowManager", Host.Child(go, "Modal", typeof(ModalWindowManager)).GetComponent<ModalWindowManager>()))).GetComponent<GameDataClear>();
            Global.SessionProgressData.CurrentOverallLevel = 7;

            clear.ClearGameData();
            // Asked to open Settings after the clear, the manager stays on index 0, because its
            // panels are held during the exit.
            panels.OpenPanel("Settings");

            Assert.Equal(0, panels.currentPanelIndex);
            Assert.Equal(0, Global.SessionProgressData.CurrentOverallLevel);
            // The exit to the main menu has begun.
            Assert.True(SceneTransition.FadingIn);
            AssertNoExceptions();
        }

        [Fact]
        public void StatsOpensTheStatsScreenOverTheHiddenScreenAndBackReturns()
        {
            GameOverUI screen = GameOver(false);
            // The stats screen is built after the game-over screen and stepped once so it is
            // ready.
            StatsUI stats = StatsUIRig.Build();
            Engine.Step();
            Canvas deathCanvas = Host.Get<GameObject>(screen, "canvasRoot").GetComponent<Canvas>();
            GameOverSelectableGroup group = screen.GetComponentInChildren<GameOverSelectableGroup>();

            // The stats button is reached through the group's selectable field, not by a name
            // lookup.
            Host.Get<MortalSelectable>(group, "statsSelectable").GetComponent<Button>().onClick.Invoke();
            Assert.True(StatsUI.Active);
            Assert.False(deathCanvas.enabled);
            Assert.Contains($"{PlayerLogic.Player.PlayerStats.HealthTotal}", Host.Get<StatTab>(stats, "health").ValueText.text);

            // CloseMenu is pressed and released with a step after each, so the close is seen as
            // one press.
            Global.GameInput.FindAction("UI/CloseMenu").Press();
            Engine.Step();
            Global.GameInput.FindAction("UI/CloseMenu").Release();
            Engine.Step();
            Assert.False(StatsUI.Active);
            Assert.True(deathCanvas.enabled);
            // Back on the death screen, its buttons can be pressed again.
            Assert.True(GameObject.Find("NewGame").GetComponent<Button>().interactable);
            AssertNoExceptions();
        }

        [Fact]
        public void ProgressOpensTheMapOverTheHiddenScreenAndBackReturns()
        {
            GameOverUI screen = GameOver(false);
            Canvas deathCanvas = Host.Get<GameObject>(screen, "canvasRoot").GetComponent<Canvas>();

            // The Progress button opens the map over the hidden death canvas, much as Stats opens
            // its screen.
            Click("Progress");
            Assert.True(ProgressUI.Active);
            Assert.False(deathCanvas.enabled);

            Global.GameInput.FindAction("UI/CloseMenu").Press();
            Engine.Step();
            Global.GameInput.FindAction("UI/CloseMenu").Release();
            Engine.Step();
            Assert.False(ProgressUI.Active);
            Assert.True(deathCanvas.enabled);
            Assert.True(GameObject.Find("NewGame").GetComponent<Button>().interactable);
            AssertNoExceptions();
        }

        [Fact]
        public void TheScreenShowsAnUnseenTipFirst()
        {
            GameOver(false);

            // The expected tip is the first loaded tip that has a non-empty PlayerPrefs key.
            TextData tip = System.Array.Find(Resources.LoadAll<TextData>("LoadingTips"), t => !string.IsNullOrEmpty(t.PlayerPrefKey));
            Assert.Equal(tip.Text, Object.FindObjectOfType<GameOverTip>().TipText.text);
            // Showing the tip stores its key, which marks it as seen.
            Assert.True(PlayerPrefs.HasKey(tip.PlayerPrefKey));
            AssertNoExceptions();
        }
    }
}
