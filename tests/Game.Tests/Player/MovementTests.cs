/*
 * Tests the player's movement by driving the Move and Crouch actions and the static
 * PlayerMovementController calls over counted frames, then reading the player's position, the
 * motor's capsule and the dash flag. Walk measures a steady forward distance, and the slowdown
 * test compares two such walks on one player. Every test builds a fresh game, session and player
 * through Start.
 */
using PlayerLogic;
using StatusLogic;
using UnityEngine;
using Xunit;

namespace Tests.Player
{
    public class MovementTests : GameTest
    {
        private static PlayerLogic.Player Start()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerLogic.Player player = PlayerRig.Build();
            Engine.Run(3);
            return player;
        }

        /// <summary>Walks forward for a second; returns the distance of its last half second.</summary>
        private static float Walk(PlayerLogic.Player player)
        {
            PlayerRig.Action("Player/Move").SetValue(new Vector2(0f, 1f));
            // The first 30 frames bring the walk up from rest, and only the next 30 are measured.
            // Input is cleared at the end, so the next Walk or assert starts from standing.
            Engine.Run(30);
            float start = player.transform.position.z;
            Engine.Run(30);
            PlayerRig.Action("Player/Move").SetValue(Vector2.zero);
            return player.transform.position.z - start;
        }

        [Fact]
        public void MoveInputWalksTheMotorForward()
        {
            PlayerLogic.Player player = Start();

            float distance = Walk(player);

            AssertNoExceptions();
            // 10 units a second (maxStableMoveSpeed) at the class's speed stat, which converts to +0%.
            Assert.InRange(distance, 4.9f, 5.1f);
            // Input is forward only, so the sideways position is expected to stay at 0.
            Assert.Equal(0f, player.transform.position.x, 3);
        }

        /// <summary>Slow and the horror of a danger zone (under the jump scare slow curse) halve the walk; Escape Artist ignores both.</summary>
        [Theory]
        [InlineData(false, false, 0.5f)]
        [InlineData(true, false, 0.5f)]
        [InlineData(false, true, 1f)]
        public void SlowdownsScaleTheWalk(bool horrified, bool escapeArtist, float ratio)
        {
            PlayerLogic.Player player = Start();
            // The unslowed walk is measured on the same player first. For example, 5 and then 2.5
            // gives a ratio of 0.5, inside the allowed 0.46 to 0.54.
            float full = Walk(player);
            if (horrified)
            {
                // The horror row records a challenge orb carrying the jump scare slow curse, then
                // builds a hanging trigger zone and a ScareController and horrifies the player
                // from that zone.
                PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbs.ChallengeOrbPickUpData(
                    Perks.PerkRig.Curse(ChallengeOrbs.ChallengeOrbData.ChallengeType.JumpScareSlow),
                    Perks.PerkRig.Boon(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.AttackBoost), 20));
                var zone = Host.Build("HangingTrigger", go => go.AddComponent<HangingTrigger>()).GetComponent<JumpScare>();
                Host.Build("ScareController", go => go.AddComponent<ScareController>());
                ScareController.HorrifyPlayer(zone, true);
            }
            else
            {
                player.GetComponent<StatusReceiverSlow>().SlowFactor = 0.5f;
            }
            if (escapeArtist)
            {
                // The perk is added after the slowdown and applied with RefreshPerks, and the next
                // walk is then expected at full speed.
                Global.SessionProgressData.SpecialPerks.Add(PerkDataEquip.EquipPerkType.EscapeArtist);
                PlayerLogic.Player.RefreshPerks();
            }

            float slowed = Walk(player);

            AssertNoExceptions();
            Assert.InRange(slowed / full, ratio - 0.04f, ratio + 0.04f);
        }

        [Fact]
        public void JumpLeavesTheGroundAndLands()
        {
            PlayerLogic.Player player = Start();

            PlayerMovementController.Jump();
            // After two frames the player is expected to be airborne, and after 60 more to have
            // landed at height 0, to three places.
            Engine.Run(2);
            float height = player.transform.position.y;
            Engine.Run(60);

            Assert.True(height > 0f);
            Assert.Equal(0f, player.transform.position.y, 3);
        }

        [Fact]
        public void DashRunsFasterForItsDuration()
        {
            PlayerLogic.Player player = Start();
            var movement = player.GetComponent<PlayerMovementController>();
            PlayerRig.Action("Player/Move").SetValue(new Vector2(0f, 1f));
            Engine.Run(30);

            // Started after 30 frames of walking, the dash is expected to be on after one step and
            // off again 30 frames later.
            PlayerMovementController.Dash(1f);
            Engine.Step();
            bool dashing = movement.IsDashing;
            Engine.Run(30);

            Assert.True(dashing);
            Assert.False(movement.IsDashing);
        }

        [Fact]
        public void CrouchSlowsAndLowersTheCapsule()
        {
            PlayerLogic.Player player = Start();
            var motor = player.GetComponent<KinematicCharacterController.KinematicCharacterMotor>();
            float standing = motor.Capsule.height;

            PlayerRig.Action("Player/Crouch").Press();
            // Crouch stays pressed through the whole Walk. The capsule is expected at half height
            // and the distance near 2.5, against 5 when standing; five frames after release, full
            // height is expected back.
            float crouched = Walk(player);
            float crouchHeight = motor.Capsule.height;
            PlayerRig.Action("Player/Crouch").Release();
            Engine.Run(5);

            Assert.Equal(standing / 2f, crouchHeight, 3);
            Assert.Equal(standing, motor.Capsule.height, 3);
            Assert.InRange(crouched, 2.4f, 2.6f);
        }

        [Fact]
        public void KnockbackPushesAndWarpMoves()
        {
            PlayerLogic.Player player = Start();

            PlayerMovementController.Knockback(new Vector3(10f, 0f, 0f));
            Engine.Run(30);
            float pushed = player.transform.position.x;
            // No frame runs after Warp, so the new position is expected to be set at once.
            PlayerMovementController.Warp(new Vector3(5f, 0f, 5f));

            Assert.True(pushed > 1f);
            Assert.Equal(new Vector3(5f, 0f, 5f), player.transform.position);
        }
    }
}
