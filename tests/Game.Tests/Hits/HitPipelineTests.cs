/*
 * Drives hits through the pipeline by hand. Each test builds attackers and targets with HitRig,
 * subscribes to a hurtbox's events through Record, enables the HitboxActivator and calls
 * HitRig.Sweep. Sweep sends the hitbox one OnCollisionEnter for each overlapping live collider
 * that is not on its own body. The assertions read the damage lists the handlers filled, so they
 * check how many hits one activation lets through, which hurtbox a HitFilter blocks and how
 * DamageMultiplier scales damage.
 */
using System.Collections.Generic;
using HitDetection;
using UnityEngine;
using Xunit;

namespace Tests.Hits
{
    public class HitPipelineTests : GameTest
    {
        /// <summary>
        /// Returns a list filled with the damage of every ProcessHitDataEvent; when a list is
        /// passed, ConfirmHitEvent damage goes into it too.
        /// </summary>
        private static List<int> Record(Hurtbox hurtbox, List<int> confirmed = null)
        {
            var processed = new List<int>();
            hurtbox.ProcessHitDataEvent += args => processed.Add(args.HitData.Damage);
            if (confirmed != null)
            {
                hurtbox.ConfirmHitEvent += (collision, hitbox, hitData) => confirmed.Add(hitData.Damage);
            }
            return processed;
        }

        [Fact]
        public void An_armed_hitbox_hits_a_hurtbox_once_per_activation()
        {
            HitboxActivator sword = HitRig.Attacker("Sword", 10);
            Hitbox hitbox = sword.GetComponentInChildren<Hitbox>();
            Hurtbox dummy = HitRig.Target("Dummy", Vector3.zero, receivers: 2);
            var confirmed = new List<int>();
            List<int> processed = Record(dummy, confirmed);
            Engine.Step();

            // Attacker leaves the activator disabled, so this sweep must produce nothing.
            HitRig.Sweep(hitbox);
            Assert.Empty(processed);

            sword.enabled = true;
            // With two receivers, each sweep delivers two collisions, four in all here, yet only
            // one hit is processed and confirmed.
            HitRig.Sweep(hitbox);
            HitRig.Sweep(hitbox);
            Assert.Equal(new[] { 10 }, processed);
            Assert.Equal(new[] { 10 }, confirmed);

            // Disabling and re-enabling starts a new activation, which may hit the same target
            // again.
            sword.enabled = false;
            HitRig.Sweep(hitbox);
            sword.enabled = true;
            HitRig.Sweep(hitbox);
            Assert.Equal(new[] { 10, 10 }, confirmed);
            AssertNoExceptions();
        }

        [Fact]
        public void A_hit_filter_keeps_an_owner_from_hitting_itself()
        {
            HitboxActivator claw = null;
            Hurtbox own = null;
            Host.Build("Brute", go =>
            {
                claw = HitRig.Attacker("Claw", 10, go.transform);
                own = HitRig.Target("Body", Vector3.zero, parent: go.transform);
                // The filter sits on the root shared by the claw and its own body; Other overlaps
                // the same spot but lies outside that root.
                go.AddComponent<HitFilter>();
            });
            Hurtbox other = HitRig.Target("Other", Vector3.zero);
            List<int> ownHits = Record(own);
            List<int> otherHits = Record(other);

            claw.enabled = true;
            HitRig.Sweep(claw.GetComponentInChildren<Hitbox>());

            Assert.Empty(ownHits);
            Assert.Equal(new[] { 10 }, otherHits);
            AssertNoExceptions();
        }

        [Fact]
        public void The_damage_multiplier_applies_once_to_each_hitbox()
        {
            HitboxActivator claws = HitRig.Attacker("Claws", 10, null, new Vector3(-5f, 0f, 0f), new Vector3(5f, 0f, 0f));
            claws.DamageMultiplier = 1.5f;
            List<int> left = Record(HitRig.Target("Left", new Vector3(-5f, 0f, 0f)));
            List<int> right = Record(HitRig.Target("Right", new Vector3(5f, 0f, 0f)));

            claws.enabled = true;
            foreach (Hitbox hitbox in claws.GetComponentsInChildren<Hitbox>())
            {
                HitRig.Sweep(hitbox);
            }

            // 10 × 1.5 = 15 on each side, so the multiplier is not applied again for the second
            // hitbox.
            Assert.Equal(new[] { 15 }, left);
            Assert.Equal(new[] { 15 }, right);
        }
    }
}
