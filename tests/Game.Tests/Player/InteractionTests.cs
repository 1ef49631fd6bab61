using PlayerLogic;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Player
{
    public class InteractionTests : GameTest
    {

        private static ContextController Start()
        {
            GameRig.Global();
            GameRig.Session();
            ContextController context = PlayerRig.Context();
            PlayerRig.Build();
            Engine.Run(3);
            return context;
        }

        /// <summary>An item instance lying just in front of the player's feet.</summary>
        private static T Place<T>(T prefab) where T : Component
        {
            return Object.Instantiate(prefab, new Vector3(0f, 0.1f, 0.25f), Quaternion.identity);
        }

        private static void Use()
        {
            PlayerRig.Action("Player/Use").Press();
            Engine.Step();
            PlayerRig.Action("Player/Use").Release();
            Engine.Step();
        }

        [Fact]
        public void WeaponInViewShowsItsPromptAndUsePicksItUp()
        {
            ContextController context = Start();
            WeaponPickUp floorWeapon = Place(PlayerRig.WeaponPrefab("Axe"));
            Engine.Run(2);

            bool prompt = Host.Get<ContextDisplay>(context, "primaryContextDisplay").gameObject.activeSelf;
            string action = Host.Get<TMPro.TextMeshProUGUI>(context, "actionText").text;
            Use();

            AssertNoExceptions();
            Assert.True(prompt);
            Assert.Equal("Swap", action);
            Assert.Same(floorWeapon, PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp);
            Assert.False(PlayerWeaponController.AvailableWeaponContainers[0].IsEmpty);
            Assert.Equal(1, PlayerWeaponController.SwapWeaponIndex);
        }

        [Fact]
        public void LeavingTheItemClosesThePrompt()
        {
            ContextController context = Start();
            Place(PlayerRig.WeaponPrefab("Axe"));
            Engine.Run(2);

            PlayerMovementController.Warp(new Vector3(5f, 0f, 0f));
            Engine.Run(2);

            Assert.False(Host.Get<ContextDisplay>(context, "primaryContextDisplay").gameObject.activeSelf);
        }

        [Fact]
        public void ItemBehindThePlayerIsIgnored()
        {
            Start();
            WeaponPickUp floorWeapon = Object.Instantiate(PlayerRig.WeaponPrefab("Axe"), new Vector3(0f, 0.1f, -0.25f), Quaternion.identity);
            Engine.Run(2);

            Use();

            Assert.NotSame(floorWeapon, PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp);
        }

        [Fact]
        public void UseEquipsArmorAndItsStatsCount()
        {
            Start();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            int defense = stats.Defense, health = stats.Health;
            Equipment helmet = Place(PlayerRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet));
            Engine.Run(2);

            Use();

            AssertNoExceptions();
            Assert.True(helmet.Equipped);
            Assert.Contains(helmet, PlayerLogic.Player.PlayerInventory.Equipment);
            Assert.False(helmet.gameObject.activeSelf);
            Assert.Equal(defense + helmet.ImplicitDefense + helmet.ItemStats.DefenseBonus, stats.Defense);
            Assert.Equal(health + helmet.ImplicitHealth + helmet.ItemStats.HealthBonus, stats.Health);
        }

        [Fact]
        public void SecondItemOfASlotReplacesTheFirst()
        {
            Start();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            int defense = stats.Defense;
            Equipment first = Place(PlayerRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet));
            Engine.Run(2);
            PlayerLogic.Player.PlayerInventory.Equip(first);
            Equipment second = Place(PlayerRig.EquipmentPrefab("Helm", Equipment.EquipmentType.Helmet));
            Engine.Run(2);

            PlayerLogic.Player.PlayerInventory.Equip(second);

            AssertNoExceptions();
            Assert.Equal(new[] { second }, PlayerLogic.Player.PlayerInventory.Equipment);
            Assert.False(first.Equipped);
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(defense + second.ImplicitDefense + second.ItemStats.DefenseBonus, stats.Defense);
        }

        [Fact]
        public void BrokenArmorLeavesTheInventoryAndItsStats()
        {
            Start();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            int defense = stats.Defense;
            Equipment helmet = Place(PlayerRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet));
            Engine.Run(2);
            PlayerLogic.Player.PlayerInventory.Equip(helmet);

            helmet.DurabilityStats.Break();
            Engine.Run(2);

            AssertNoExceptions();
            Assert.Empty(PlayerLogic.Player.PlayerInventory.Equipment);
            Assert.Equal(defense, stats.Defense);
            Assert.True(helmet == null);
        }
    }
}
