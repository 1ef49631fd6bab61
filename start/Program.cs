using System;
using System.IO;
using SceneLogic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: does the engine's part for the game's first scene, plays frames until the main
/// menu is up, and prints what the game did.
/// </summary>
internal static class Program
{
    private static void Main()
    {
        Host.Begin();
        bool earlierSave = Directory.GetFiles(Application.persistentDataPath, "*.sav").Length > 0;
        Boot.RegisterScenes();
        Boot.FirstScene();

        bool menuUp = Host.StepUntil(() => MainMenuLoadWrapper.ContentActive);

        Console.WriteLine();
        Console.WriteLine("Save file folder: " + Application.persistentDataPath + (earlierSave ? " (an earlier save was loaded)" : " (no earlier save: a new one was written)"));
        Console.WriteLine("Save slot: " + Global.SessionSaveSlotIndex + (Global.SessionProgressData.IsValid ? " (a saved session)" : " (empty)"));
        Console.WriteLine("Class: " + Global.PlayerClass.name);
        Console.WriteLine("Scene reached: " + SceneManager.GetActiveScene().name + (menuUp ? ", main menu up" : ", main menu not up"));
        Console.WriteLine("Frames played: " + Time.frameCount);
        Environment.ExitCode = menuUp && Debug.Exceptions.Count == 0 ? 0 : 1;
    }
}

/// <summary>
/// What the game's scenes hold, as far as the code asks for it: the first scene's singletons and
/// Global, and for each scene the game loads its load wrapper, its scene root and a blank content
/// placeholder (the scenes' content is not written).
/// </summary>
public static class Boot
{
    public static void RegisterScenes()
    {
        Wrapper<MainMenuLoadWrapper>("MainMenu");
        Wrapper<GraveyardLoadWrapper>("Graveyard");
        Wrapper<LevelGeneratorLoadWrapper>("LevelGenerator");
        Wrapper<TrialLoadWrapper>("TrialOfResolve");
        Wrapper<MawLoadWrapper>("MawOfSin");
    }

    public static void Wrapper<T>(string sceneName, Action<GameObject> content = null) where T : Component
    {
        Engine.RegisterScene(sceneName, scene =>
        {
            GameObject sceneRoot = Host.Build(sceneName + "Root", null);
            GameObject sceneContent = Host.Prefab(sceneName + "Content", content);
            Host.Build(typeof(T).Name, go => Host.Add<T>(go, ("sceneRoot", sceneRoot.transform), ("sceneContent", sceneContent)));
        });
    }

    /// <summary>
    /// The first scene: the singletons the boot asks for, then Global, whose Awake loads the data
    /// and opens the main menu.
    /// </summary>
    public static void FirstScene()
    {
        Host.Build("SceneTransition", go => Host.Add<SceneTransition>(go, ("blackFade", go.AddComponent<CanvasGroup>())));
        Host.Build("LoadBar", go =>
        {
            GameObject root = Host.Child(go, "Root", typeof(RectTransform));
            Host.Add<LoadBar>(go,
                ("root", root.GetComponent<RectTransform>()),
                ("loadingBarImage", Host.Child(root, "Bar", typeof(Image)).GetComponent<Image>()),
                ("canvasGroup", go.AddComponent<CanvasGroup>()));
        });
        Host.Build("DelayedActionController", go => go.AddComponent<DelayedActionController>());
        Host.Build("CoroutineRunner", go => go.AddComponent<CoroutineRunner>());
        Host.Build("TimeScaleController", go => go.AddComponent<TimeScaleController>());
        Host.Build("UnlockState", go => Host.Add<UnlockState>(go,
            ("weaponInfusionUnlock", Resources.Load<UnlockData>("UnlockData/WeaponInfusion")),
            ("vitalityInfusionUnlock", Resources.Load<UnlockData>("UnlockData/VitalityInfusion")),
            ("partingGiftUnlock", Resources.Load<UnlockData>("UnlockData/PartingGift")),
            ("pinsAndNeedlesUnlock", Resources.Load<UnlockData>("UnlockData/PinsAndNeedles")),
            ("minorEssenceCapUnlocks", new[] { Resources.Load<UnlockData>("UnlockData/MinorEssenceCap") }),
            ("majorEssenceCapUnlocks", new[] { Resources.Load<UnlockData>("UnlockData/MajorEssenceCap") })));
        Host.Build("Global", go => Host.Add<Global>(go,
            ("gameInput", Host.GameInput()),
            ("startingClass", Resources.Load<PlayerClassData>("PlayerClassData/Struggler")),
            ("startingColorPalette", Resources.Load<ColorPaletteData>("ColorPaletteData/Crimson"))));
    }
}
