/*
 * Checks how other time controls combine with slow motion: a pause through the main menu action,
 * and the test-mode slowdown toggled with H. Keys are pressed for one frame and released the next
 * through Input.SetKey or the action's Press and Release. TimeScaleController.SlowMo starts slow
 * motion, and the tests wait for its end with StepUntil.
 */
using UnityEngine;
using Xunit;

namespace Tests.Hits
{
    public class TimeControlTests : GameTest
    {
        private static readonly KeyCode[] TestModeChord = { KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.RightShift, KeyCode.RightControl };

        /// <summary>
        /// Holds the key for one frame and releases it for the next, so the press and the release
        /// are each seen once.
        /// </summary>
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
        public void A_pause_in_slow_motion_stops_time_and_its_clock_and_resuming_slows_again()
        {
            GameRig.Global();
            GameUIRig.Session();
            GameUIRig.Build();
            PlayerRig.Build();
            Engine.Run(3);
            TimeScaleController.SlowMo(0.1f);
            Engine.Step();

            MainMenuKey();
            Engine.Run(30);
            // While paused the scale is 0, yet SlowMotion is still set after 30 frames, so its
            // clock does not run out during the pause.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(TimeScaleController.SlowMotion);

            // The hold goes on at a tenth (not frozen), then eases back.
            MainMenuKey();
            Assert.Equal(0.1f, Time.timeScale, 3);
            Assert.True(Host.StepUntil(() => !TimeScaleController.SlowMotion, 20));
            Engine.Step();
            Assert.Equal(1f, Time.timeScale);
            AssertNoExceptions();
        }

        [Fact]
        public void The_test_slowdown_runs_the_game_at_a_tenth_and_stacks_with_slow_motion()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Host.Build("TestModeController", go => go.AddComponent<TestModeController>());
            Engine.Run(3);
            // Both shifts and both controls held, then Z, turn test mode on in a build.
            foreach (KeyCode key in TestModeChord)
            {
                Input.SetKey(key, true);
            }
            Tap(KeyCode.Z);
            foreach (KeyCode key in TestModeChord)
            {
                Input.SetKey(key, false);
            }

            Tap(KeyCode.H);
            Engine.Run(5);
            Assert.Equal(0.1f, Time.timeScale, 4);

            TimeScaleController.SlowMo(0.1f);
            Engine.Run(3);
            // The two factors multiply: 0.1 × 0.1 = 0.01.
            Assert.Equal(0.01f, Time.timeScale, 4);
            Assert.True(Host.StepUntil(() => !TimeScaleController.SlowMotion, 20));
            Engine.Step();
            // When slow motion ends, the test slowdown's 0.1 remains instead of 1.
            Assert.Equal(0.1f, Time.timeScale, 4);

            Tap(KeyCode.H);
            // A second H turns the slowdown off.
            Assert.Equal(1f, Time.timeScale);
            AssertNoExceptions();
        }
    }
}
