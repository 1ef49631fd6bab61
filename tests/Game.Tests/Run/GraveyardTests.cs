/*
 * Tests the graveyard hub and the moves into and out of it. These cover restoring a saved session
 * on entry, which entrance effects and portals show for the saved progress, the profile
 * gravestone's text, and level transitions that record progress. Runs come from RunRig with a
 * callback that fills the session save before the graveyard loads. Most tests step until the level
 * generator's content is active before asserting.
 */
using SceneLogic;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class GraveyardTests : GameTest
    {
        /// <summary>
        /// Fills a save as after finishing area A: one area completed, overall level 5, and
        /// DungeonA1 through DungeonA5 as completed keys.
        /// </summary>
        private static void CompletedAreaA(SessionProgressData save)
        {
            save.AreasCompleted = 1;
            save.CurrentOverallLevel = 5;
            for (int level = 1; level <= 5; level++)
            {
                save.CompletedLevelKeys.Add(new LevelSaveData { LevelKey = "DungeonA" + level });
            }
        }

        [Fact]
        public void EnteringRestoresTheSessionAndOpensTheEntrancesAndTheTrialPortal()
        {
            var player = RunRig.Run(CompletedAreaA);
            RunRig.Graveyard(player);

            // Waits for generated content to activate, then takes one more step before the effects
            // are read.
            Assert.True(Host.StepUntil(() => LevelGeneratorLoadWrapper.ContentActive));
            Engine.Step();

            Assert.Equal(1, GameSession.AreasCompleted);
            Assert.Equal(5, GameSession.CurrentOverallLevel);
            // Assert.Same requires the very key object RunRig.Key returns, not an equal one.
            Assert.Same(RunRig.Key("GraveyardB"), GameSession.CurrentLevelProgressKey);
            Assert.True(RunRig.Shown("DungeonEntered"));
            Assert.False(RunRig.Shown("CaveEntered"));
            Assert.True(RunRig.Shown("TrialPortalFx"));
            Assert.False(RunRig.Shown("MawPortalFx"));
            AssertNoExceptions();
        }
    
        /// <summary>
        /// Each row gives the completed areas, the comma-separated completed keys, and whether the
        /// trial and maw portal effects show; for example, three areas with TrialA and TrialB open
        /// the maw, while TrialC with MawOfSin does not.
        /// </summary>
        [Theory]
        [InlineData(0, "DungeonA5", false, false)]
        [InlineData(1, "DungeonA5,TrialA", false, false)]
        [InlineData(2, "CaveB5,TrialA", true, false)]
        [InlineData(3, "ForestC5,TrialA,TrialB", true, true)]
        [InlineData(3, "ForestC5,TrialC,MawOfSin", true, false)]
        public void TheTrialAndMawPortalsOpenFromTheSavedProgress(int areas, string keys, bool trial, bool maw)
        {
            var player = RunRig.Run(save =>
            {
                save.AreasCompleted = areas;
                foreach (var key in keys.Split(','))
                {
                    save.CompletedLevelKeys.Add(new LevelSaveData { LevelKey = key });
                }
            });
            RunRig.Graveyard(player);
            // Also waits for the maw wrapper to exist, because the maw portal effect is asserted.
            Assert.True(Host.StepUntil(() => LevelGeneratorLoadWrapper.ContentActive && MawLoadWrapper.Exists));
            Engine.Step();

            Assert.Equal(trial, RunRig.Shown("TrialPortalFx"));
            Assert.Equal(maw, RunRig.Shown("MawPortalFx"));
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(true, true)]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void TheProfileGravestoneShowsThePersonaAndTheModesCounts(bool steam, bool hardMode)
        {
            GameRig.Global();
            // Writes 4 deaths and 2 victories in the tested mode and 9 deaths in the other mode,
            // then switches back, so the description must read only the active mode's counts.
            Global.HardMode = hardMode;
            Global.ActiveProgressData.Deaths = 4;
            Global.ActiveProgressData.Victories = 2;
            Global.HardMode = !hardMode;
            Global.ActiveProgressData.Deaths = 9;
            Global.HardMode = hardMode;
            SteamManager.Initialized = steam;
            var stone = Host.Build("Gravestone", go => Host.Add<Gravestone>(go, ("Header", "Here lies"), ("UseProfile", true))).GetComponent<Gravestone>();

            string header = stone.GetHeader(), description = stone.GetDescription();
            Global.HardMode = false;

            // With Steam initialized, the header must equal the environment user name; without
            // Steam, it is the configured Header text.
            Assert.Equal(steam ? System.Environment.UserName : "Here lies", header);
            Assert.Equal("May you never rest...\nDeaths: 4\nVictories: 2", description);
        }

        [Fact]
        public void ReachingTheTransitionEntersTheNextLevelAndSavesThePreviousAsCompleted()
        {
            var player = RunRig.InDungeonA1();

            // Calls the trigger handler directly with the player's collider instead of moving the
            // player into it.
            Object.FindObjectOfType<LevelTransition>().UnityEvent_NextLevelTrigger(player.GetComponent<Collider>());

            Assert.Same(RunRig.Key("DungeonA2"), GameSession.CurrentLevelProgressKey);
            Assert.Contains(RunRig.Key("DungeonA2"), GameSession.LevelsEntered);
            Assert.Equal(2, GameSession.CurrentOverallLevel);
            Assert.True(LevelProgressData.CompletedLevel(RunRig.Key("DungeonA1")));
            Assert.False(LevelProgressData.CompletedLevel(RunRig.Key("DungeonA2")));
            AssertNoExceptions();
        }

        [Fact]
        public void TheGraveyardPortalAtTheAreaEndBringsThePlayerBackAndSavesTheSession()
        {
            var player = RunRig.InDungeonA1();
            Object.FindObjectOfType<LevelTransition>().UnityEvent_NextLevelTrigger(player.GetComponent<Collider>());

            RunRig.Portal("GraveyardPortal", new Vector3(50f, 0f, 50f)).UnityEvent_GoThroughPortal();
            // Three frames let the portal finish returning the player to the graveyard.
            Engine.Run(3);

            Assert.True(GraveyardController.Active);
            Assert.Equal(1, GameSession.AreasCompleted);
            Assert.Equal(new Vector3(0f, 0.5f, 5.25f), player.transform.position);
            Assert.True(RunRig.Shown("TrialPortalFx"));
            var save = Global.SessionProgressData;
            Assert.True(save.IsValid);
            Assert.Equal(1, save.AreasCompleted);
            Assert.Equal(2, save.CurrentOverallLevel);
            // Both DungeonA1 and DungeonA2 are saved as completed, in that order, after crossing
            // one transition and taking the area-end portal.
            Assert.Equal(new[] { "DungeonA1", "DungeonA2" }, save.CompletedLevelKeys.ConvertAll(k => k.LevelKey).ToArray());
            AssertNoExceptions();
        }

        [Fact]
        public void TheDungeonPortalGeneratesTheLevelAndPutsThePlayerAtItsSpawn()
        {
            var player = RunRig.Run();
            // Passes LevelContent so that a dungeon exists for the portal to generate.
            RunRig.Graveyard(player, RunRig.LevelContent);
            Assert.True(Host.StepUntil(() => LevelGeneratorLoadWrapper.ContentActive));

            RunRig.Portal("DungeonPortal").UnityEvent_GoThroughPortal();
            Assert.True(Host.StepUntil(() => GameSession.CurrentLevelProgressKey == RunRig.Key("DungeonA1"), 10));
            Engine.Step();

            Assert.False(GraveyardController.Active);
            Assert.False(UI.GameUI.LevelLoadingIndicator.activeSelf);
            Assert.True(player.GetComponentInChildren<Camera>().enabled);
            Assert.Equal(1, RunRig.FxPlays("Secret"));
            Assert.True(RunRig.Shown("DungeonEntered"));
            var spawn = Object.FindObjectOfType<PlayerSpawn>().transform;
            // The player is placed 0.1 units along the spawn's forward direction.
            Assert.Equal(spawn.position + spawn.forward * 0.1f, player.transform.position);
            var transition = Object.FindObjectOfType<LevelTransition>();
            // The generated transition links DungeonA1 to DungeonA2.
            Assert.Same(RunRig.Key("DungeonA1"), transition.PreviousLevelKey);
            Assert.Same(RunRig.Key("DungeonA2"), transition.NextLevelKey);
            Assert.Equal(1, GameSession.CurrentOverallLevel);
            AssertNoExceptions();
        }
    }
}
