/*
 * Drives ProcController's perk procs through a live player and checks what they leave behind:
 * crosses, projectiles, parry hitboxes, frozen or maimed enemies, health and item durability. Each
 * test starts with BeginWith, then presses inputs, forces animation clip events with Clip, and
 * sweeps hitboxes by hand, so hits land at once instead of waiting for physics or animation
 * timing. The shared procs field lets a test read ProcController's private parry hitboxes. Every
 * test ends by asserting that no exceptions were logged.
 */
using EnemyLogic;
using HitDetection;
using PlayerLogic;
using SpecialProjectiles;
using UnityEngine;
using Xunit;
using Perk = PerkDataEquip.EquipPerkType;

namespace Tests.Combat
{
    /// <summary>ProcController's procs, each set off by a perk of worn equipment or a permanent one.</summary>
    public class ProcTests : CombatTest
    {
        /// <summary>
        /// Set by BeginWith. The Judgment and Quake test reads this controller's private fields
        /// through Host.Get.
        /// </summary>
        private ProcController procs;

        /// <summary>
        /// The first perk goes on armor and every later one asks for the helmet slot, so callers
        /// pass at most two. With no perks, as in the Shared Misery test, only the sword-wielding
        /// player and the controller are set up.
        /// </summary>
        private void BeginWith(params Perk[] perks)
        {
            Begin(PlayerRig.Sword("Sword", 1000));
            procs = PlayerRig.Procs();
            // The step comes before any Wear call, so perks are put on a player that has already
            // run one frame.
            Engine.Step();
            for (int i = 0; i < perks.Length; i++)
            {
                PlayerRig.Wear(perks[i], i == 0 ? Equipment.EquipmentType.Armor : Equipment.EquipmentType.Helmet);
            }
        }

        /// <summary>
        /// Puts a fresh enemy hurtbox at the given point, sweeps the hitbox over it and returns the
        /// damage of the last confirmed hit, or 0 if nothing was confirmed. Callers treat a result
        /// above 0 as the hit landing. Each call makes a new target, so two calls mean two separate
        /// enemies.
        /// </summary>
        private static int Strike(Hitbox hitbox, Vector3 at)
        {
            Hurtbox target = Tests.Hits.HitRig.Target("Enemy", at);
            int damage = 0;
            target.ConfirmHitEvent += (_, _, hit) => damage = hit.Damage;
            Tests.Hits.HitRig.Sweep(hitbox);
            return damage;
        }

        [Fact]
        public void SinWardRaisesOneBloodCrossThatStrikesUntilTheItemComesOff()
        {
            BeginWith(Perk.SinWard);
            // A second SinWard item in a third slot must not raise a second cross: Assert.Single
            // counts every BloodCross in the scene.
            Equipment second = PlayerRig.Wear(Perk.SinWard, Equipment.EquipmentType.Boots);

            BloodCross cross = Assert.Single(Object.FindObjectsOfType<BloodCross>());
            // The cross hangs under the player's persistent spell parent, not under either item.
            Assert.Same(PlayerLogic.Player.PersistentSpellParent, cross.transform.parent);
            Hitbox hitbox = cross.GetComponentInChildren<Hitbox>();
            Assert.True(Strike(hitbox, hitbox.MyColliders[0].bounds.center) > 0);

            // Removing only the second item must leave the cross alive, because Unity's bool check
            // on the object is true until it is destroyed. Only after the last SinWard item comes
            // off, and one step has passed, must it read as destroyed.
            PlayerLogic.Player.PlayerInventory.UnEquip(second);
            Assert.True(cross);
            PlayerLogic.Player.PlayerInventory.UnEquip(PlayerLogic.Player.PlayerInventory.Equipment[0]);
            Engine.Step();
            Assert.False(cross);
            AssertNoExceptions();
        }

