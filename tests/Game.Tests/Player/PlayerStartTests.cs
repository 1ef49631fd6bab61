using System.Collections.Generic;
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Player
{
    public class PlayerStartTests : GameTest
    {
        [Fact]
        public void FreshRunBuildsStatsFromTheClassAndPicksUpTheStartingWeapon()
        {
            GameRig.Global();
            GameRig.Session();
            Global.ActiveStoredEssence = 25;

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            WeaponContainer weapon = PlayerWeaponController.EquippedWeaponContainer;
            Assert.Equal(Global.PlayerClass.Attack + weapon.WeaponPickUp.ItemStats.AttackBonus, stats.Attack);
            Assert.Equal(Global.PlayerClass.Health + weapon.WeaponPickUp.ItemStats.HealthBonus, stats.Health);
            Assert.True(weapon.Equipped);
            Assert.StartsWith("StartingWeapon", weapon.WeaponPickUp.BaseName);
            Assert.Equal(25, PlayerInventory.Essence);
            Assert.Equal(1, PlayerLogic.Player.PlayerInventory.HealthPotions);
            Assert.Equal(1, PlayerLogic.Player.PlayerInventory.WizardOils);
            Assert.NotNull(PlayerLogic.Player.SpecialAbility);
            Assert.True(Global.SessionProgressData.BaseStats.IsValid);
        }

        [Fact]
        public void SavedRunRestoresItsInventoryAndWeapon()
        {
            GameRig.Global();
            GameRig.Session();
            WeaponPickUp axe = PlayerRig.WeaponPrefab("Axe");
            var spawnable = new MazeSpawnableGameObject();
            Host.Set(spawnable, "spawnableGameObject", axe.gameObject);
            Host.Build("LootController", go => Host.Add<LootController>(go,
                ("spawnableLoot", new MazeSpawnableGameObject[0]),
                ("spawnableWeapons", new[] { spawnable }),
                ("itemHighlight", Host.Prefab("Highlight", h => h.AddComponent<VLB.VolumetricLightBeamSD>()).GetComponent<VLB.VolumetricLightBeamSD>())));
            SessionProgressData save = Global.SessionProgressData;
            save.IsValid = true;
            save.Essence = 40;
            save.HealthPotions = 3;
            save.WizardOils = 0;
            save.TotalKills = 7;
            save.ItemSaveDatum = new List<ItemSaveData>
            {
                new ItemSaveData { BaseName = "Axe", FullName = "Old Axe", ItemLevel = 4, ItemType = ItemSaveData.ItemSaveType.Weapon },
            };

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            WeaponPickUp held = PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp;
            Assert.Equal("Old Axe", held.FullName);
            Assert.Equal(4, held.ItemLevel);
            Assert.Equal(40, PlayerInventory.Essence);
            Assert.Equal(3, PlayerLogic.Player.PlayerInventory.HealthPotions);
            Assert.Equal(0, PlayerLogic.Player.PlayerInventory.WizardOils);
            Assert.Equal(7, PlayerLogic.Player.TotalKills);
        }

        [Fact]
        public void SavedRunWithoutAWeaponStartsUnarmed()
        {
            GameRig.Global();
            GameRig.Session();
            Global.SessionProgressData.IsValid = true;

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            Assert.False(PlayerWeaponController.EquippedWeaponContainer.Equipped);
        }
    }
}
