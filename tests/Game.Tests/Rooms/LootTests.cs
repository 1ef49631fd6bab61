/*
 * Drives LootController.SpawnLoot and ItemStats through loot tables that RoomsRig builds. Each
 * test first calls RoomsRig.World to build Global, a session, the player and the level singletons.
 * Spawn anchors a drop on a fresh container and plays two frames before returning it. The tests
 * check several things: that a drop carries its rarity, perk, name prefix and implicit stat; that
 * weapon damage follows MathFormulas.StandardLevelMultiplier of the item level; and that the three
 * spawn weights choose among equipment, weapon, essence or nothing. They also check how rarity
 * sets the number of stat and perk rolls and the item level.
 */
using HitDetection;
using UnityEngine;
using Xunit;
using static ItemStats;

namespace Tests.Rooms
{
    public class LootTests : GameTest
    {
        private static Transform Spawn(LootSpawnOptions options)
        {
            // Both flags make SpawnLoot take the drop's position and facing from the container
            // built below.
            options.UseTransformPosition = true;
            options.UseTransformForward = true;
            // The returned transform is null when nothing comes back, which TheWeightsPickTheDrop
            // expects for essence and for no drop.
            Transform loot = LootController.SpawnLoot(Host.Build("Container", null).transform, options);
            Engine.Step();
            Engine.Step();
            return loot;
        }

        /// <summary>
        /// Boots allow only SoulSiphon, so any perk rolled on them is that one.
        /// </summary>
        private static GameObject Boots() => RoomsRig.EquipmentPrefab("Boots", Equipment.EquipmentType.Boots, PerkDataEquip.EquipPerkType.SoulSiphon);

        [Fact]
        public void SpawnLootDropsEquipmentWithItsRarityPerkNameAndImplicitStat()
        {
            RoomsRig.World();
            RoomsRig.Loot(new[] { Boots() }, new GameObject[0]);

            // Only the equipment weight is given, and the rarity is forced to Legendary.
            var boots = Spawn(new LootSpawnOptions { EquipmentSpawnWeight = 1f, ItemRarityOverride = ItemRarity.Legendary, LevelBonus = 2 }).GetComponent<Equipment>();

            Assert.Equal(ItemRarity.Legendary, boots.ItemStats.MyItemRarity);
            // A Legendary roll carries one perk, and SoulSiphon is the only one allowed, so its
            // bonus is 1. Its prefix is what makes the name begin with Siphoning.
            Assert.Equal(1, boots.ItemStats.PerkBonuses[PerkDataEquip.EquipPerkType.SoulSiphon]);
            Assert.StartsWith("Siphoning Boots of ", boots.FullName);
            // Boots are expected to carry an implicit speed of item level plus one.
            Assert.Equal(boots.ItemLevel + 1, boots.ImplicitSpeed);
            AssertNoExceptions();
        }

