/*
 * Checks how an enemy hit reaches the player. The constructor builds the global and session state
 * and a player with its body and PlayerHealth, then runs two frames. Each test either swings a
 * claw from HitRig into the player or asks the movement controller which colliders it collides
 * with. The assertions read the health ratio, the HUD bar, the blood border and the
 * invulnerability window.
 */
using HitDetection;
using PlayerLogic;
using Shaders;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Hits
{
    public class PlayerDamageTests : GameTest
    {
        private readonly PlayerLogic.Player player;
        private readonly PlayerHealth health;

        public PlayerDamageTests()
        {
            GameRig.Global();
            GameRig.Session();
            player = PlayerRig.Build();
            PlayerRig.Body(player);
            health = player.GetComponent<PlayerHealth>();
            Engine.Run(2);
        }

        /// <summary>An enemy's claw swung into the player.</summary>
        private static void Claw(int damage, bool instantKill = false)
        {
            HitboxActivator claw = HitRig.Attacker("Claw", damage);
            HitData hitData = claw.HitData;
            hitData.InstantKill = instantKill;
            claw.HitData = hitData;
            // Marks the hit as coming from an enemy, under a name with the "(Clone)" suffix Unity
            // gives instantiated objects.
            claw.SetHitSource(HitSource.Enemy, "Ghoul(Clone)");
            claw.enabled = true;
            // Only the claw's first hitbox is swept, and it is swept once.
            HitRig.Sweep(claw.GetComponentInChildren<Hitbox>());
        }

        [Fact]
        public void A_hit_lowers_health_and_the_bar_and_border_follow()
        {
            PlayerProgressBars bars = PlayerRig.Bars();
            BloodBorder border = PlayerRig.BloodBorder();

            // 60 raw damage less the Struggler's defence of 10 at level 0 leaves 49.
            Claw(60);
            // Thirty frames give the bar and the border time to follow; 0.51 is the ratio left
            // after losing 49 of 100.
            Engine.Run(30);

            Assert.Equal(0.51f, health.GetHealthRatio(), 3);
            Image fill = Host.Get<ProgressBar>(bars, "healthProgressBar").GetComponentInChildren<Image>();
            Assert.Equal(0.51f, fill.fillAmount, 3);
            // Opacity runs from 1.5 at empty health to 0.5 at full, so a ratio of 0.51 gives 1.5 −
            // 0.51 = 0.99.
            Assert.Equal(Mathf.Lerp(1.5f, 0.5f, 0.51f), border.mat.GetFloat("_Opacity"), 3);
            Assert.True(player.GetComponentInChildren<Colorful.FastVignette>().enabled);
            AssertNoExceptions();
        }

        [Fact]
        public void No_damage_lands_inside_an_invulnerability_window()
        {
            PlayerLogic.Player.MakeInvincible(0.5f);
            Claw(40);
            Assert.Equal(1f, health.GetHealthRatio());

            // Forty frames outlast the window, so the next claw lands and leaves a ratio of 0.67.
            Engine.Run(40);
            Claw(40);
            Assert.Equal(0.67f, health.GetHealthRatio(), 3);
        }

        [Fact]
        public void The_player_moves_through_hitboxes_but_not_walls()
        {
            // The claw's collider sits on a Rigidbody, like every HitRig hitbox; the wall's
            // BoxCollider has no body.
            Collider blade = HitRig.Attacker("Claw", 10).GetComponentInChildren<BoxCollider>();
            Collider wall = Host.Build("Wall", go => go.AddComponent<BoxCollider>()).GetComponent<BoxCollider>();
            var movement = player.GetComponent<PlayerMovementController>();

            // The motor asks the controller of each collider it meets.
            Assert.False(movement.IsColliderValidForCollisions(blade));
            Assert.True(movement.IsColliderValidForCollisions(wall));
        }
    }
}
