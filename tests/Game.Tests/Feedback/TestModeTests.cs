/*
 * Tests TestModeController's hidden key shortcuts against a running game of Global, session and
 * player. The constructor builds these and runs three frames so that everything has started. Press
 * holds its keys together for one step, then releases them for a second step, so each call gives
 * exactly one fresh key-down, and a chord counts as a single press. Most tests first enter test
 * mode with the four-modifier Z chord, then check the state a shortcut changes: essence, mode
 * flags, doors, saved data, death or victory, and the player's position after J.
 */
using System;
using PlayerLogic;
using UI;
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
            // All keys are held during the same frame, so a chord is seen as one combined press.
            Engine.Step();
            foreach (KeyCode key in keys)
            {
                Input.SetKey(key, false);
            }
            // The release step lets a later Press of the same key register as a new key-down.
            Engine.Step();
        }

        /// <summary>Both shifts and both controls held, then Z: test mode in a build.</summary>
        private static void EnterTestMode() =>
            Press(KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.RightShift, KeyCode.RightControl, KeyCode.Z);

        [Fact]
        public void The_hidden_keys_turn_test_mode_on_and_B_then_gives_essence()
        {
            int before = PlayerInventory.Essence;
            // Before test mode is on, B leaves essence unchanged.
            Press(KeyCode.B);
            Assert.Equal(before, PlayerInventory.Essence);

            EnterTestMode();
            Assert.True(TestModeController.TestMode);
            Press(KeyCode.B);
            // The grant scales with the round: round 1 adds 10000, round 2 adds 20000.
            Assert.Equal(before + 10000 * Global.SessionProgressData.CurrentRound, PlayerInventory.Essence);
            AssertNoExceptions();
        }

        /// <summary>
        /// Each row pairs a key with a getter that is read after the press; H is judged by the
        /// time-scale multiplier dropping below 1 rather than by a flag.
        /// </summary>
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
            // The first press turns the mode on, and the second press on the same key turns it
            // back off.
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
            // Both doors are built after test mode is on, and the following step lets them start
            // before O is pressed.
            Door[] doors = { Host.Build("Door1", go => Host.Add<Door>(go)).GetComponent<Door>(), Host.Build("Door2", go => Host.Add<Door>(go)).GetComponent<Door>() };
            Engine.Step();

            Press(KeyCode.O);
            Assert.All(doors, d => Assert.True(d.IsOpen));
            // Holding shift with O shuts the doors instead of opening them.
            Press(KeyCode.LeftShift, KeyCode.O);
            Assert.All(doors, d => Assert.False(d.IsOpen));
            AssertNoExceptions();
        }

        [Fact]
        public void Ctrl_shift_delete_wipes_the_prefs_and_ctrl_shift_backspace_the_saved_game()
        {
            EnterTestMode();
            // A key is stored just before the chord, so that the wipe can be seen.
            PlayerPrefs.SetString("Kept", "yes");
            Press(KeyCode.LeftShift, KeyCode.LeftControl, KeyCode.Delete);
            Assert.False(PlayerPrefs.HasKey("Kept"));

            // Five deaths are written both in memory and to the save file, so the reset can be
            // checked in each.
            Global.ActiveProgressData.Deaths = 5;
            Global.SaveGameData();
            // The keys are set by hand instead of with Press, so that only the single frame
            // described below is played.
            Input.SetKey(KeyCode.LeftShift, true);
            Input.SetKey(KeyCode.LeftControl, true);
            Input.SetKey(KeyCode.Backspace, true);
            Engine.Step();
            Assert.Equal(0, Global.ActiveProgressData.Deaths);
            // Loading from disk shows that the wipe reached the saved file as well as the live
            // data.
            Assert.Equal(0, SaveLoadFile.Load().GameProgressData.Deaths);
            // Only this frame is played: the wipe leaves the session slot uninitialized (no
            // BaseStats), so from the next fixed frame the player's speed throws.
            AssertNoExceptions();
        }

        [Fact]
        public void F2_kills_the_player_and_shift_F2_opens_the_victory_screen_instead()
        {
            // The game-over screen is built and stepped once, so it is ready when F2 asks for it.
            GameOverUI screen = PlayerRig.GameOver();
            Engine.Step();
            EnterTestMode();

            // Shift with F2 gives a victory: the player lives, the header reads Absolution and one
            // victory is counted.
            Press(KeyCode.LeftShift, KeyCode.F2);
            Assert.False(PlayerLogic.Player.IsDead);
            Assert.Equal("Absolution", Host.Get<TMPro.TextMeshProUGUI>(screen, "headerText").text);
            Assert.Equal(1, Global.ActiveProgressData.Victories);

            Press(KeyCode.F2);
            Assert.True(PlayerLogic.Player.IsDead);
            AssertNoExceptions();
        }

        /// <summary>A level's exit in its area room (culled out after it woke), leading on from the given level.</summary>
        private static LevelTransition Transition(string previousLevel)
        {
            // The room is turned off after the transition is built inside it, so the exit exists
            // but is inactive until J reaches it.
            GameObject room = Host.Build("AreaRoom", go => go.AddComponent<Room>());
            var transition = Host.Build("LevelTransition", go =>
            {
                go.transform.position = new Vector3(0f, 0f, 20f);
                go.AddComponent<LevelTransition>().PreviousLevelKey = Tests.Run.RunRig.Key(previousLevel);
            }, room.transform).GetComponent<LevelTransition>();
            room.SetActive(false);
            return transition;
        }

        [Fact]
        public void J_takes_the_player_from_the_level_before_an_exit_to_that_exit()
        {
            LevelTransition transition = Transition("DungeonA1");
            GameSession.SetCurrentLevelProgressKey(Tests.Run.RunRig.Key("DungeonA1"));
            EnterTestMode();

            Press(KeyCode.J);
            // Two frames give the move time to take effect before the position is read.
            Engine.Run(2);
            Assert.Equal(transition.transform.position, PlayerLogic.Player.Transform.position);
            // Arriving at the exit also leaves it active again in the hierarchy.
            Assert.True(transition.gameObject.activeInHierarchy);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData("DungeonA5", true)]
        [InlineData("DungeonA3", false)]
        public void J_from_elsewhere_takes_the_player_to_the_arena_only_in_an_areas_final_level(string level, bool toArena)
        {
            // The only exit leads on from DungeonA1, so neither level in this theory matches it.
            Transition("DungeonA1");
            GameObject arena = Host.Build("ArenaTrigger", go =>
            {
                go.transform.position = new Vector3(0f, 0f, -20f);
                go.AddComponent<ArenaTrigger>();
            });
            GameSession.SetCurrentLevelProgressKey(Tests.Run.RunRig.Key(level));
            // The starting position is kept so that the no-move case can be compared against it.
            Vector3 start = PlayerLogic.Player.Transform.position;
            EnterTestMode();

            Press(KeyCode.J);
            Engine.Run(2);
            // From DungeonA5 the player lands on the arena trigger; from DungeonA3 the player
            // stays where it started.
            Assert.Equal(toArena ? arena.transform.position : start, PlayerLogic.Player.Transform.position);
            AssertNoExceptions();
        }
    }
}
