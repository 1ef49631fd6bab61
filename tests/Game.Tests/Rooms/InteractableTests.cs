/*
 * Exercises room interactables (levers with doors, breakable objects, drop chests, traps and
 * moving platforms) in a built test world. Each test calls RoomsRig.World, assembles objects
 * through Host, advances frames with Engine.Run or Engine.Step, then asserts the resulting state
 * and that no exceptions were logged. SpawnDropChest is the shared setup for the chest tests: it
 * fixes the loot table, the player's essence and the random seed before spawning.
 */
using System.Linq;
using HitDetection;
using PlayerLogic;
using Tests.Hits;
using UnityEngine;
using Xunit;

namespace Tests.Rooms
{
    public class InteractableTests : GameTest
    {
        /// <summary>
        /// The lever is parented under its own "LeverStand" object; door may be null, as the
        /// treasure-lever test passes it.
        /// </summary>
        private static Lever Lever(Door door, bool treasureChest)
        {
            GameObject stand = Host.Build("LeverStand", null);
            return Host.Build("Lever", go =>
            {
                go.AddComponent<BoxCollider>();
                Host.Add<Lever>(go, ("leverAnimator", go.AddComponent<Animator>()), ("door", door), ("treasureChest", treasureChest));
            }, stand.transform).GetComponent<Lever>();
        }

        [Fact]
        public void ALeverOpensItsDoorAndClosesItAgain()
        {
            RoomsRig.World();
            Door door = Host.Build("Door", go => go.AddComponent<Door>()).GetComponent<Door>();
            Lever lever = Lever(door, false);
            // Sixty frames let the built objects start before the first toggle.
            Engine.Run(60);

            lever.Toggle();
            // 120 frames give the lever and door time to finish moving before the asserts.
            Engine.Run(120);

            Assert.True(lever.IsUp);
            Assert.True(door.IsOpen);
            // The open door's local height should be 2, compared to one decimal place.
            Assert.Equal(2f, door.transform.localPosition.y, 1);
            Assert.True(lever.GetComponent<Collider>().enabled);

            // A second toggle reverses the first, closing the door.
            lever.Toggle();
            Engine.Run(120);

            Assert.False(lever.IsUp);
            Assert.False(door.IsOpen);
            AssertNoExceptions();
        }

        [Fact]
        public void ATreasureLeverDropsEquipment()
        {
            RoomsRig.World();
            // The loot table holds one boots prefab and no weapons; that boots item is what the
            // treasure lever is expected to drop.
            RoomsRig.Loot(new[] { RoomsRig.EquipmentPrefab("Boots", Equipment.EquipmentType.Boots) }, new GameObject[0]);
            Lever lever = Lever(null, true);
            Engine.Run(60);

            lever.Toggle();
            Engine.Step();

            Assert.NotNull(Object.FindObjectOfType<Equipment>());
            AssertNoExceptions();
        }

        [Fact]
        public void AHitBreaksABreakableObjectWhichDropsEssence()
        {
            RoomsRig.World();
            // The fragments prefab has one physics piece, a child with a box collider and
            // rigidbody.
            Transform fragments = Host.Prefab("Fragments", go => Host.Child(go, "Piece", typeof(BoxCollider), typeof(Rigidbody))).transform;
            GameObject urn = Host.Build("Urn", go =>
            {
                // The urn sits at z = 3, the same point the attacker is placed at below, so the
                // swept hitbox overlaps it.
                go.transform.position = new Vector3(0f, 0f, 3f);
                Host.Add<Hurtbox>(go, ("hitReceivers", new System.Collections.Generic.List<HitReceiver>()));
                Host.Child(go, "Receiver", typeof(BoxCollider), typeof(Rigidbody), typeof(HitReceiver));
                Host.Add<BreakableObject>(go, ("fragments", fragments), ("breakSfx", RoomsRig.Sfx("Break")), ("LinkedBreakableObjects", new BreakableObject[0]));
            });
            HitboxActivator attacker = HitRig.Attacker("Sword", 10, null, new Vector3(0f, 0f, 3f));

            // The attacker is enabled, its hitbox swept to register overlaps, then one step lets
            // the hit and break take effect.
            attacker.enabled = true;
            HitRig.Sweep(attacker.GetComponentInChildren<Hitbox>());
            Engine.Step();

            // Unity's overloaded == makes a destroyed object compare equal to null, so this checks
            // the urn was destroyed.
            Assert.True(urn == null);
            Assert.NotNull(Object.FindObjectOfType<Food>());
            AssertNoExceptions();
        }

