using ChallengeOrbs;
using HitDetection;
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Hits
{
    /// <summary>
    /// What a hit on the player costs: the guard's share, the challenge orbs' rules, and what
    /// health regains. Enemy hitboxes hold the health band their OnValidate sets (half to twice
    /// the damage as hundredths of max health), which floors the final damage.
    /// </summary>
    public class DamageRuleTests : GameTest
    {
        private readonly PlayerLogic.Player player;
        private readonly PlayerHealth health;

        public DamageRuleTests()
        {
            GameRig.Global();
            GameRig.Session();
            player = PlayerRig.Build();
            PlayerRig.Body(player);
            health = player.GetComponent<PlayerHealth>();
            Engine.Run(5);
        }

        /// <summary>An enemy's claw of the given damage and force swung into the player; the damage dealt.</summary>
        private int Claw(int damage, float force = 1f, int? seed = null)
        {
            HitboxActivator claw = HitRig.Attacker("Claw", damage);
            HitData hitData = claw.HitData;
            hitData.Force = force;
            claw.HitData = hitData;
            claw.SetHitSource(HitSource.Enemy, "Ghoul(Clone)");
            int dealt = -1;
            player.GetComponent<Hurtbox>().ConfirmHitEvent += (_, _, data) => dealt = data.Damage;
            if (seed.HasValue)
            {
                Random.InitState(seed.Value);
            }
            claw.enabled = true;
            HitRig.Sweep(claw.GetComponentInChildren<Hitbox>());
            return dealt;
        }

        private static void Press(string action, int frames)
        {
            PlayerRig.Action("Player/" + action).Press();
            Engine.Run(frames);
        }

        private static void Curse(ChallengeOrbData.ChallengeType type)
        {
            PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbPickUpData(
                Resources.Load<ChallengeOrbData>("ChallengeOrbData/" + type), Resources.Load<ChallengeBuffData>("ChallengeBuffData/AttackBoost"), 0));
        }

        private float GuardMeter => Host.Get<float>(player.GetComponent<PlayerGuard>(), "currentGuardMeter");

        // Raw 40 less the Struggler's defence (x0.806) is 33 unguarded; the band floors it at 20.
        [Theory]
        [InlineData(true, 1f, 0)]    // a held block with a weapon takes it all on the guard
        [InlineData(false, 1f, 20)]  // bare hands let half through (16), lifted to the band's floor
        [InlineData(true, 50f, 30)]  // a force past the meter (5) breaks the guard: |5-50|/50 = 0.9 goes through
        public void A_held_guard_lets_through_its_share_of_the_hit(bool armed, float force, int expected)
        {
            if (!armed)
            {
                Press("EquipUnarmed", 2);
                PlayerRig.Action("Player/EquipUnarmed").Release();
                Engine.Run(60);
            }
            // Held past the 0.4 s parry window.
            Press("Block", 40);

            Assert.Equal(expected, Claw(40, force));
            Assert.Equal(1f - expected / 100f, health.GetHealthRatio(), 3);
            AssertNoExceptions();
        }

        // EnemyCrit (25) crits when the 1-100 roll is under 25: seed 45 rolls 24, seed 1 rolls 25.
        [Theory]
        [InlineData(45, 49)]
        [InlineData(1, 33)]
        public void Enemy_crit_multiplies_an_enemy_hit_by_one_and_a_half_under_its_chance(int seed, int expected)
        {
            Curse(ChallengeOrbData.ChallengeType.EnemyCrit);

            Assert.Equal(expected, Claw(40, seed: seed));
        }

        [Fact]
        public void Crushing_blows_make_a_blocked_enemy_hit_cost_a_quarter_more_guard()
        {
            Curse(ChallengeOrbData.ChallengeType.CrushingBlows);
            Press("Block", 40);

            Claw(40, 2f);

            Assert.Equal(5f - 2f * 1.25f, GuardMeter, 3);
        }

        // Claw 70 leaves 43%, claw 40 leaves 67%.
        [Theory]
        [InlineData(true, 70, 1f)]
        [InlineData(true, 40, 0.67f)]
        [InlineData(false, 70, 0.43f)]
        public void Regenerator_refills_health_after_five_seconds_at_or_below_half(bool regenerator, int damage, float expected)
        {
            if (regenerator)
            {
                Global.SessionProgressData.SpecialPerks.Add(PerkDataEquip.EquipPerkType.Regenerator);
                PlayerLogic.Player.RefreshPerks();
            }
            Claw(damage);
            float hurt = health.GetHealthRatio();

            Engine.Run(270);
            Assert.Equal(hurt, health.GetHealthRatio());
            Engine.Run(60);
            Assert.Equal(expected, health.GetHealthRatio(), 3);
            AssertNoExceptions();
        }
    }
}
