/*
 * Drives the in-run menus through their real input actions and checks what each key does to the
 * canvases, the pause state and the time scale. Every test calls StartRun first. It boots the
 * global objects and the session before it builds the UI, and it fills the canvas and
 * progress-block fields that the assertions read. Press sends a full press and release through one
 * named action and steps the engine after each half, so handlers see both edges. Each test ends by
 * asserting that nothing threw.
 */
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Menus
{
    public class GameMenuTests : GameTest
    {
        private Canvas gameplayCanvas;
        private Canvas mainMenu;
        private ProgressBlock visitedBlock;
        private ProgressBlock hereBlock;
        /// <summary>
        /// This sprite is given only to the completed block, so the progress test can check by
        /// reference that the map applied it.
        /// </summary>
        private Sprite completedSprite = MenuRig.Sprite("Completed");

        /// <summary>
        /// Loads a progress key asset from the LevelProgressKeys resource folder, so the session
        /// and the blocks are handed the same key for a given name.
        /// </summary>
        private static LevelProgressKey Key(string name) => Resources.Load<LevelProgressKey>("LevelProgressKeys/" + name);

        private static void Press(string action)
        {
            InputAction input = Global.GameInput.FindAction(action);
            input.Press();
            // The step between press and release lets the performed handlers run while the action
            // is held; the second step settles the release.
            Engine.Step();
            input.Release();
            Engine.Step();
        }

        /// <summary>A run in progress (level A2 of the dungeon, A1 completed) and the game UI: main menu with its options, progress map, tooltip, class select.</summary>
        private void StartRun()
        {
            GameRig.Global();
            Engine.Step();
            GameUIRig.Session();
            GameSession.SetCurrentLevelProgressKey(Key("DungeonA1"));
            // Setting A1 and then A2 leaves A2 as the current level, so the A2 block is the one
            // marked as the player's location.
            GameSession.SetCurrentLevelProgressKey(Key("DungeonA2"));
            // A1 is stored as completed before the UI is built, so its block starts in the
            // completed state.
            Global.SaveLevelProgress("DungeonA1", ProgressBlock.ProgressState.VisitedCompleted);

            GameUI gameUI = GameUIRig.Build(dungeon =>
            {
                visitedBlock = GameUIRig.Block(dungeon, "DungeonA1", Key("DungeonA1"), completedSprite);
                hereBlock = GameUIRig.Block(dungeon, "DungeonA2", Key("DungeonA2"));
            });
            gameplayCanvas = GameUIRig.GameplayCanvas(gameUI);
            mainMenu = GameUI.MainMenuUI;
            // Two frames let the new UI finish starting up before any test presses a key or
            // asserts.
            Engine.Run(2);
        }

        [Fact]
        public void MainMenuKeyPausesTheRunAndAgainResumesIt()
        {
            StartRun();
            Assert.False(mainMenu.gameObject.activeSelf);
            Assert.Equal(ShadowQuality.All, QualitySettings.shadows);

            Press("UI/MainMenu");
            Assert.True(mainMenu.gameObject.activeSelf);
            Assert.False(gameplayCanvas.enabled);
            Assert.True(GameSession.GamePaused);
            // Pausing freezes time at 0; the second press of the same key restores 1.
            Assert.Equal(0f, Time.timeScale);

            Press("UI/MainMenu");
            Assert.False(mainMenu.gameObject.activeSelf);
            Assert.True(gameplayCanvas.enabled);
            Assert.False(GameSession.GamePaused);
            Assert.Equal(1f, Time.timeScale);
            AssertNoExceptions();
        }

        [Fact]
        public void CloseMenuClosesAnOverrideWindowFirstThenThePauseMenu()
        {
            StartRun();
            Press("UI/MainMenu");
            int closed = 0;
            // Opens class select over the pause menu with a counter as its close callback. The
            // first CloseMenu must reach this window (closed becomes 1) and leave the pause menu
            // up.
            PlayerClassUI.Activate(null, () => closed++, false);

            Press("UI/CloseMenu");
            Assert.False(PlayerClassUI.Activated);
            Assert.Equal(1, closed);
            Assert.True(mainMenu.gameObject.activeSelf);

            Press("UI/CloseMenu");
            Assert.False(mainMenu.gameObject.activeSelf);
            Assert.True(gameplayCanvas.enabled);
            AssertNoExceptions();
        }

        [Fact]
        public void ProgressKeyShowsTheMapWithEachBlockMarkedAndItsTooltips()
        {
            StartRun();

            Press("UI/ProgressScreen");
            Assert.True(ProgressUI.Active);
            Assert.True(GameSession.GamePaused);
            Assert.Same(completedSprite, visitedBlock.MyImage.sprite);
            // A completed block is drawn dimmed, at alpha 0.66 to three decimals.
            Assert.Equal(0.66f, visitedBlock.CanvasGroup.alpha, 3);
            // Only A2, the current level, shows the location marker.
            Assert.True(hereBlock.CurrentLocationParentGameObject.activeSelf);
            Assert.False(visitedBlock.CurrentLocationParentGameObject.activeSelf);

            hereBlock.ShowLevelTooltip();
            TooltipUI tooltip = Object.FindObjectOfType<TooltipUI>();
            Assert.True(tooltip.RootTransform.gameObject.activeSelf);
            // A2 is current but has no saved progress, so its tooltip says it has not been
            // visited.
            Assert.Equal("You have not visited this level yet.", tooltip.TooltipText.text);
            visitedBlock.ShowLevelTooltip();
            Assert.Equal("You have completed this level.", tooltip.TooltipText.text);
            hereBlock.HideTooltip();
            Assert.False(tooltip.RootTransform.gameObject.activeSelf);

            Press("UI/ProgressScreen");
            Assert.False(ProgressUI.Active);
            Assert.True(gameplayCanvas.enabled);
            AssertNoExceptions();
        }

        [Fact]
        public void HideUiKeyHidesTheHudUntilPressedAgain()
        {
            StartRun();

            Press("UI/HideUi");
            Assert.False(gameplayCanvas.enabled);
            // Hiding the UI disables the main menu canvas as well, not only the HUD.
            Assert.False(mainMenu.enabled);

            Press("UI/HideUi");
            Assert.True(gameplayCanvas.enabled);
            Assert.True(mainMenu.enabled);
            AssertNoExceptions();
        }
    }
}