        [Fact]
        public void SpawnLootDropsAWeaponWhoseDamageScalesWithItsLevelAndShowsItsHighlight()
        {
            RoomsRig.World();
            RoomsRig.Loot(new GameObject[0], new[] { RoomsRig.WeaponPrefab("Sword", 10) });

            var sword = Spawn(new LootSpawnOptions { WeaponSpawnWeight = 1f, LevelBonus = 1 }).GetComponent<WeaponPickUp>();

            Assert.True(sword.ItemLevel > 0);
            // Base damage 10 times the level multiplier, floored: a multiplier of 1.25 would give
            // 12.
            Assert.Equal(Mathf.FloorToInt(10 * MathFormulas.StandardLevelMultiplier(sword.ItemLevel)), sword.WeaponBaseDamage);
            Assert.Contains("Sword", sword.FullName);
            // Passing true lets GetComponentInChildren find the highlight even while it is
            // inactive, so the activeSelf check can actually fail.
            Assert.True(sword.GetComponentInChildren<VLB.VolumetricLightBeamSD>(true).gameObject.activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void WeaponSpawnerLaysItsWeaponAtTheCorpsePose()
        {
            RoomsRig.World();
            RoomsRig.Loot(new GameObject[0], new[] { RoomsRig.WeaponPrefab("Sword", 10) });

            // WeaponSpawner gets no fields. One frame later it is expected to hold a weapon as a
            // child.
            GameObject spawner = Host.Build("WeaponSpawner", go => go.AddComponent<WeaponSpawner>());
            Engine.Step();

            WeaponPickUp sword = spawner.GetComponentInChildren<WeaponPickUp>();
            Assert.NotNull(sword);
            // Matches the CorpseReference offset that RoomsRig.WeaponPrefab gives the weapon.
            Assert.Equal(new Vector3(0f, 0.1f, 0f), sword.transform.localPosition);
            AssertNoExceptions();
        }

        /// <summary>
        /// The weights pick the outcome; essence drops as food and returns nothing; no weight drops nothing.
        /// </summary>
        [Theory]
        [InlineData(1f, 0f, 0f, "Equipment")]
        [InlineData(0f, 1f, 0f, "Weapon")]
        [InlineData(0f, 0f, 1f, "Essence")]
        [InlineData(0f, 0f, 0f, "Nothing")]
        public void TheWeightsPickTheDrop(float equipment, float weapon, float essence, string expected)
        {
            RoomsRig.World();
            RoomsRig.Loot(new[] { Boots() }, new[] { RoomsRig.WeaponPrefab("Sword", 10) });

            Transform loot = Spawn(new LootSpawnOptions { EquipmentSpawnWeight = equipment, WeaponSpawnWeight = weapon, EssenceSpawnWeight = essence, EssenceValue = 50 });

            // A null result means either essence, which drops as a Food pickup instead of a
            // returned transform, or no drop at all. A returned drop is told apart by whether it
            // carries Equipment.
            string got = loot == null ? (Object.FindObjectOfType<Food>() ? "Essence" : "Nothing")
                : loot.GetComponent<Equipment>() ? "Equipment" : "Weapon";
            Assert.Equal(expected, got);
            AssertNoExceptions();
        }

        /// <summary>
        /// Rarity decides the rolls: Rare a perk only (and 3 levels more), Legendary a stat and a
        /// perk, Mythic two stats, Godlike two stats and a perk.
        /// </summary>
        [Theory]
        [InlineData(ItemRarity.Rare, 0, 1, 3)]
        [InlineData(ItemRarity.Legendary, 1, 1, 0)]
        [InlineData(ItemRarity.Mythic, 2, 0, 0)]
        [InlineData(ItemRarity.Godlike, 2, 1, 0)]
        public void RarityDecidesStatsPerkAndLevel(ItemRarity rarity, int stats, int perks, int extraLevels)
        {
            RoomsRig.World();
            var perk = RoomsRig.Spawnable<MazeSpawnableItemPerk>(("equipPerkType", PerkDataEquip.EquipPerkType.IronGrip));

            // Level 5 armour whose only candidate perk is IronGrip, so any perk rolled is that
            // one.
            var itemStats = new ItemStats(5, Equipment.EquipmentType.Armor, rarity, new System.Collections.Generic.List<MazeSpawnable> { perk });

            // A stat counts as rolled when its bonus is above zero.
            int statCount = (itemStats.HealthBonus > 0 ? 1 : 0) + (itemStats.AttackBonus > 0 ? 1 : 0) + (itemStats.DefenseBonus > 0 ? 1 : 0)
                            + (itemStats.SpeedBonus > 0 ? 1 : 0) + (itemStats.LuckBonus > 0 ? 1 : 0);
            Assert.Equal(stats, statCount);
            Assert.Equal(perks, itemStats.PerkBonuses[PerkDataEquip.EquipPerkType.IronGrip]);
            // The Gripping prefix is expected exactly when IronGrip was rolled.
            Assert.Equal(perks == 1, itemStats.Prefix == "Gripping ");
            // Rare adds 3 levels, so 5 becomes 8. The other rarities keep level 5.
            Assert.Equal(5 + extraLevels, itemStats.ItemLevel);
            AssertNoExceptions();
        }

        [Fact]
        public void AnItemOfLevelZeroRollsNothing()
        {
            RoomsRig.World();

            var itemStats = new ItemStats(0, Equipment.EquipmentType.Armor, ItemRarity.Godlike);

            // Even a Godlike request is expected to fall back to Common at level 0, with no affix.
            Assert.Equal(ItemRarity.Common, itemStats.MyItemRarity);
            Assert.Null(itemStats.Affix);
            AssertNoExceptions();
        }

        [Fact]
        public void AnItemGivenAnyPerkRollsItAndIsWornWithoutAnError()
        {
            RoomsRig.World();
            GameSession.CurrentOverallLevel = 1;

            // Every value of the perk enum is tried, each on a newly worn item.
            foreach (PerkDataEquip.EquipPerkType perk in System.Enum.GetValues(typeof(PerkDataEquip.EquipPerkType)))
            {
                Equipment item = PlayerRig.Wear(perk);
                Assert.Equal(1, item.ItemStats.PerkBonuses[perk]);
                Assert.NotEqual("", item.ItemStats.Prefix);
                // Wearing the item is expected to leave the player's own level for that perk at 0.
                Assert.Equal(0, PlayerLogic.Player.PlayerStats.PerkLevels[perk]);
            }
            AssertNoExceptions();
        }
    }
}
