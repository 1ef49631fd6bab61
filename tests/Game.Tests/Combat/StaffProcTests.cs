/*
 * Checks staff weapons end to end: a heavy attack casts the staff's projectile or special and
 * spends durability, a light attack casts nothing, Ability and Block set off parry procs, and a
 * blood ritual hurts enemies near the player. Specials and rituals are built on their own prefab,
 * passed to PlayerRig.Staff, then parented under the staff's Caster child. Casting always goes
 * through a held swing followed by forced HeavyAttack and CastSpell clip events, so no test
 * depends on animation timing.
 */
using HitDetection;
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class StaffProcTests : CombatTest
    {
        /// <summary>A staff whose caster holds a blood ritual: its snare trigger and effect.</summary>
        internal static WeaponPickUp BloodRitualStaff()
        {
            GameObject ritualPrefab = Host.Prefab("Ritual", null);
            GameObject root = Host.Child(ritualPrefab, "Root", typeof(SphereCollider));
            // As a trigger, the sphere reports overlaps instead of pushing enemies away.
            root.GetComponent<SphereCollider>().isTrigger = true;
            ParticleSystem snare = Host.Prefab("Snare", p => p.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
            Host.Add<StatusLogic.StatusTriggerSlowBloodRitual>(root, ("BloodSnareEffectsPlayer", Host.Add<EffectsPlayer>(root, ("particleEffect", snare))));
            var ritual = Host.Add<SpecialProjectiles.BloodRitual>(ritualPrefab, ("rootTransform", root.transform));
            WeaponPickUp prefab = PlayerRig.Staff("Staff", ritual);
            // worldPositionStays is false, so the ritual keeps its local placement under Caster.
            ritualPrefab.transform.SetParent(prefab.transform.Find("Caster"), false);
            return prefab;
        }

        /// <summary>
        /// Holding Swing for 50 steps is what makes the attack heavy; ALightAttackDoesNotCast uses
        /// a single tap instead. The final step applies the release.
        /// </summary>
        private static void HeavySwing()
        {
            Input("Swing").Press();
            Host.StepUntil(() => false, 50);
            Input("Swing").Release();
            Engine.Step();
        }

        [Fact]
        public void AStaffsHeavyAttackCastsItsProjectileAndSpendsDurability()
        {
            Begin(PlayerRig.Staff("Staff", PlayerRig.ProjectilePrefab("Bolt", 15)));
            PlayerRig.Procs();
            DurabilityStats durability = PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp.DurabilityStats;
            int full = durability.CurrentDurability;

            HeavySwing();
            Clip("BeginActiveFrames", "HeavyAttack");
            // Both forced events come before the projectile is looked for. The light-attack test
            // forces CastSpell too, yet expects no projectile.
            Clip("PerformAction", "CastSpell");

            Projectile bolt = Assert.Single(Object.FindObjectsOfType<Projectile>());
            // The bolt's collider must already be on, and ten steps later the bolt must have
            // moved.
            Assert.True(bolt.Hitbox.MyColliders[0].enabled);
            Assert.True(durability.CurrentDurability < full);
            Vector3 start = bolt.transform.position;
            Host.StepUntil(() => false, 10);
            Assert.True(Vector3.Distance(start, bolt.transform.position) > 0f);
            AssertNoExceptions();
        }

        [Fact]
        public void ALightAttackDoesNotCast()
        {
            Begin(PlayerRig.Staff("Staff", PlayerRig.ProjectilePrefab("Bolt", 15)));
            PlayerRig.Procs();

            Tap("Swing");
            Clip("BeginActiveFrames", "RightSwing");
            // CastSpell is forced here as well, so the missing projectile comes from the swing
            // being light, not from a missing event.
            Clip("PerformAction", "CastSpell");

            Assert.Empty(Object.FindObjectsOfType<Projectile>());
            AssertNoExceptions();
        }

        [Fact]
        public void ABlockSetsOffTheParryStunAndBattleCryThePerfectParryExplosion()
        {
            Begin(PlayerRig.Sword("Sword", 10), "BattleCry");
            ProcController procs = PlayerRig.Procs();
            Engine.Step();
            Hitbox explosion = Host.Get<Hitbox>(procs, "parryExplosionHitbox");
            // The target sits at the player's OffsetPos so that a sweep of the explosion reaches
            // it.
            Hurtbox target = Tests.Hits.HitRig.Target("Enemy", PlayerLogic.Player.OffsetPos);
            int damage = 0;
            target.ConfirmHitEvent += (_, _, hit) => damage = hit.Damage;

            // Tapping Ability must switch the parry explosion on at once. Sweeping it over the
            // target proves that it deals damage.
            Tap("Ability");
            Assert.True(explosion.gameObject.activeSelf);
            Tests.Hits.HitRig.Sweep(explosion);
            Assert.True(damage > 0);

            // After 40 steps, Block is held for 40 more. A standalone enemy weapon is then made at
            // the player's position and swept, so the blow meets the raised guard.
            Host.StepUntil(() => false, 40);
            Input("Block").Press();
            Host.StepUntil(() => false, 40);
            HitboxActivator weapon = Tests.Hits.HitRig.Attacker("EnemyWeapon", 10, null, PlayerLogic.Player.Transform.position);
            weapon.enabled = true;
            Tests.Hits.HitRig.Sweep(Host.Get<Hitbox[]>(weapon, "hitboxes")[0]);
            Assert.True(Host.Get<Hitbox>(procs, "parryStunHitbox").gameObject.activeSelf);
            AssertNoExceptions();
        }
    
        [Theory]
        [InlineData(typeof(SpecialProjectiles.SpectralMace))]
        [InlineData(typeof(SpecialProjectiles.SpiritDrill))]
        [InlineData(typeof(SpecialProjectiles.BloodCross))]
        public void AStaffSpecialStrikesWithItsHitboxAndSpendsDurability(System.Type special)
        {
            // Each special is built on a bare body with a Rigidbody, a capsule and a Hitbox.
            // SpectralMace gets an AraTrail, SpiritDrill gets its DrillHitboxes array, and
            // BloodCross gets a hitboxes array. All but BloodCross also get an EffectsPlayer with
            // sparks.
            GameObject holder = Host.Prefab("Holder", null);
            GameObject body = Host.Child(holder, special.Name, typeof(Rigidbody), typeof(CapsuleCollider));
            Hitbox hitbox = Host.Add<Hitbox>(body, ("myColliders", new System.Collections.Generic.List<Collider> { body.GetComponent<CapsuleCollider>() }));
            var projectile = (ProjectileBase)body.AddComponent(special);
            projectile.HitData = HitData.Default;
            if (special == typeof(SpecialProjectiles.SpectralMace))
            {
                Host.Set(projectile, "MaceWeaponTrail", body.AddComponent<Ara.AraTrail>());
            }
            else
            {
                Host.Set(projectile, special == typeof(SpecialProjectiles.SpiritDrill) ? "DrillHitboxes" : "hitboxes", new[] { hitbox });
            }
            if (special != typeof(SpecialProjectiles.BloodCross))
            {
                ParticleSystem sparks = Host.Prefab("Sparks", p => p.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
                Host.Set(projectile, "EffectsPlayer", Host.Add<EffectsPlayer>(body, ("particleEffect", sparks)));
            }
            WeaponPickUp prefab = PlayerRig.Staff("Staff", projectile);
            body.transform.SetParent(prefab.transform.Find("Caster"), false);
            Host.Prepare(prefab.gameObject);
            Begin(prefab);
            PlayerRig.Procs();
            WeaponPickUp staff = PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp;
            // The special is found on the equipped staff with includeInactive true, so it is found
            // whether or not its object is active yet.
            Hitbox live = staff.GetComponentInChildren(special, true).GetComponent<Hitbox>();
            int full = staff.DurabilityStats.CurrentDurability;

            HeavySwing();
            Clip("BeginActiveFrames", "HeavyAttack");
            Clip("PerformAction", "CastSpell");
            Host.StepUntil(() => false, 20);

            // The target sits at the centre of the live hitbox's first collider, so the sweep
            // overlaps it.
            Hurtbox target = Tests.Hits.HitRig.Target("Enemy", live.MyColliders[0].bounds.center);
            int damage = 0;
            target.ConfirmHitEvent += (_, _, hit) => damage = hit.Damage;
            Tests.Hits.HitRig.Sweep(live);
            Assert.True(damage > 0);
            Assert.True(staff.DurabilityStats.CurrentDurability < full);
            AssertNoExceptions();
        }
    
        [Fact]
        public void ABloodRitualSnaresTheEnemiesInRangeAndBurstsThemOnTheCast()
        {
            WeaponPickUp prefab = BloodRitualStaff();
            Host.Prepare(prefab.gameObject);
            Begin(prefab);
            // The enemy stands 1.5 units ahead of the player, the range the ritual's snare is
            // expected to cover.
            EnemyLogic.EnemyBehaviour enemy = EnemyRig.Build(PlayerLogic.Player.Transform.position + new Vector3(0f, 0f, 1.5f));
            var receiver = enemy.GetComponent<EnemyLogic.EnemyHitReceiver>();
            int hits = 0;
            receiver.HitReceivedEvent += _ => hits++;
            DurabilityStats durability = PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp.DurabilityStats;

            Input("Swing").Press();
            Host.StepUntil(() => false, 50);
            // Durability is sampled after the charge but before the release, so any drop belongs
            // to the cast itself.
            int beforeCast = durability.CurrentDurability;
            Input("Swing").Release();
            Engine.Step();
            Clip("BeginActiveFrames", "HeavyAttack");
            Clip("PerformAction", "CastSpell");

            Assert.True(hits > 0);
            Assert.True(durability.CurrentDurability < beforeCast);
            AssertNoExceptions();
        }
    }
}