        /// <summary>
        /// Builds the world and a chest prefab, then spawns loot from an "Enemy" at z = 2 with a
        /// chest weight of 1. The test fails unless the spawned chest's trigger collider is enabled
        /// within 60 steps.
        /// </summary>
        private static DropChest SpawnDropChest(DropChest.DropChestSpawnStyle style)
        {
            RoomsRig.World();
            DropChest chestPrefab = Host.Prefab("DropChest", go =>
            {
                var trigger = go.AddComponent<BoxCollider>();
                GameObject drop = Host.Child(go, "DropEffect", typeof(ParticleSystem));
                Host.Add<DropChest>(go, ("ChestAnimator", go.AddComponent<Animator>()), ("TriggerCollider", trigger),
                    ("PerkChestEffect", Host.Child(go, "PerkEffect")), ("DropEffect", drop.GetComponent<ParticleSystem>()),
                    ("Perk", Host.Child(go, "Perk")));
            }).GetComponent<DropChest>();
            RoomsRig.Loot(new[] { RoomsRig.EquipmentPrefab("Boots", Equipment.EquipmentType.Boots) }, new[] { RoomsRig.WeaponPrefab("Sword", 10) }, chestPrefab);
            // 1000 essence is more than the chest's price; the first chest test checks the balance
            // falls to 1000 minus the cost.
            PlayerInventory.Essence = 1000;
            // Seeding with 3 makes the spawn roll repeatable from run to run.
            Random.InitState(3);
            Transform spawned = LootController.SpawnLoot(Host.Build("Enemy", go => go.transform.position = new Vector3(0f, 0f, 2f)).transform,
                new LootSpawnOptions { DropChestSpawnWeight = 1f, DropChestSpawnStyle = style });
            DropChest chest = spawned.GetComponent<DropChest>();
            Assert.True(Host.StepUntil(() => chest.TriggerCollider.enabled, 60));
            return chest;
        }

        [Fact]
        public void ADropChestTakesItsPriceOpensAndRevealsLoot()
        {
            DropChest chest = SpawnDropChest(DropChest.DropChestSpawnStyle.Normal);
            int cost = chest.GetEssenceCost();

            // Weapons are counted before opening, so a higher count afterwards shows that a weapon
            // dropped.
            int items = Object.FindObjectsOfType<WeaponPickUp>().Length;

            chest.Activate();
            Engine.Step();
            chest.ShowLoot();
            Engine.Step();

            Assert.Equal(1000 - cost, PlayerInventory.Essence);
            // After ShowLoot and one step, the chest object is destroyed.
            Assert.True(chest == null);
            Assert.True(Object.FindObjectOfType<Equipment>() || Object.FindObjectsOfType<WeaponPickUp>().Length > items);
            AssertNoExceptions();
        }

        [Fact]
        public void ABossChestGivesRareLootForARollOfSixtyOrLess()
        {
            DropChest chest = SpawnDropChest(DropChest.DropChestSpawnStyle.Boss);
            // A snapshot of existing pickups and equipment lets the query below keep only the
            // newly dropped item; Single throws if there are none or several.
            var before = new System.Collections.Generic.HashSet<Object>(Object.FindObjectsOfType<WeaponPickUp>());
            before.UnionWith(Object.FindObjectsOfType<Equipment>());

            // Reseeding with 1 fixes the roll ShowLoot makes, so the asserted rarity repeats.
            Random.InitState(1);
            chest.ShowLoot();
            Engine.Step();

            ItemStats loot = Object.FindObjectsOfType<WeaponPickUp>().Where(w => !before.Contains(w)).Select(w => w.ItemStats)
                .Concat(Object.FindObjectsOfType<Equipment>().Where(e => !before.Contains(e)).Select(e => e.ItemStats)).Single();
            Assert.Equal(ItemStats.ItemRarity.Rare, loot.MyItemRarity);
            AssertNoExceptions();
        }

