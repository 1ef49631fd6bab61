using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Hits
{
    public class TimeControlTests : GameTest
    {
        private readonly ITestOutputHelper o;
        public TimeControlTests(ITestOutputHelper o) { this.o = o; }

        private static void Tap(KeyCode key)
        {
            Input.SetKey(key, true);
            Engine.Step();
            Input.SetKey(key, false);
            Engine.Step();
        }

        private static void MainMenuKey()
        {
            Global.GameInput.FindAction("UI/MainMenu").Press();
            Engine.Step();
            Global.GameInput.FindAction("UI/MainMenu").Release();
            Engine.Step();
        }

        [Fact]
        public void ScratchPause()
        {
            GameRig.Global();
            GameUIRig.Session();
            GameUIRig.Build();
            PlayerRig.Build();
            Engine.Run(3);
            TimeScaleController.SlowMo(0.1f);
            Engine.Step();
            o.WriteLine("slow " + Time.timeScale);
            MainMenuKey();
            o.WriteLine("paused " + Time.timeScale + " " + GameSession.GamePaused + " slowmo " + TimeScaleController.SlowMotion);
            Engine.Run(30);
            o.WriteLine("paused30 " + Time.timeScale + " slowmo " + TimeScaleController.SlowMotion);
            MainMenuKey();
            for (int i = 0; i < 16; i++) { o.WriteLine("f" + i + " " + Time.timeScale + " slowmo " + TimeScaleController.SlowMotion + " dt " + Time.deltaTime + " udt " + Time.unscaledDeltaTime); Engine.Step(); }
            foreach (var e in Debug.Exceptions) o.WriteLine(e.ToString());
        }

        [Fact]
        public void ScratchTest()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Host.Build("TestModeController", go => go.AddComponent<TestModeController>());
            Engine.Run(3);
            foreach (var k in new[] { KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.RightShift, KeyCode.RightControl }) Input.SetKey(k, true);
            Tap(KeyCode.Z);
            foreach (var k in new[] { KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.RightShift, KeyCode.RightControl }) Input.SetKey(k, false);
            o.WriteLine("testmode " + TestModeController.TestMode);
            Tap(KeyCode.H);
            o.WriteLine("scale " + Time.timeScale);
            Engine.Run(5);
            o.WriteLine("scale " + Time.timeScale);
            TimeScaleController.SlowMo(0.1f);
            for (int i = 0; i < 16; i++) { o.WriteLine("f" + i + " " + Time.timeScale + " slowmo " + TimeScaleController.SlowMotion); Engine.Step(); }
            foreach (var e in Debug.Exceptions) o.WriteLine(e.ToString());
        }
    }
}
