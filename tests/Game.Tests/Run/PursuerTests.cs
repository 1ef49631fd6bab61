using ChallengeOrbs;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class PursuerTests : GameTest
    {
        private static PlayerLogic.Player Hunted(bool purged = false)
        {
            var player = RunRig.Run(save => save.ChallengeOrbSaveDatum.Add(new ChallengeOrbSaveData
            {
                MyChallengeType = ChallengeOrbData.ChallengeType.HuntersMark, MyChallengeBuff = ChallengeBuffData.ChallengeBuff.AttackBoost, Amount = 10, Purged = purged,
            }));
            RunRig.Pursuer(1f);
            return RunRig.InDungeonA1(player, RunRig.RoomLevel(false));
        }

        [Fact]
        public void ThePursuerSpawnsInThePlayersRoomAfterTheParTime()
        {
            var player = Hunted();
            // The start room alone is level A1: its par time is 10, so the pursuer comes after 15 + 5.
            Assert.Equal(10, LevelTransitionController.LevelParTime);
            Engine.Run(19, 1f);
            Assert.False(PursuerController.PursuerIsActive);

            Engine.Run(2, 1f);

            Assert.True(PursuerController.PursuerIsActive);
            var pursuer = Object.FindObjectOfType<EnemyLogic.EnemyBehaviour>();
            Assert.Equal(Object.FindObjectOfType<SpawnPoint>().transform.position, pursuer.transform.position);
            Assert.Equal(0f, RenderSettings.skybox.GetFloat("_intensity"));
            Assert.True(player.GetComponentInChildren<RampUpLight>().Light.intensity < 1f);
            AssertNoExceptions();
        }

        [Fact]
        public void ARampUpLightDimsToItsFloorAndComesBackOnlyOnAChangeOfDirection()
        {
            var ramp = Host.Build("Light", go =>
            {
                var light = go.AddComponent<Light>();
                light.intensity = 2f;
                Host.Add<RampUpLight>(go, ("Light", light), ("RampFloor", 0.5f));
            }).GetComponent<RampUpLight>();
            Engine.Run(20);
            Assert.Equal(2f, ramp.Light.intensity);

            ramp.RampUp(false);
            Engine.Run(10);
            ramp.RampUp(false);
            Engine.Run(10);
            Assert.Equal(0.5f, ramp.Light.intensity);

            ramp.RampUp(true);
            Engine.Run(20);
            Assert.Equal(2f, ramp.Light.intensity);
            AssertNoExceptions();
        }
    }
}
