/*
 * Tests the pursuer that a held HuntersMark challenge orb brings into a level: when and where it
 * spawns, and how it darkens the skybox and the player's ramp-up light. Other cases check where it
 * must not come at all. Hunted fills the save with the orb, builds both controllers with a 1
 * second cooldown, and enters A1 of a room level without enemies. That way the only EnemyBehaviour
 * found afterwards is the pursuer.
 */
using ChallengeOrbs;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class PursuerTests : GameTest
    {
        /// <summary>
        /// A run (its save holding the given HuntersMark orb) entered into level A1 of a level of rooms.
        /// </summary>
        private static void Hunted(bool orb = true, bool purged = false)
        {
            var player = RunRig.Run(save =>
            {
                if (orb)
                {
                    save.ChallengeOrbSaveDatum.Add(new ChallengeOrbSaveData { MyChallengeType = ChallengeOrbData.ChallengeType.HuntersMark, MyChallengeBuff = ChallengeBuffData.ChallengeBuff.AttackBoost, Amount = 10, Purged = purged });
                }
            });
            RunRig.Pursuer(1f);
            RunRig.InDungeonA1(player, RunRig.RoomLevel(false));
        }

        [Fact]
        public void ThePursuerSpawnsInThePlayersRoomAfterTheParTime()
        {
            Hunted();
            // The start room and its branch make level A1's par time of 20, so the pursuer comes
            // after 15 + 10 seconds.
            Engine.Run(24, 1f);
            Assert.False(PursuerController.PursuerIsActive);

            // Two more one-second steps carry the run past the 25 second mark.
            Engine.Run(2, 1f);

            Assert.True(PursuerController.PursuerIsActive);
            var pursuer = Object.FindObjectOfType<EnemyLogic.EnemyBehaviour>();
            // The pursuer appears at the spawn point of the room the player stands in.
            Assert.Equal(PlayerLogic.Player.GetPlayerTile().GetComponentInChildren<SpawnPoint>().transform.position, pursuer.transform.position);
            // Once it is active, the skybox intensity is 0 and the player's near light is below 1.
            Assert.Equal(0f, RenderSettings.skybox.GetFloat("_intensity"));
            Assert.True(PlayerLogic.Player.NearRampUpLight.Light.intensity < 1f);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(false, false, false)]
        [InlineData(true, true, false)]
        [InlineData(true, false, true)]
        public void NoPursuerComesWithoutAHeldHuntersMarkNorWhileAnArenaRuns(bool orb, bool purged, bool arena)
        {
            Hunted(orb, purged);
            GameSession.ArenaInProgress = arena;

            Engine.Run(40, 1f);

            Assert.False(PursuerController.PursuerIsActive);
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
            // Without any RampUp call, the light keeps its intensity of 2.
            Engine.Run(20);
            Assert.Equal(2f, ramp.Light.intensity);

            ramp.RampUp(false);
            Engine.Run(10);
            ramp.RampUp(false);
            Engine.Run(10);
            // After two dimming calls and 20 frames, the intensity rests at the RampFloor of 0.5,
            // not below it.
            Assert.Equal(0.5f, ramp.Light.intensity);

            // Switching the direction to true brings it back to the original 2 within 20 frames.
            ramp.RampUp(true);
            Engine.Run(20);
            Assert.Equal(2f, ramp.Light.intensity);
            AssertNoExceptions();
        }
    }
}