        [Fact]
        public void ADropChestStaysShutWithoutTheEssence()
        {
            RoomsRig.World();
            // This chest has no perk fields set, and with essence 0 Activate must not open it.
            GameObject go = Host.Build("DropChest", c =>
            {
                Host.Add<DropChest>(c, ("ChestAnimator", c.AddComponent<Animator>()), ("TriggerCollider", c.AddComponent<BoxCollider>()),
                    ("DropEffect", Host.Child(c, "Drop", typeof(ParticleSystem)).GetComponent<ParticleSystem>()));
            });
            PlayerInventory.Essence = 0;

            go.GetComponent<DropChest>().Activate();

            Assert.False(go.GetComponent<Animator>().GetBool("Open"));
            AssertNoExceptions();
        }
    
        [Fact]
        public void ATrapHurtsThePlayerThroughItsHitbox()
        {
            PlayerLogic.Player player = RoomsRig.World();
            // Body gives the player a HitReceiver child so the trap's hit can reach PlayerHealth.
            PlayerRig.Body(player);
            float health = player.GetComponent<PlayerHealth>().GetHealthRatio();
            // The trap sits at the player's position. It is activated only after its hitbox child
            // is added and Host.Prepare has run.
            GameObject trap = Host.Build("SpikeTrap", go =>
            {
                go.transform.position = player.transform.position;
                Host.Child(go, "Spikes", typeof(Animator)).GetComponent<Animator>().runtimeAnimatorController = EnemyRig.Controller("Trap_In");
                go.AddComponent<TrapBehaviour>();
            }, null, false);
            // A 60-damage hitbox half a unit above the trap's origin, under the trap's transform.
            HitboxActivator spikes = HitRig.Attacker("Hitbox", 60, trap.transform, new Vector3(0f, 0.5f, 0f));
            Host.Prepare(trap);
            trap.SetActive(true);
            Engine.Step();

            spikes.enabled = true;
            HitRig.Sweep(spikes.GetComponentInChildren<Hitbox>());
            Engine.Step();

            Assert.True(player.GetComponent<PlayerHealth>().GetHealthRatio() < health);
            AssertNoExceptions();
        }

        [Fact]
        public void AMovingPlatformTravelsToItsEndAndBack()
        {
            RoomsRig.World();
            GameObject platform = Host.Build("Platform", go =>
            {
                // Only the "Body" child moves; "End" at local z = 4 marks the far point, reached
                // in a travel time of 1.
                GameObject body = Host.Child(go, "Body", typeof(Rigidbody), typeof(KinematicCharacterController.PhysicsMover));
                Host.Child(go, "End").transform.localPosition = new Vector3(0f, 0f, 4f);
                Host.Add<MovingPlatform>(go, ("MovingRigidBody", body.GetComponent<Rigidbody>()), ("EndPositionTransform", go.transform.Find("End")), ("TravelTime", 1f));
            });
            Transform body = platform.transform.Find("Body");

            Engine.Run(30);
            float halfway = body.position.z;
            Engine.Run(30);
            float end = body.position.z;
            Engine.Run(30);

            // Traced: after 30 frames the body is near z = 2, after 60 near 4, after 90 back near
            // 2, so it turns round at its end point.
            Assert.InRange(halfway, 1.5f, 2.5f);
            Assert.InRange(end, 3.5f, 4f);
            Assert.InRange(body.position.z, 1.5f, 2.5f);
            AssertNoExceptions();
        }
    }
}
