using Michsky.UI.Dark;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class GameMenuTests : GameTest
    {
        private Canvas gameplayCanvas;
        private Canvas mainMenu;
        private ProgressBlock visitedBlock;
        private ProgressBlock hereBlock;
        private Sprite completedSprite = MenuRig.Sprite("Completed");

        private static LevelProgressKey Key(string name) => Resources.Load<LevelProgressKey>("LevelProgressKeys/" + name);

        private static void Press(string action)
        {
            InputAction input = Global.GameInput.FindAction(action);
            input.Press();
            Engine.Step();
            input.Release();
            Engine.Step();
        }

        private static ProgressBlock Block(GameObject parent, string name, LevelProgressKey key, Sprite completed = null)
        {
            GameObject go = Host.Child(parent, name, typeof(Image));
            ProgressBlock block = go.AddComponent<ProgressBlock>();
            block.LevelProgressKey = key;
            block.MyImage = go.GetComponent<Image>();
            block.VisitedCompletedSprite = completed;
            foreach (string field in new[] { "CurrentLocationParentGameObject", "IndicatorParentGameObject", "TechniqueIndicatorGameObject", "QuestReturnedGameObject", "QuestCompleteGameObject", "QuestFailedGameObject" })
            {
                Host.Set(block, field, MenuRig.Empty(go, field));
            }
            foreach (string field in new[] { "BorderImage", "LocationImage", "BackgroundImage" })
            {
                Host.Set(block, field, MenuRig.Image(go, field));
            }
            block.IndicatorSmall = MenuRig.Image(MenuRig.Empty(go, "Small"), "Icon");
            block.IndicatorLarge = MenuRig.Image(MenuRig.Empty(go, "Large"), "Icon");
            block.CanvasGroup = go.AddComponent<CanvasGroup>();
            block.CanvasGroupUnlocks = MenuRig.Empty(go, "Unlocks").AddComponent<CanvasGroup>();
            return block;
        }

        /// <summary>A run in progress (level A2 of the dungeon, A1 completed) and the game UI: main menu with its options, progress map, tooltip, class select.</summary>
        private void StartRun()
        {
            GameRig.Global();
            Engine.Step();
            var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.AddSettings<Grain>();
            profile.AddSettings<PostProcessOutline>();
            Host.Build("GameSession", go => Host.Add<GameSession>(go, ("postProcessVolume", Host.Add<PostProcessVolume>(go, ("sharedProfile", profile)))));
            GameSession.SetCurrentLevelProgressKey(Key("DungeonA1"));
            GameSession.SetCurrentLevelProgressKey(Key("DungeonA2"));
            Global.SaveLevelProgress("DungeonA1", ProgressBlock.ProgressState.VisitedCompleted);

            GameObject scene = Host.Build("GameUIRoot", null);
            QualityManager options = OptionsTests.BuildOptions(scene.transform, profile, new AudioMixer());
            ClassSelectTests.BuildClassSelect(out _);
            Host.Build("Tooltip", go => Host.Add<TooltipUI>(go, ("TooltipText", MenuRig.Text(go, "Text")), ("RootTransform", MenuRig.Empty(go, "Root").transform)));
            GameObject progressRoot = Host.Build("ProgressUI", go =>
            {
                GameObject canvas = MenuRig.Empty(go, "Canvas");
                GameObject dungeon = MenuRig.Empty(canvas, "Dungeon");
                visitedBlock = Block(dungeon, "DungeonA1", Key("DungeonA1"), completedSprite);
                hereBlock = Block(dungeon, "DungeonA2", Key("DungeonA2"));
                Host.Add<ProgressUI>(go,
                    ("CanvasRoot", canvas),
                    ("DifficultyText", MenuRig.Text(go, "Difficulty")),
                    ("TimeText", MenuRig.Text(go, "Time")),
                    ("mawProgressBlock", Block(go, "Maw", null)),
                    ("trialEndProgressBlock", Block(go, "TrialEnd", null)),
                    ("dungeonProgressBlockParent", dungeon.transform),
                    ("caveProgressBlockParent", MenuRig.Empty(canvas, "Cave").transform),
                    ("forestProgressBlockParent", MenuRig.Empty(canvas, "Forest").transform),
                    ("trialProgressBlockParent", MenuRig.Empty(canvas, "Trial").transform));
                canvas.SetActive(false);
            });
            Host.Build("GameUI", go =>
            {
                gameplayCanvas = Host.Child(go, "Gameplay", typeof(Canvas)).GetComponent<Canvas>();
                mainMenu = Host.Child(go, "MainMenu", typeof(Canvas)).GetComponent<Canvas>();
                var panels = Host.Child(go, "MainPanelManager").AddComponent<MainPanelManager>();
                panels.QualityManager = options;
                Host.Add<GameUI>(go,
                    ("pauseMenus", new[] { mainMenu.gameObject, progressRoot.GetComponent<ProgressUI>().CanvasRoot }),
                    ("gameplayCanvas", gameplayCanvas),
                    ("mainMenuUI", mainMenu),
                    ("mainPanelManager", panels));
            });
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
            Assert.Equal(0.66f, visitedBlock.CanvasGroup.alpha, 3);
            Assert.True(hereBlock.CurrentLocationParentGameObject.activeSelf);
            Assert.False(visitedBlock.CurrentLocationParentGameObject.activeSelf);

            hereBlock.ShowLevelTooltip();
            TooltipUI tooltip = Object.FindObjectOfType<TooltipUI>();
            Assert.True(tooltip.RootTransform.gameObject.activeSelf);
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
            Assert.False(mainMenu.enabled);

            Press("UI/HideUi");
            Assert.True(gameplayCanvas.enabled);
            Assert.True(mainMenu.enabled);
            AssertNoExceptions();
        }
    }
}
