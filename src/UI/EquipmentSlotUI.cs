/*
 * Keeps the HUD slots for two weapons and four armour pieces in step with the player's weapon
 * containers and equipped inventory items. The static entry points forward to the scene instance
 * and do nothing when it is absent. The weapon-and-equipment refresh redraws each slot, then
 * checks the durability ratio of every weapon and equipped item to decide whether to play a
 * warning sound. Each slot draw shakes the slot when the item's ItemWasDamaged flag is set and
 * clears that flag. It then hands off to one shared routine that sets the durability bar, rarity
 * border colour and level label.
 */
using PlayerLogic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class EquipmentSlotUI : ProtectedSingletonBehavior<EquipmentSlotUI>
    {
        [SerializeField] private SlotUI weapon1Slot;
        [SerializeField] private SlotUI weapon2Slot;
        [SerializeField] private SlotUI helmetSlot;
        [SerializeField] private SlotUI armorSlot;
        [SerializeField] private SlotUI bootsSlot;
        [SerializeField] private SlotUI glovesSlot;
        [SerializeField] private Sprite emptySlotSprite;

        /// <summary>
        /// Holds the result of the previous low-durability check. The warning sound plays only when
        /// this was false and the new check is true, so it fires on the change into low durability,
        /// not on every refresh.
        /// </summary>
        bool durabilityWasLow;

        /// <summary>
        /// Returns null instead of throwing when no instance exists, so callers must handle a
        /// missing sprite.
        /// </summary>
        public static Sprite EmptySlotSprite
        {
            get
            {
                if (!Instance)
                {
                    return null;
                }

                return Instance.emptySlotSprite;
            }
        }

        public static void UpdateWeaponAndEquipmentSlots()
        {
            if (Instance)
            {
                Instance.DoUpdateWeaponAndEquipmentSlots();
            }
        }

        void DoUpdateWeaponAndEquipmentSlots()
        {
            // Indexes 0 and 1 directly, so the weapon controller's container list needs at least
            // two entries.
            UpdateWeaponSlot(weapon1Slot, PlayerWeaponController.AvailableWeaponContainers[0]);
            UpdateWeaponSlot(weapon2Slot, PlayerWeaponController.AvailableWeaponContainers[1]);
            UpdateEquipmentSlots();

            PlayLowDurabilityWarning();

            void PlayLowDurabilityWarning()
            {
                // An item counts as low when its ratio is above 0 and at most 0.25. For example,
                // 0.2 qualifies, while 0.3 and a fully worn 0 do not. Each loop stops at its first
                // low item.
                bool anyLowDurability = false;
                float currentDurabilityRatio;
                foreach (var x in PlayerWeaponController.AvailableWeaponContainers)
                {
                    if (!x.IsEmpty)
                    {
                        currentDurabilityRatio = x.WeaponPickUp.DurabilityStats.DurabilityRatio;
                        if (currentDurabilityRatio > 0f && currentDurabilityRatio <= 0.25f)
                        {
                            anyLowDurability = true;
                            break;
                        }
                    }
                }

                foreach (Equipment x in Player.PlayerInventory.Equipment)
                {
                    if (x.Equipped)
                    {
                        currentDurabilityRatio = x.DurabilityStats.DurabilityRatio;
                        if (currentDurabilityRatio > 0f && currentDurabilityRatio <= 0.25f)
                        {
                            anyLowDurability = true;
                            break;
                        }
                    }
                }

                //fire only once on crossing the threshold from high durability to low
                if (durabilityWasLow == false && anyLowDurability && Player.IsDead == false)
                {
                    // A dead player gets no sound, yet the flag below still records the low state,
                    // so the sound will not play later while the items stay low.
                    SoundBridge.Hooks.LowDurabilitySfx.Play(Player.PlayerCam.transform);
                }

                durabilityWasLow = anyLowDurability;
            }
        }

        public static void UpdateEquipmentSlots()
        {
            if (Instance)
            {
                Instance.DoUpdateEquipmentSlots();
            }
        }

        void DoUpdateEquipmentSlots()
        {
            // Each armour type shows the item the inventory returns as equipped for that type.
            UpdateSlotEquipment(helmetSlot,  Player.PlayerInventory.GetEquippedItemOfType(Equipment.EquipmentType.Helmet));
            UpdateSlotEquipment(armorSlot, Player.PlayerInventory.GetEquippedItemOfType(Equipment.EquipmentType.Armor));
            UpdateSlotEquipment(glovesSlot, Player.PlayerInventory.GetEquippedItemOfType(Equipment.EquipmentType.Gauntlets));
            UpdateSlotEquipment(bootsSlot, Player.PlayerInventory.GetEquippedItemOfType(Equipment.EquipmentType.Boots));
        }

        /// <summary>
        /// With no equipped item, a slot that has shown an item before stays visible with a full
        /// pulse and its bar and level hidden. A slot that was never filled is switched off
        /// entirely.
        /// </summary>
        void UpdateSlotEquipment(SlotUI slot, Equipment e)
        {
            if (e == null || e.Equipped == false)
            {
                if (slot.EnabledOnce)
                {
                    slot.Pulsate(1f);
                    slot.ActivateBarAndLevelUI(false);
                }
                else
                {
                    slot.gameObject.SetActive(false);
                }
            }
            else
            {
                slot.ActivateBarAndLevelUI(true);

                // The damage flag is cleared after shaking, so the shake plays once per damage
                // event and not on every later refresh.
                if (e.DurabilityStats.ItemWasDamaged)
                {
                    slot.Shake();
                    e.DurabilityStats.ItemWasDamaged = false;
                }

                slot.Pulsate(e.DurabilityStats.DurabilityRatio);

                slot.WeaponIcon.sprite = e.UIIcon;

                slot.gameObject.SetActive(true);
                // Marks the slot so that a later unequip keeps it on screen instead of hiding it.
                slot.EnabledOnce = true;

                UpdateDurabilityBarAndLevelVisuals(slot, true, e.DurabilityStats, e.ItemStats, e.ItemLevel);
            }
        }

        void UpdateWeaponSlot(SlotUI slot, WeaponContainer weaponContainer)
        {
            // The slot counts as selected when the controller's swap index matches this
            // container's position in the list.
            int weaponIndex = PlayerWeaponController.AvailableWeaponContainers.IndexOf(weaponContainer);

            bool selectedSlot = PlayerWeaponController.SwapWeaponIndex == weaponIndex;
            slot.IconBorderSelect.gameObject.SetActive(selectedSlot);

            bool equippedSlot = selectedSlot && !weaponContainer.IsEmpty && weaponContainer.Equipped;

            var iconBorderColor = slot.IconBorderSelect.color;
            // The border is 75% opaque when the selected slot holds an equipped weapon and 33%
            // otherwise. That same slot is also scaled to 1.1.
            iconBorderColor.a = !equippedSlot ? 0.33f : 0.75f;
            slot.IconBorderSelect.color = iconBorderColor;

            slot.transform.localScale = Vector3.one * (equippedSlot ? 1.1f : 1f);

            slot.WeaponIcon.sprite = weaponContainer.IsEmpty ? emptySlotSprite : weaponContainer.WeaponPickUp.UIIcon;
            slot.ButtonPrompt.gameObject.SetActive(!weaponContainer.IsEmpty);
            // The selected slot prompts the unarmed action and the other slot prompts a swap.
            slot.ButtonPrompt.InputActionReference = selectedSlot ? InputManager.EquipUnarmed : InputManager.SwapWeapon;

            // An empty container pulses as if it were at full durability.
            float durabilityRatio = weaponContainer.IsEmpty ? 1f : weaponContainer.WeaponPickUp.DurabilityStats.DurabilityRatio;
            slot.Pulsate(durabilityRatio);

            if (weaponContainer.IsEmpty == false)
            {
                DurabilityStats durabilityStats = weaponContainer.WeaponPickUp.DurabilityStats;

                void SetWeaponDamageColor(Renderer meshRenderer)
                {
                    if (meshRenderer == null)
                    {
                        return;
                    }

                    Color weaponColor = weaponContainer.InitialMaterialColor;
                    // At a ratio of 0.25 or less, including 0, the mesh is tinted with a colour
                    // built from the initial colour's green channel: green 0.8 gives (0.8, 0.4,
                    // 0). Above 0.25 the initial colour is restored.
                    if (durabilityStats.DurabilityRatio <= 0.25f)
                    {
                        Color lowDurabilityColor = new Color(weaponColor.g, weaponColor.g * 0.5f, 0);
                        MaterialPropertyBlockHelper.SetMaterialColor(meshRenderer, GlobalColorData.OverrideColorID, lowDurabilityColor);
                    }
                    else
                    {
                        MaterialPropertyBlockHelper.SetMaterialColor(meshRenderer, GlobalColorData.OverrideColorID, weaponColor);
                    }
                }

                if (durabilityStats.ItemWasDamaged)
                {
                    slot.Shake();
                    durabilityStats.ItemWasDamaged = false;
                }

                // Both hand renderers go through the tint, and a null renderer is skipped.
                SetWeaponDamageColor(weaponContainer.MainHandContent.MeshRenderer);
                SetWeaponDamageColor(weaponContainer.OffHandContent.MeshRenderer);
            }

            // For an empty container the stats are null and the level is -1, and the hidden branch
            // never reads these values.
            UpdateDurabilityBarAndLevelVisuals(slot, !weaponContainer.IsEmpty,
            weaponContainer.IsEmpty ? null : weaponContainer.WeaponPickUp.DurabilityStats,
            weaponContainer.IsEmpty ? null : weaponContainer.WeaponPickUp.ItemStats,
            weaponContainer.IsEmpty ? -1 : weaponContainer.WeaponLevel);
        }

        /// <summary>
        /// When showEquipped is true, durabilityStats and itemStats must be non-null because both
        /// are read. The false branch resets the bar, borders and level to their empty look.
        /// </summary>
        void UpdateDurabilityBarAndLevelVisuals(SlotUI slot, bool showEquipped, DurabilityStats durabilityStats, ItemStats itemStats, int itemLevel)
        {
            if (showEquipped)
            {
                slot.DurabilityBar.gameObject.SetActive(true);
                slot.DurabilityBar.UpdateValue(durabilityStats.DurabilityRatio, false);

                foreach (var image in slot.BordersToChangeColor)
                {
                    image.color = StatsUI.GetRarityColor(itemStats.MyItemRarity);
                }

                // The level label shows only for levels above 0.
                slot.levelParent.SetActive(itemLevel > 0);
                slot.levelText.text = ContextDisplay.ToNumberSkipOne(itemLevel);
            }
            else
            {
                slot.DurabilityBar.gameObject.SetActive(false);

                foreach (var image in slot.BordersToChangeColor)
                {
                    image.color = Color.white;
                }

                slot.levelParent.SetActive(false);
            }
        }
    }
}
