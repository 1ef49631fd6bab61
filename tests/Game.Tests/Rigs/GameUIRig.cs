using System;
using Coffee.UIExtensions;
using Michsky.UI.Dark;
using Tests.Menus;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

/// <summary>
/// The game UI scene as the code asks for it: the gameplay canvas, the main menu (a pause menu)
/// with its options, the progress map (a pause menu), the tooltip, the class select, the save
/// notice, the loading spinner and the portal effects.
/// </summary>
public static class GameUIRig
{
    /// <summary>
    /// GameSession as the level scene holds it, with its post-process volume (the options set it).
    /// </summary>
    public static GameSession Session()
    {
        var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        profile.AddSettings<Grain>();
        profile.AddSettings<PostProcessOutline>();
        return Host.Build("GameSession", go => Host.Add<GameSession>(go, ("postProcessVolume", Host.Add<PostProcessVolume>(go, ("sharedProfile", profile))))).GetComponent<GameSession>();
    }

    /// <summary>
    /// Builds the game UI; dungeonBlocks adds the progress map's dungeon blocks under the parent
    /// it is given. The options use the session's post-process profile.
    /// </summary>
    public static GameUI Build(Action<GameObject> dungeonBlocks = null)
    {
        PostProcessProfile profile = UnityEngine.Object.FindObjectOfType<PostProcessVolume>().sharedProfile;
        GameObject scene = Host.Build("GameUIRoot", null);
        QualityManager options = OptionsTests.BuildOptions(scene.transform, profile, new AudioMixer());
        ClassSelectTests.BuildClassSelect(out _);
        Host.Build("Tooltip", go => Host.Add<TooltipUI>(go, ("TooltipText", MenuRig.Text(go, "Text")), ("RootTransform", MenuRig.Empty(go, "Root").transform)));
        GameObject progressRoot = Host.Build("ProgressUI", go =>
        {
            GameObject canvas = MenuRig.Empty(go, "Canvas");
            GameObject dungeon = MenuRig.Empty(canvas, "Dungeon");
            dungeonBlocks?.Invoke(dungeon);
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
        return Host.Build("GameUI", go =>
        {
            Canvas mainMenu = Host.Child(go, "MainMenu", typeof(Canvas)).GetComponent<Canvas>();
            var panels = Host.Child(go, "MainPanelManager").AddComponent<MainPanelManager>();
            panels.QualityManager = options;
            Host.Add<GameUI>(go,
                ("pauseMenus", new[] { mainMenu.gameObject, progressRoot.GetComponent<ProgressUI>().CanvasRoot }),
                ("gameplayCanvas", Host.Child(go, "Gameplay", typeof(Canvas)).GetComponent<Canvas>()),
                ("mainMenuUI", mainMenu),
                ("mainPanelManager", panels),
                ("saveProgress", Host.Child(go, "SaveProgress")),
                ("levelLoadingIndicator", Host.Child(go, "Spinner")));
            UIParticle Fx(string n) => Host.Child(go, n, typeof(UIParticle)).GetComponent<UIParticle>();
            Host.Add<ScreenFXPlayer>(go, ("bluePortalEffect", Fx("Blue")), ("redPortalEffect", Fx("Red")), ("secretPortalEffect", Fx("Secret")));
        }).GetComponent<GameUI>();
    }

    public static Canvas GameplayCanvas(GameUI gameUI) => Host.Get<Canvas>(gameUI, "gameplayCanvas");

    /// <summary>A progress map block for the key, with its images, indicators and canvas groups.</summary>
    public static ProgressBlock Block(GameObject parent, string name, LevelProgressKey key, Sprite completed = null)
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
}