        [Fact]
        public void IcyVeinsFreezesAnEnemyWhoseBlowIsBlockedAndWearsTheItem()
        {
            BeginWith(Perk.IcyVeins);
            Equipment item = PlayerLogic.Player.PlayerInventory.Equipment[0];
            int full = item.DurabilityStats.CurrentDurability;
            // The enemy stands one unit in front of the player, so its blade can be moved onto the
            // player.
            EnemyBehaviour enemy = EnemyRig.Build(Player.transform.position + Player.transform.forward);
            // Block is held for 40 steps so the guard is up before the blow. The predicate is
            // never true, so the step count alone sets the wait.
            Input("Block").Press();
            Host.StepUntil(() => false, 40);

            HitboxActivator weapon = EnemyRig.Weapon(enemy);
            // The blade is read from the activator's private hitboxes array, moved onto the player
            // and swept directly. This makes the blow land without the enemy's own attack
            // animation.
            Hitbox blade = Host.Get<Hitbox[]>(weapon, "hitboxes")[0];
            blade.transform.position = Player.transform.position;
            weapon.enabled = true;
            Tests.Hits.HitRig.Sweep(blade);

            Assert.True(enemy.GetComponent<EnemyHitReceiver>().IsFrozen);
            // A lower durability shows that the proc charged the armor it came from.
            Assert.True(item.DurabilityStats.CurrentDurability < full);
            AssertNoExceptions();
        }

        [Fact]
        public void JudgmentAndQuakeGoOffOnceAnAttackHowManyTargetsItHits()
        {
            // Judgment goes on armor and Quake on the helmet. Durability is tracked on the
            // Judgment item only.
            BeginWith(Perk.Judgment, Perk.Quake);
            Equipment judgment = PlayerLogic.Player.PlayerInventory.Equipment[0];
            int full = judgment.DurabilityStats.CurrentDurability;
            Hitbox blade = PlayerWeaponController.EquippedWeaponContainer.MainHandContent.weaponHitbox;

            Tap("Swing");
            // Forcing RightSwing's BeginActiveFrames event makes the blade count as attacking
            // without waiting for the animation.
            Clip("BeginActiveFrames", "RightSwing");
            Strike(blade, blade.transform.position);
            // After the first hit, afterOne must be below full. The second target sits 0.01 higher
            // and still takes damage, yet durability must stay at afterOne: one charge per attack,
            // however many targets it hits.
            int afterOne = judgment.DurabilityStats.CurrentDurability;
            Assert.True(Strike(blade, blade.transform.position + Vector3.up * 0.01f) > 0);

            // Both parry hitboxes being active shows that the two procs fired.
            Assert.True(Host.Get<Hitbox>(procs, "parryExplosionHitbox").gameObject.activeSelf);
            Assert.True(Host.Get<Hitbox>(procs, "parryStunHitbox").gameObject.activeSelf);
            Assert.True(afterOne < full);
            Assert.Equal(afterOne, judgment.DurabilityStats.CurrentDurability);
            AssertNoExceptions();
        }

        [Fact]
        public void VolatilityBlowsUpAnEnemyKilledAndWearsTheItem()
        {
            BeginWith(Perk.Volatility);
            Equipment item = PlayerLogic.Player.PlayerInventory.Equipment[0];
            int full = item.DurabilityStats.CurrentDurability;
            Hitbox blade = PlayerWeaponController.EquippedWeaponContainer.MainHandContent.weaponHitbox;
            // The enemy sits half a unit below the blade, so one sweep reaches it.
            EnemyRig.Build(blade.transform.position - new Vector3(0f, 0.5f, 0f));
            Host.StepUntil(() => false, 20);

            Tap("Swing");
            Clip("BeginActiveFrames", "RightSwing");
            Random.InitState(2); // the kill's Volatility roll comes under one half
            // This single sweep must kill the enemy for Volatility to roll at all.
            Tests.Hits.HitRig.Sweep(blade);
            // The blast may appear some steps after the kill, so this waits up to 60 steps.
            // Exactly one projectile is then expected.
            Host.StepUntil(() => Object.FindObjectsOfType<Projectile>().Length > 0, 60);

            Projectile blast = Assert.Single(Object.FindObjectsOfType<Projectile>());
            Assert.StartsWith("Explosion", blast.name);
            Assert.True(item.DurabilityStats.CurrentDurability < full);
            AssertNoExceptions();
        }

