/*
 * Holds the player's potions, the shared Essence and equipped armor, and routes perk durability
 * costs onto the items that grant each perk. Equip and UnEquip move items between the world and
 * the player, applying or removing their stats and procs and refreshing the slot UI.
 * PerkUseDurability gathers matching equipped armor and carried weapons, then splits the cost
 * among them. PlayerHitReceiver also walks the public Equipment list to wear items when the player
 * is hit.
 */
using System.Collections.Generic;
using UI;
using UnityEngine;

namespace PlayerLogic
{
    public class PlayerInventory
    {
        /// <summary>
        /// Static, so a single total is shared by all instances.
        /// </summary>
        public static int Essence { get; set; }

        public int HealthPotions, WizardOils, HealthPotionProgress, WizardOilProgress;

        /// <summary>
        /// A base of 4 plus the Alchemist permanent perk value.
        /// </summary>
        public static int PotionMax => potionMax + Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Alchemist).GetValue();

        /// <summary>
        /// Running total of changes shown as floating text, separate from Essence itself.
        /// </summary>
        public int CumulativeEssenceDisplayValue { get; set; }

        private const int potionMax = 4;

        public void AddEssence(int amount)
        {
            if (amount == 0)
            {
                return;
            }

            // Receives the balance from before this change is added.
            CurrencyUI.SetUIValue(Essence);

            CumulativeEssenceDisplayValue += amount;
            CurrencyUI.UpdateEssenceFloatingText(CumulativeEssenceDisplayValue);

            // For Hoarders, health is refreshed after the change, and the context and interaction
            // clearing below is skipped.
            if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Hoarder)
            {
                Essence += amount;
                Player.PlayerHealth.RefreshHealth();
                return;
            }

