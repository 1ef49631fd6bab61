/*
 * Tests the player's guard against an enemy weapon swept through the body. A held block keeps
 * health, charges the hit to the guard meter and recharges after release, and a block pressed one
 * frame before the hit parries. A hard hit breaks a raised guard or causes a flinch, and the
 * CrushingBlows orb makes a blocked bolt cost more guard.
 */
using HitDetection;
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class GuardTests : CombatTest
    {
        /// <summary>An enemy's weapon swinging through the player's body.</summary>
        private void EnemyHit(float force)
        {
            HitboxActivator weapon = Tests.Hits.HitRig.Attacker("EnemyWeapon", 10, null, Player.transform.position);
            HitData hitData = weapon.HitData;
            // HitData is read, changed and written back, which sets the force whether HitData is a
            // struct or a class.
            hitData.Force = force;
            weapon.HitData = hitData;
            weapon.SetHitSource(HitSource.Enemy, "Enemy");
            weapon.enabled = true;
            // Only the first of the weapon's hitboxes is swept through the player.
            Tests.Hits.HitRig.Sweep(Host.Get<Hitbox[]>(weapon, "hitboxes")[0]);
        }

        private float GuardMeter => Host.Get<float>(Player.GetComponent<PlayerGuard>(), "currentGuardMeter");

        [Fact]
        public void ABlockTakesTheHitOnTheGuardWhichRechargesAfter()
        {
            Begin(PlayerRig.Sword("Sword", 10));
            float health = PlayerLogic.Player.PlayerHealth.GetHealthRatio();
            Input("Block").Press();
            // Forty frames make this a held block, unlike the parry test, which hits one frame
            // after the press.
            Host.StepUntil(() => false, 40);

            EnemyHit(2f);
            Assert.Equal(health, PlayerLogic.Player.PlayerHealth.GetHealthRatio());
            // A force-2 hit leaves the meter at 3, to two decimals; the recharge below must bring
            // it back to 5 within 200 frames.
            Assert.Equal(3f, GuardMeter, 2);
            Assert.Equal("Block", IKState);

            Input("Block").Release();
            Host.StepUntil(() => false, 10);
            Assert.False(IK.GetBool("Blocking"));
            // After release the Blocking flag drops, and the clip's end takes the player out of
            // the block action.
            PlayerRig.EndClip(Player);
            Assert.False(PlayerActionController.InAction<PlayerActionBlock>());
            Assert.True(Host.StepUntil(() => GuardMeter >= 5f, 200));
            AssertNoExceptions();
        }

        [Fact]
        public void ABlockJustPressedParriesWithSlowMotion()
        {
            Begin(PlayerRig.Sword("Sword", 10));
            int parries = 0;
            System.Action onParry = () => parries++;
            // ParryEvent is static, so the handler is removed in finally to keep it from counting
            // parries in later tests.
            PlayerGuard.ParryEvent += onParry;
            try
            {
                Input("Block").Press();
                Engine.Step();

                EnemyHit(2f);
                Assert.Equal(1, parries);
                // A parry leaves the meter at 4.5, more than the 3 left by a held block.
                Assert.Equal(4.5f, GuardMeter, 2);
                Assert.Equal("Parry", IKState);
                Engine.Step();
                Assert.True(Time.timeScale < 1f);
                Assert.True(PlayerLogic.Player.JustParried);
            }
            finally
            {
                PlayerGuard.ParryEvent -= onParry;
            }
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(true, "Guard Break")]
        [InlineData(false, "Guard Flinch")]
        public void AHardHitBreaksARaisedGuardOrMakesThePlayerFlinch(bool blocking, string state)
        {
            Begin(PlayerRig.Sword("Sword", 10));
            if (blocking)
            {
                Input("Block").Press();
            }
            Host.StepUntil(() => false, 30);

            EnemyHit(10f);
            // One frame after a force-10 hit, the player is in Guard Break when blocking and in
            // Guard Flinch otherwise.
            Engine.Step();

            Assert.Equal(state, IKState);
            AssertNoExceptions();
        }

        [Fact]
        public void UnderCrushingBlowsABlockedEnemyBoltCostsAQuarterMoreGuard()
        {
            Begin(PlayerRig.Sword("Sword", 10));
            PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbs.ChallengeOrbPickUpData(
                Resources.Load<ChallengeOrbs.ChallengeOrbData>("ChallengeOrbData/CrushingBlows"), Resources.Load<ChallengeOrbs.ChallengeBuffData>("ChallengeBuffData/AttackBoost"), 0));
            Input("Block").Press();
            Host.StepUntil(() => false, 40);

            // A spitter's mouth at the player spits its bolt (the spit clip's event) into the player's body.
            GameObject spitter = Host.Build("Spitter", go => Host.Add<SpawnProjectile>(go, ("projectilePrefab", EnemyRig.Bolt()), ("origin", go.transform)));
            spitter.transform.position = Player.transform.position;
            spitter.GetComponent<SpawnProjectile>().UnityEvent_SpawnProjectile();
            Tests.Hits.HitRig.Sweep(Object.FindObjectOfType<Projectile>().Hitbox);

            // The meter drops from 5 by 1.25, a quarter more than 1, checked to three decimals.
            Assert.Equal(5f - 1.25f, GuardMeter, 3);
            AssertNoExceptions();
        }

        private string IKState
        {
            get
            {
                // The names are checked in order against layer 0's current state; the first match
                // is returned, or null when the state is none of them.
                foreach (string name in new[] { "Block", "Parry", "Guard Break", "Guard Flinch", "Ready Block" })
                {
                    if (IK.GetCurrentAnimatorStateInfo(0).IsName(name))
                    {
                        return name;
                    }
                }
                return null;
            }
        }
    }
}
