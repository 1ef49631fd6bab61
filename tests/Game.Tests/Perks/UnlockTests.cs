/*
 * Drives unlocks by saving level progress. A completed DungeonA5 unlocks the weapon infusion,
 * shows the UnlockUI popup and switches the objects of a ProgressUnlockedActivator. Activator
 * builds one inactive object to turn on and one active object to turn off, both tied to the named
 * unlock data, with the multi-state option as given. The other tests check that only a new
 * completion shows the popup, how the essence cap grows and clamps, and that unlocks held in
 * normal mode are not held in hard mode.
 */
using UI;
using UnityEngine;
using Xunit;
using ProgressState = UI.ProgressBlock.ProgressState;

namespace Tests.Perks
{
    /// <summary>
    /// Unlocks: a level completed for the first time unlocks what names it, pops it up and turns on
    /// what waits for it.
    /// </summary>
    public class UnlockTests : GameTest
    {
        private static (GameObject on, GameObject off) Activator(string unlock, bool multiState)
        {
            // The object to show starts inactive and the one to hide starts active, so a switch is
            // visible in both.
            GameObject on = Host.Build("Shown", null, active: false);
            GameObject off = Host.Build("Hidden", null);
            Host.Build("Activator", go => Host.Add<ProgressUnlockedActivator>(go,
                ("ActivateGameObjects", new[] { on }),
                ("DeactivateGameObjects", new[] { off }),
                ("UnlockData", PerkRig.Unlock(unlock)),
                ("MultiStateActivator", multiState)));
            return (on, off);
        }

        [Fact]
        public void CompletingALevelUnlocksTheInfusionPopsItUpAndActivatesItsObjects()
        {
            GameRig.Global();
            GameRig.Session();
            UnlockUI unlockUI = PerkRig.UnlockUI();
            var (on, off) = Activator("WeaponInfusion", false);
            // Sixty frames pass with nothing completed, and nothing is unlocked or shown.
            Engine.Run(60);
            Assert.False(UnlockState.WeaponInfusionUnlocked);
            Assert.False(unlockUI.CanvasRoot.activeSelf);

            // Saving the completion is all it takes to trigger the unlock, popup and activator.
            Global.SaveLevelProgress("DungeonA5", ProgressState.VisitedCompleted);
            Engine.Step();

            Assert.True(UnlockState.WeaponInfusionUnlocked);
            Assert.False(UnlockState.VitalityInfusionUnlocked);
            Assert.True(unlockUI.CanvasRoot.activeSelf);
            Assert.Equal("WeaponInfusion Unlocked!", unlockUI.TitleText.text);
            Assert.True(on.activeSelf);
            Assert.False(off.activeSelf);
            // The popup closes on its own within 700 steps.
            Assert.True(Host.StepUntil(() => !unlockUI.CanvasRoot.activeSelf, 700));
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(ProgressState.VisitedNotCompleted)]
        [InlineData(ProgressState.VisitedCompleted)]
        public void NoPopUpWithoutANewCompletion(ProgressState firstState)
        {
            GameRig.Global();
            GameRig.Session();
            UnlockUI unlockUI = PerkRig.UnlockUI();
            // The first save, then 700 frames, so a popup from a first completion has closed
            // before the checks.
            Global.SaveLevelProgress("DungeonA5", firstState);
            Engine.Run(700);
            // Only a first completion unlocks; a first visit that was not completed unlocks
            // nothing.
            bool firstShown = firstState == ProgressState.VisitedCompleted;

            // Saving the same state again, or a visit after a completion, shows nothing.
            Global.SaveLevelProgress("DungeonA5", firstState);
            // A later visit without completion neither shows the popup nor removes an unlock.
            Global.SaveLevelProgress("DungeonA5", ProgressState.VisitedNotCompleted);
            Engine.Step();

            Assert.False(unlockUI.CanvasRoot.activeSelf);
            Assert.Equal(firstShown, PerkRig.Unlock("WeaponInfusion").IsUnlocked());
        }

        [Fact]
        public void EssenceCapGrowsWithItsUnlocksAndClampsStoredEssence()
        {
            GameRig.Global();
            Global.ActiveStoredEssence = 100000;
            // Any stored essence above the base cap is clamped down to the cap.
            Assert.Equal(UnlockState.BaseEssenceCapValue, Global.ActiveStoredEssence);

            // Completing DungeonB5 and MawOfSin raises the cap to 40000.
            Global.SaveLevelProgress("DungeonB5", ProgressState.VisitedCompleted);
            Global.SaveLevelProgress("MawOfSin", ProgressState.VisitedCompleted);
            Global.ActiveStoredEssence = 100000;

            Assert.Equal(40000, Global.ActiveStoredEssence);
            Global.ActiveStoredEssence = -5;
            // A negative amount is clamped up to 0.
            Assert.Equal(0, Global.ActiveStoredEssence);
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void UnlocksAreKeptPerModeAndOnlyAMultiStateActivatorKeepsItsState(bool multiState, bool stillShownInHardMode)
        {
            GameRig.Global();
            Global.SaveLevelProgress("DungeonA5", ProgressState.VisitedCompleted);
            var (on, off) = Activator("WeaponInfusion", multiState);
            Engine.Step();
            Assert.True(on.activeSelf);

            // In hard mode the unlock read from normal mode is not held. Only a multi-state
            // activator keeps its objects switched; the other reverts.
            Global.HardMode = true;
            Engine.Step();
            bool unlockedInHardMode = PerkRig.Unlock("WeaponInfusion").IsUnlocked();
            // The result is read while hard mode is on, then the mode is set back before the
            // checks.
            Global.HardMode = false;

            Assert.False(unlockedInHardMode);
            Assert.Equal(stillShownInHardMode, on.activeSelf);
            Assert.Equal(!stillShownInHardMode, off.activeSelf);
        }
    }
}
