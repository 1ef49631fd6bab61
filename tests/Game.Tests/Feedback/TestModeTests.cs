using System;
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Feedback
{
    public class TestModeTests : GameTest
    {
        public TestModeTests()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Host.Build("TestModeController", go => go.AddComponent<TestModeController>());
            Engine.Run(3);
        }

        private static void Press(params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
            {
                Input.SetKey(key, true);
            }
            Engine.Step();
            foreach (KeyCode key in keys)
            {
                Input.SetKey(key, false);
            }
            Engine.Step();
        }

        /// <summary>Both shifts and both controls held, then Z: test mode in a build.</summary>
        private static void EnterTestMode() =>
            Press(KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.RightShift, KeyCode.RightControl, KeyCode.Z);

        [Fact]
        public void The_hidden_keys_turn_test_mode_on_and_B_then_gives_essence()
        {
            int before = PlayerInventory.Essence;
            Press(KeyCode.B);
            Assert.Equal(before, PlayerInventory.Essence);

            EnterTestMode();
            Assert.True(TestModeController.TestMode);
            Press(KeyCode.B);
            Assert.Equal(before + 10000 * Global.SessionProgressData.CurrentRound, PlayerInventory.Essence);
            AssertNoExceptions();
        }

        public static TheoryData<KeyCode, Func<bool>> Toggles => new TheoryData<KeyCode, Func<bool>>
        {
            { KeyCode.M, () => TestModeController.GodMode },
            { KeyCode.N, () => TestModeController.KillMode },
            { KeyCode.Y, () => TestModeController.AlwaysEliteEnemies },
            { KeyCode.H, () => TestModeController.TestTimeScaleMultiplier < 1f },
        };

        [Theory]
        [MemberData(nameof(Toggles))]
        public void A_toggle_key_turns_its_mode_on_and_off(KeyCode key, Func<bool> mode)
        {
            EnterTestMode();
            Press(key);
            Assert.True(mode());
            Press(key);
            Assert.False(mode());
            AssertNoExceptions();
        }

        [Fact]
        public void O_opens_every_door_and_shift_O_shuts_them()
        {
            EnterTestMode();
            Door[] doors = { Host.Build("Door1", go => Host.Add<Door>(go)).GetComponent<Door>(), Host.Build("Door2", go => Host.Add<Door>(go)).GetComponent<Door>() };
            Engine.Step();

            Press(KeyCode.O);
            Assert.All(doors, d => Assert.True(d.IsOpen));
            Press(KeyCode.LeftShift, KeyCode.O);
            Assert.All(doors, d => Assert.False(d.IsOpen));
            AssertNoExceptions();
        }

        [Fact]
        public void F2_kills_the_player_and_ctrl_shift_delete_wipes_the_prefs()
        {
            EnterTestMode();
            PlayerPrefs.SetString("Kept", "yes");
            Press(KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.Delete);
            Assert.False(PlayerPrefs.HasKey("Kept"));

            Press(KeyCode.F2);
            Assert.True(PlayerLogic.Player.IsDead);
            AssertNoExceptions();
        }
    }
}
