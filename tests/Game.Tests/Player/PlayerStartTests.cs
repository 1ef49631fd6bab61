/*
 * Tests how a run starts. A fresh run takes its stats and weapon from the class, a saved run
 * restores what SessionProgressData holds, and the Enigma class rolls or restores a random class.
 * Each test builds Global and the session, edits Global or the save, then calls PlayerRig.Build
 * and runs three frames before asserting. Loot adds a LootController whose only weapon is the Axe,
 * the weapon the saved and Enigma runs are expected to hold.
 */
using System.Collections.Generic;
using System.Linq;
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
            // Stored essence is expected to carry into the run, so 25 comes back from
            // PlayerInventory.Essence.
            Global.ActiveStoredEssence = 25;

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            WeaponContainer weapon = PlayerWeaponController.EquippedWeaponContainer;
            // Each stat is the class value plus the held weapon's bonus; for example, a class
            // attack of 10 and a weapon bonus of 2 give 12.
            Assert.Equal(Global.PlayerClass.Attack + weapon.WeaponPickUp.ItemStats.AttackBonus, stats.Attack);
            Assert.Equal(Global.PlayerClass.Health + weapon.WeaponPickUp.ItemStats.HealthBonus, stats.Health);
            Assert.True(weapon.Equipped);
            Assert.StartsWith("StartingWeapon", weapon.WeaponPickUp.BaseName);
            Assert.Equal(25, PlayerInventory.Essence);
            Assert.Equal(1, PlayerLogic.Player.PlayerInventory.HealthPotions);
            Assert.Equal(1, PlayerLogic.Player.PlayerInventory.WizardOils);
            Assert.NotNull(PlayerLogic.Player.SpecialAbility);
            // A fresh run is expected to write its base stats into the session save and mark them
            // valid.
            Assert.True(Global.SessionProgressData.BaseStats.IsValid);
        }

        [Fact]
        public void SavedRunRestoresItsInventoryAndWeapon()
        {
            GameRig.Global();
            GameRig.Session();
            Loot();
            SessionProgressData save = Global.SessionProgressData;
            // With IsValid set, the build is expected to restore this save rather than start
            // fresh. The saved values differ from the fresh-run defaults, such as no wizard oils
            // against one.
            save.IsValid = true;
            save.Essence = 40;
            save.HealthPotions = 3;
            save.WizardOils = 0;
            save.TotalKills = 7;
            // The one saved weapon names Axe as its base, matching the Axe that Loot offers; the
            // full name and level 4 are expected to come from the save.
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
            // A valid save with no items is expected to leave the player unarmed, where a fresh
            // run equips the starting weapon.
            Global.SessionProgressData.IsValid = true;

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            Assert.False(PlayerWeaponController.EquippedWeaponContainer.Equipped);
        }

        /// <summary>The level's LootController with one spawnable weapon, the Axe.</summary>
        private static void Loot()
        {
            var spawnable = new MazeSpawnableGameObject();
            Host.Set(spawnable, "spawnableGameObject", PlayerRig.WeaponPrefab("Axe").gameObject);
            // The only weapon entry, at probability 1 and with no other loot, leaves the Axe as
            // the single weapon on offer.
            Host.Set(spawnable, "probability", 1f);
            Host.Build("LootController", go => Host.Add<LootController>(go,
                ("spawnableLoot", new MazeSpawnableGameObject[0]),
                ("spawnableWeapons", new[] { spawnable }),
                ("itemHighlight", Host.Prefab("Highlight", h => h.AddComponent<VLB.VolumetricLightBeamSD>()).GetComponent<VLB.VolumetricLightBeamSD>())));
        }

        private static PlayerClassData Enigma()
        {
            GameRig.Global();
            GameRig.Session();
            // The loaded asset becomes the player class, and the same object is returned so the
            // tests can read back what the build wrote into it.
            var enigma = Resources.Load<PlayerClassData>("PlayerClassData/Enigma");
            Global.PlayerClass = enigma;
            Loot();
            return enigma;
        }

        [Fact]
        public void EnigmaRollsARandomClassOnAFreshRun()
        {
            PlayerClassData enigma = Enigma();
            // A fixed seed makes the rolled class repeat from run to run.
            Random.InitState(2);

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            BaseStatsSaveData saved = Global.SessionProgressData.BaseStats;
            Assert.StartsWith("Axe", PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp.BaseName);
            // Rolled attack is expected in 0 to 20 and health in 50 to 149, and the save's base
            // stats must equal the rolled values field by field.
            Assert.InRange(enigma.Attack, 0, 20);
            Assert.InRange(enigma.Health, 50, 149);
            Assert.Equal(new[] { enigma.Attack, enigma.Defense, enigma.Health, enigma.Luck, enigma.Speed }, new[] { saved.Attack, saved.Defense, saved.Health, saved.Luck, saved.Speed });
            Assert.NotEmpty(enigma.InnateEquipPerks);
            Assert.NotEmpty(enigma.StartingPassivePerks);
            // There are four perks in all, with at least one innate equip perk and at least one
            // starting passive. The save lists the innate ones in order, each at level 0, with
            // none banned and no duplicates.
            Assert.Equal(4, enigma.InnateEquipPerks.Count + enigma.StartingPassivePerks.Count);
            Assert.Equal(enigma.InnateEquipPerks.Select(p => p.myEquipPerkType), saved.Perks);
            Assert.All(saved.Perks, p => Assert.Equal(0, stats.PerkLevels[p]));
            Assert.DoesNotContain(saved.Perks, PerkDataEquip.BannedInnatePerks.Contains);
            Assert.Equal(saved.Perks.Count, saved.Perks.Distinct().Count());
            Assert.All(enigma.StartingPassivePerks, p => Assert.Equal(p.StartingLevel, stats.PermanentPerkLevels[p.PassivePerk.MyPermanentPerkType]));
        }

        [Fact]
        public void ResumedRunKeepsItsSavedClassAndRestoresItsPerks()
        {
            PlayerClassData enigma = Enigma();
            // The class asset says 3 and the save says 15. The build is expected to use the saved
            // 15 for stats and leave the asset at 3.
            enigma.Attack = 3;
            SessionProgressData save = Global.SessionProgressData;
            save.IsValid = true;
            save.BaseStats.IsValid = true;
            save.BaseStats.Attack = 15;
            // Quake, the one saved innate perk, is expected to replace the class's innate list.
            // Fracture comes in as a special perk, and both start at level 0.
            save.BaseStats.Perks.Add(PerkDataEquip.EquipPerkType.Quake);
            save.SpecialPerks.Add(PerkDataEquip.EquipPerkType.Fracture);
            // Vigor is expected at its saved level 2 and among the guaranteed selections.
            save.PermanentSkillSaveDatum.Add(new PermanentSkillSaveData { MyType = PerkDataPermanent.PermanentPerkType.Vigor, MyLevel = 2, GuaranteedSelection = true });

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            Assert.Equal(3, enigma.Attack);
            Assert.Equal(15, stats.Attack);
            Assert.Equal(PerkDataEquip.EquipPerkType.Quake, Assert.Single(enigma.InnateEquipPerks).myEquipPerkType);
            Assert.Equal(0, stats.PerkLevels[PerkDataEquip.EquipPerkType.Quake]);
            Assert.Equal(0, stats.PerkLevels[PerkDataEquip.EquipPerkType.Fracture]);
            Assert.Equal(2, stats.PermanentPerkLevels[PerkDataPermanent.PermanentPerkType.Vigor]);
            Assert.Contains(PerkDataPermanent.PermanentPerkType.Vigor, stats.GuaranteedSelectedPerks);
        }

        [Fact]
        public void TheRandomClassChosenAtClassSelectStartsARun()
        {
            GameRig.Global();
            GameRig.Session();
            Loot();
            // Maximum experience and six cleared class records are set before the class select is
            // built. Single then throws unless exactly one Enigma tab exists.
            Global.MetaProgressData.TotalExperience = int.MaxValue;
            for (int i = 0; i < 6; i++)
            {
                Global.MetaProgressData.ClassProgressDatum.Add(new ClassProgressData { ClearNormal = true });
            }
            Tests.Menus.ClassSelectTests.BuildClassSelect(out _);
            Engine.Step();
            // Confirming the Enigma tab is expected to leave Enigma as Global.PlayerClass, with
            // health rolled into 50 to 149 once the run starts.
            UI.PlayerClassUI.Activate(null, null, false);
            Object.FindObjectsOfType<UI.ClassTab>().Single(t => t.PlayerClassData.name == "Enigma").ConfirmChoice();

            PlayerRig.Build();
            Engine.Run(3);

            AssertNoExceptions();
            Assert.Equal("Enigma", Global.PlayerClass.name);
            Assert.InRange(Global.PlayerClass.Health, 50, 149);
            Assert.True(PlayerWeaponController.EquippedWeaponContainer.Equipped);
        }
    }
}