            Essence += amount;
            ContextController.CloseAll();
            PlayerRaycast.ClearLastInteractive();
        }

        /// <summary>
        /// Compares equipment types only, so any equipped item of the same type counts, not just e
        /// itself.
        /// </summary>
        public bool HasEquippedItem(Equipment e)
        {
            foreach (var equipment in Equipment)
            {
                if (equipment.MyEquipmentType == e.MyEquipmentType)
                {
                    return true;
                }
            }

            return false;
        }

        public void PerkUseDurability(PerkDataEquip.EquipPerkType equipPerkType, float multiplier = 1f)
        {
            // The list is reused across calls, so it is cleared first.
            itemDurabilityData.Clear();

            for (int i = Equipment.Count - 1; i >= 0; i--)
            {
                var equipment = Equipment[i];

                if (!equipment)
                {
                    continue;
                }

                // Armor counts only while equipped; weapons count from every non-empty container.
                if (equipment.Equipped && equipment.ItemStats.PerkBonuses[equipPerkType] > 0)
                {
                    itemDurabilityData.Add(new ItemDurabilityData
                    {
                        DurabilityStats = equipment.DurabilityStats,
                        Equipped = equipment.Equipped
                    });
                }
            }

            var availableContainers = PlayerWeaponController.AvailableWeaponContainers;

            for (int i = availableContainers.Count - 1; i >= 0; i--)
            {
                var weaponContainer = availableContainers[i];

                if (weaponContainer.IsEmpty)
                {
                    continue;
                }

                if (weaponContainer.WeaponPickUp.ItemStats.PerkBonuses[equipPerkType] > 0)
                {
                    itemDurabilityData.Add(new ItemDurabilityData
                    {
                        DurabilityStats = weaponContainer.WeaponPickUp.DurabilityStats,
                        Equipped = weaponContainer.Equipped,
                        Weapon = true
                    });
                }
            }

            if (itemDurabilityData.Count < 1)
            {
                return;
            }

            // Example: multiplier 4, with the perk on one armor piece and two weapons, one of them
            // equipped, and no PowerInfusion. The armor takes 4/3, the equipped weapon takes the
            // full 4 and the other weapon takes nothing. With PowerInfusion, each item takes 4/3.
            float individualMultiplier = 1f / itemDurabilityData.Count;

            bool powerInfusion = Player.HasPerkType(PerkDataEquip.EquipPerkType.PowerInfusion);

            foreach (var itemDurabilityDatum in itemDurabilityData)
            {
                if (itemDurabilityDatum.Weapon && !powerInfusion)
                {
                    if (itemDurabilityDatum.Equipped)
                    {
                        ApplyUseDurability(itemDurabilityDatum.DurabilityStats, multiplier);
                    }
                }
                else
                {
                    ApplyUseDurability(itemDurabilityDatum.DurabilityStats, multiplier * individualMultiplier);
                }
            }
        }

        /// <summary>
        /// Returns the level of the first perk-granting equipped armor, then of an equipped weapon,
        /// scanning each list from the end; returns the overall level when no item grants the perk.
        /// </summary>
        public int GetItemLevelOfPerkEquipment(PerkDataEquip.EquipPerkType perkType)
        {
            for (int i = Equipment.Count - 1; i >= 0; i--)
            {
                var equipment = Equipment[i];

                if (!equipment)
                {
                    continue;
                }

                if (equipment.Equipped && equipment.ItemStats.PerkBonuses[perkType] > 0)
                {
                    return equipment.ItemStats.ItemLevel;
                }
            }

            for (int i = PlayerWeaponController.AvailableWeaponContainers.Count - 1; i >= 0; i--)
            {
                var weaponContainer = PlayerWeaponController.AvailableWeaponContainers[i];

                if (weaponContainer.IsEmpty)
                {
                    continue;
                }

                if (weaponContainer.Equipped && weaponContainer.WeaponPickUp.ItemStats.PerkBonuses[perkType] > 0)
                {
                    return weaponContainer.WeaponPickUp.ItemStats.ItemLevel;
                }
            }

            return GameSession.CurrentOverallLevel;
        }

        private void ApplyUseDurability(DurabilityStats durability, float multiplier)
        {
            durability.TakeDamageUse(multiplier);
        }

        private List<ItemDurabilityData> itemDurabilityData = new List<ItemDurabilityData>();
        public List<Equipment> Equipment = new List<Equipment>();

        // Equipment helpers
        public Equipment GetEquippedItemOfType(Equipment.EquipmentType type)
        {
            // Returns the first item of the type, or null when there is none.
            foreach (var item in Equipment)
            {
                if (item.MyEquipmentType == type)
                {
                    return item;
                }
            }

            return null;
        }

        public void Equip(Equipment e, bool showTutorialPrompt = true)
        {
            if (!e)
            {
                return;
            }

            // An item of the same type is dropped first, so Equip keeps one item per type.
            if (HasEquippedItem(e))
            {
                UnEquip(GetEquippedItemOfType(e.MyEquipmentType));
            }

            Equipment.Add(e);
            e.Equip(true);
            Player.RemoveFromRoomCulling(e.gameObject);
            PlayerStats.ProcessEquippedStats(false, e.ItemStats, e.ImplicitDefense, e.ImplicitSpeed, e.ImplicitAttack, e.ImplicitHealth);
            ProcController.UpdateEquippedPlayerProcs(e.ItemLevel);

            if (showTutorialPrompt)
            {
                ContextController.ActivateStatsTutorialPrompt();
            }

            // Hidden and parented to the player while equipped; UnEquip reverses this.
            e.gameObject.SetActive(false);
            var t = e.transform;
            t.SetParent(Player.Transform);
            SoundBridge.Hooks.ArmorPickUpSfx.Play(t.position);
            EquipmentSlotUI.UpdateWeaponAndEquipmentSlots();
        }

        public void UnEquip(Equipment e)
        {
            // Removes the stats and procs, drops the item in front of the player and returns it to
            // room culling.
            Equipment.Remove(e);
            e.Equip(false);
            PlayerStats.ProcessEquippedStats(true, e.ItemStats, e.ImplicitDefense, e.ImplicitSpeed, e.ImplicitAttack, e.ImplicitHealth);
            ProcController.UpdateEquippedPlayerProcs(e.ItemLevel);
            e.gameObject.SetActive(true);
            PlayerWeaponController.DropItemInFrontOfPlayer(e.transform, Quaternion.identity);
            TempObjects.ParentToActiveContainer(e.transform);
            Player.AddToRoomCulling(e.gameObject);

            // Items dropped while in the graveyard are destroyed instead of left in the world.
            if (GraveyardController.Active)
            {
                Object.Destroy(e.gameObject);
            }

            EquipmentSlotUI.UpdateWeaponAndEquipmentSlots();
        }
    }
}
