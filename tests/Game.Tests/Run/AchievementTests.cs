/*
 * Tests that saving a level as completed unlocks the Steam achievement named after its key,
 * through an AchievementController built with two completion keys. One test checks that a repeated
 * save stores stats only once. The theory covers hard mode adding the _Hard suffix, a level
 * outside the key list, and Steam not initialized.
 */
using Steamworks;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class AchievementTests : GameTest
    {
        /// <summary>
        /// Builds the controller with DungeonA5 and MawOfSin as its completion keys, and steps once
        /// before any save is made.
        /// </summary>
        private static void Controller()
        {
            Host.Build("AchievementController", go => Host.Add<AchievementController>(go,
                ("LevelCompletionKeys", new[] { RunRig.Key("DungeonA5"), RunRig.Key("MawOfSin") })));
            Engine.Step();
        }

        [Fact]
        public void CompletingALevelKeyUnlocksItsAchievementOnce()
        {
            GameRig.Global();
            Controller();

            Global.SaveLevelProgress("DungeonA5", UI.ProgressBlock.ProgressState.VisitedCompleted);
            // A second save of the same completed state must not store again, as the StoreCount of
            // 1 below requires.
            Global.SaveLevelProgress("DungeonA5", UI.ProgressBlock.ProgressState.VisitedCompleted);

            SteamUserStats.GetAchievement("DungeonA5", out bool achieved);
            Assert.True(achieved);
            Assert.Equal(1, SteamUserStats.StoreCount);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(true, true, "DungeonA5", "DungeonA5_Hard")]
        [InlineData(false, true, "DungeonA4", null)]
        [InlineData(false, false, "DungeonA5", null)]
        [InlineData(false, true, "DungeonA5", "DungeonA5")]
        public void TheAchievementNameFollowsTheModeAndNeedsAKeyAndSteam(bool hardMode, bool steam, string level, string expected)
        {
            GameRig.Global();
            Controller();
            Global.HardMode = hardMode;
            SteamManager.Initialized = steam;

            // HardMode is global, so the finally resets it even when the save throws.
            try
            {
                Global.SaveLevelProgress(level, UI.ProgressBlock.ProgressState.VisitedCompleted);
            }
            finally
            {
                Global.HardMode = false;
            }

            SteamUserStats.GetAchievement(level, out bool plain);
            SteamUserStats.GetAchievement(level + "_Hard", out bool hard);
            // At most one of the plain and _Hard names is set, and neither when expected is null;
            // for example, DungeonA4 is not a controller key, so both stay false.
            Assert.Equal(expected == level, plain);
            Assert.Equal(expected == level + "_Hard", hard);
            AssertNoExceptions();
        }
    }
}
