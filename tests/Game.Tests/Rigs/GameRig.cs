using UnityEngine;

/// <summary>
/// The game's test scene: a TestLoadWrapper (so Global's Awake stops after loading the data and
/// opens no menu), the first scene's singletons and Global; GameSession as the graveyard holds it.
/// </summary>
public static partial class GameRig
{
    public static void Global()
    {
        GameObject sceneRoot = Host.Build("TestSceneRoot", null);
        GameObject sceneContent = Host.Prefab("TestSceneContent", null);
        Host.Build("TestLoadWrapper", go => Host.Add<TestLoadWrapper>(go, ("sceneRoot", sceneRoot.transform), ("sceneContent", sceneContent)));
        Boot.FirstScene();
    }

    public static GameSession Session()
    {
        return Host.Build("GameSession", go => go.AddComponent<GameSession>()).GetComponent<GameSession>();
    }
}
