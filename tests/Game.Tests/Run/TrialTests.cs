/*
 * Runs a trial from the graveyard. The portal warps the player to the entrance spawn, the arena
 * shuts its door and clears its single empty wave, and the reward appears with a move to the arena
 * end. The way back records the trial in the session.
 */
using SceneLogic;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class TrialTests : GameTest
    {
        [Fact]
        public void TheTrialWarpsInRunsItsArenaRewardsAndCountsTheTrialOnTheWayBack()
        {
            // The session starts from a save with one area completed.
            var player = RunRig.Run(save => save.AreasCompleted = 1);
            RunRig.Graveyard(player, trial: RunRig.TrialContent);
            Assert.True(Host.StepUntil(() => TrialLoadWrapper.Exists && LevelGeneratorLoadWrapper.ContentActive));
            Engine.Step();

            RunRig.Portal("TrialPortal").UnityEvent_GoThroughPortal();
            Engine.Run(3);
            Assert.False(GraveyardController.Active);
            Assert.Equal(new Vector3(100f, 0f, 0f), player.transform.position);
            Assert.Same(RunRig.Key("TrialA"), GameSession.CurrentLevelProgressKey);
            Assert.True(GameObject.Find("ArenaA").activeInHierarchy);

            var door = Object.FindObjectOfType<Door>();
            // The door was built with startOpen, so its closing comes from the arena starting.
            Object.FindObjectOfType<ArenaTrigger>().OnTriggerEnter(player.GetComponent<Collider>());
            Assert.True(GameSession.ArenaInProgress);
            Assert.False(door.IsOpen);

            // The only wave holds nothing to kill, so one frame is enough to end the arena.
            Engine.Step();
            Assert.False(GameSession.ArenaInProgress);
            Assert.True(door.IsOpen);
            Assert.Equal(1, TrialArenaController.TrialsCompleted);
            Assert.True(Host.StepUntil(() => LevelProgressData.CompletedLevel(RunRig.Key("TrialA"))));
            Engine.Run(2);
            Assert.True(GameObject.Find("RewardA").activeInHierarchy);
            Assert.Equal(new Vector3(120f, 0f, 0f), player.transform.position);

            RunRig.Portal("TrialExitPortal").UnityEvent_GoThroughPortal();
            Engine.Run(3);
            Assert.True(GraveyardController.Active);
            Assert.False(TrialLoadWrapper.ContentActive);
            Assert.False(RunRig.Shown("TrialPortalFx"));
            Assert.Equal(1, Global.SessionProgressData.TrialsCompleted);
            // Saved keys are matched by name, whereas the live key above is checked by reference.
            Assert.Contains(Global.SessionProgressData.CompletedLevelKeys, k => k.LevelKey == "TrialA");
            AssertNoExceptions();
        }
    }
}