        [Fact]
        public void SharedMiseryTearsAPartOffAnEnemyBesideOneKilled()
        {
            BeginWith();
            // Shared Misery is a permanent perk, so it is enabled by giving it an entry in
            // PermanentPerkLevels instead of wearing an item.
            PlayerLogic.Player.PlayerStats.PermanentPerkLevels[PerkDataPermanent.PermanentPerkType.SharedMisery] = 0;
            Hitbox blade = PlayerWeaponController.EquippedWeaponContainer.MainHandContent.weaponHitbox;
            ((BoxCollider)blade.MyColliders[0]).size = Vector3.one * 0.1f;
            Vector3 at = blade.transform.position - new Vector3(0f, 0.5f, 0f);
            Host.Build("EnemyObserver", go => go.AddComponent<EnemyObserver>());
            EnemyRig.Build(at);
            EnemyBehaviour beside = EnemyRig.Build(at + new Vector3(0.45f, 0f, 0f));
            Host.StepUntil(() => false, 20);

            Tap("Swing");
            Clip("BeginActiveFrames", "RightSwing");
            Tests.Hits.HitRig.Sweep(blade);

            // The neighbour must survive but lose at least one severed body part.
            Assert.False(beside.GetComponent<EnemyHitReceiver>().IsDead);
            Assert.Contains(beside.GetComponentsInChildren<BodyPart>(), p => p.IsSevered);
            AssertNoExceptions();
        }

        [Fact]
        public void BloodyPalmsHeavyPunchPaysHealthForItsOrbsAndGetsMostOfItBackAsTheyEnd()
        {
            BeginWith(Perk.BloodyPalm);
            // Switches to unarmed, waits 30 steps and ends the player's running clip, so the punch
            // starts fresh.
            Tap("EquipUnarmed");
            Host.StepUntil(() => false, 30);
            PlayerRig.EndClip(Player);
            PlayerHealth health = PlayerLogic.Player.PlayerHealth;

            // Holding Swing for 50 steps and then releasing makes the heavy punch. The extra step
            // lets the release take effect.
            Input("Swing").Press();
            Host.StepUntil(() => false, 50);
            Input("Swing").Release();
            Engine.Step();
            Clip("BeginActiveFrames", "HeavyPunch");
            // paid is the health ratio right after the punch's active frames, once the orb cost
            // has been taken.
            float paid = health.GetHealthRatio();
            Assert.NotEmpty(Object.FindObjectsOfType<Projectile>());
            Assert.True(Host.StepUntil(() => Object.FindObjectsOfType<Projectile>().Length == 0, 900));

            Assert.True(paid < 1f);
            // At least 70% of the health paid must come back, and at least 10% must stay lost.
            // Example: paid 0.9 gives a range of 0.97 to 0.99.
            Assert.InRange(health.GetHealthRatio(), paid + (1f - paid) * 0.7f, 1f - (1f - paid) * 0.1f);
            AssertNoExceptions();
        }

        [Fact]
        public void BloodyPalmWithEchoHealsOnlyOnceForItsTwoOrbs()
        {
            BeginWith(Perk.BloodyPalm, Perk.Echo);
            Tap("EquipUnarmed");
            Host.StepUntil(() => false, 30);
            PlayerRig.EndClip(Player);
            PlayerHealth health = PlayerLogic.Player.PlayerHealth;
            // cost is the integer damage that equals 5% of max health.
            int cost = health.GetHealthRatioDamage(0.05f);

            Input("Swing").Press();
            Host.StepUntil(() => false, 50);
            Input("Swing").Release();
            Engine.Step();
            Clip("BeginActiveFrames", "HeavyPunch");
            // With Echo, two orbs must exist at once within 120 steps.
            Assert.True(Host.StepUntil(() => Object.FindObjectsOfType<Projectile>().Length == 2, 120));
            Assert.True(Host.StepUntil(() => Object.FindObjectsOfType<Projectile>().Length == 0, 900));

            // The expectation allows one payment of cost and one refund of floor(cost*0.8). With
            // cost 20, 20-16 = 4 damage stays lost; a second refund would leave health above this.
            float expected = 1f - health.GetDamageHealthRatio(cost - Mathf.FloorToInt(cost * 0.8f));
            Assert.Equal(expected, health.GetHealthRatio(), 4);
            AssertNoExceptions();
        }

        [Fact]
        public void InnerFireKicksAFireballWhichFractureSplitsInThree()
        {
            BeginWith(Perk.InnerFire, Perk.Fracture);

            // Ten steps after the kick must be enough for Fracture's split: exactly three
            // projectiles, all named Fireball.
            Tap("Kick");
            Host.StepUntil(() => false, 10);

            Projectile[] fireballs = Object.FindObjectsOfType<Projectile>();
            Assert.Equal(3, fireballs.Length);
            Assert.All(fireballs, f => Assert.StartsWith("Fireball", f.name));
            AssertNoExceptions();
        }
    }
}
