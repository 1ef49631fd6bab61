using SceneLogic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : GameTest
{
    private static void BootToMainMenu()
    {
        Boot.RegisterScenes();
        Boot.FirstScene();
        Assert.True(Host.StepUntil(() => MainMenuLoadWrapper.ContentActive));
    }

    [Fact]
    public void GlobalAwakeOnFreshDataOpensTheMainMenuWithSlotZeroAndTheStartingClass()
    {
        BootToMainMenu();

        Assert.Equal(0, Global.SessionSaveSlotIndex);
        Assert.False(Global.SessionProgressData.IsValid);
        Assert.Equal(PlayerClassData.PlayerClassType.Struggler, Global.PlayerClass.MyType);
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        AssertNoExceptions();
    }
}
