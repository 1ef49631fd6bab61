/*
 * Crafting station that either spends essence to spawn one item on each platform or spawns quest
 * reward items for free. Any unequipped items left from the previous craft are destroyed first.
 * Update watches the spawned items, and once the player equips one of them the others vanish with
 * a portal effect. A legendary anvil is hidden unless the wandering craftsman is unlocked, costs
 * double except for the Gladiator class, always crafts Godlike items and deactivates itself after
 * one craft.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using UnityEngine;

public class CraftingAnvil : MonoBehaviour
{
    [SerializeField] private Transform[] itemPlatformTransforms;
    [SerializeField] private bool legendaryAnvil;
    [SerializeField] private UnlockData wanderingCraftsman;

    public const float LegendaryCostMultiplier = 2;
    /// <summary>
    /// The multiplier is 1 for an ordinary anvil, when no player class is set, or for a Gladiator,
    /// and 2 otherwise.
    /// </summary>
    public float EssenceCostMultiplier => !legendaryAnvil || !Global.PlayerClass || Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Gladiator ? 1 : LegendaryCostMultiplier;
    
    private float craftingTimeStamp;
    private List<Transform> spawnedLootTransforms = new List<Transform>();
    private bool wanderingCraftsmanUnlocked;

    private void Start()
    {
        // Read once in Start. A legendary anvil with no UnlockData assigned counts as locked.
        wanderingCraftsmanUnlocked = legendaryAnvil && wanderingCraftsman && wanderingCraftsman.IsUnlocked();
    }

    private void Update()
    {
        // Hides the anvil on its first Update. An inactive object stops updating, so it stays
        // hidden.
        if (legendaryAnvil && !wanderingCraftsmanUnlocked)
        {
            gameObject.SetActive(false);
        }

        var isPickedUp = false;
        
        // The list is not cleared after a pickup, so ClearSpawns runs every frame while the item
        // stays equipped. Destroyed entries compare equal to null and are skipped.
        foreach (var t in spawnedLootTransforms)
        {
            if (t != null && IsEquippedLoot(t))
            {
                isPickedUp = true;
            }
        }

        if (isPickedUp)
        {
            ClearSpawns(true);
        }
    }

    private void ClearSpawns(bool playEffect = false)
    {
        foreach (var t in spawnedLootTransforms)
        {
            if (t == null) continue;
            // The equipped item is left in place, so the player keeps the item they chose.
            if (IsEquippedLoot(t)) continue;
            
            if (playEffect)
            {
                EffectsReferences.RedPortalPlayerEffectsPlayer.PlayEffect(t.position);
                SoundBridge.Hooks.PortalSfx.Play(t.position);
            }
            
            Destroy(t.gameObject);
        }
    }

    /// <summary>
    /// An item counts as equipped when it is the pickup of a non-empty weapon container or an
    /// equipped piece of equipment.
    /// </summary>
    private bool IsEquippedLoot(Transform t)
    {
        foreach (var wc in PlayerLogic.PlayerWeaponController.AvailableWeaponContainers)
        {
            if (!wc.IsEmpty && t == wc.WeaponPickUp.transform)
            {
                return true;
            }
        }
        
        foreach (var equipment in PlayerLogic.Player.PlayerInventory.Equipment)
        {
            if (equipment.Equipped && equipment.transform == t)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Costs no essence and always forces Godlike rarity. Platforms are walked last to first, so
    /// spawnOne fills only the last platform.
    /// </summary>
    public void CraftQuestReward(string itemBaseName, float weaponSpawnWeight, float equipmentSpawnWeight, ItemStats upgradeItemStats = null, bool spawnOne = false, bool alwaysSpawn = false)
    {
        ClearSpawns();

        SoundBridge.Hooks.AnvilSfx.Play(transform.position);
        EffectsReferences.CraftingSparkEffectsPlayer.PlayEffect(transform.position + Vector3.up * 0.1f);

        var lootSpawnOptions = new LootSpawnOptions
        {
            WeaponSpawnWeight = weaponSpawnWeight,
            EquipmentSpawnWeight = equipmentSpawnWeight,
            UseTransformPosition = true,
            UseTransformYRotation = true,
            SpawnOffset = 0.05f,
            ItemBaseName = itemBaseName,
            PlayCraftingFx = true,
            ItemRarityOverride = ItemStats.ItemRarity.Godlike,
            LevelBonus = upgradeItemStats == null ? 8 : upgradeItemStats.ItemLevel - GameSession.CurrentOverallLevel + 10,
        };

        spawnedLootTransforms.Clear();

        for (var i = itemPlatformTransforms.Length - 1; i >= 0; i--)
        {
            var platform = itemPlatformTransforms[i];
            var lootTransform = LootController.SpawnLoot(platform, lootSpawnOptions);

            if (lootTransform)
            {
                spawnedLootTransforms.Add(lootTransform);
            }
            
            // Upgrade stats overwrite the rolled stats of the spawned weapon or equipment, and
            // SetUp is run again to apply them.
            if (upgradeItemStats != null && lootTransform)
            {
                var wpu = lootTransform.GetComponent<WeaponPickUp>();
                if (wpu)
                {
                    wpu.ItemStats = upgradeItemStats;
                    wpu.SetUp();
                }
                else
                {
                    var equipment = lootTransform.GetComponent<Equipment>();

                    if (equipment)
                    {
                        equipment.ItemStats = upgradeItemStats;
                        equipment.SetUp();
                    }
                }
            }

            if (spawnOne)
            {
                break;
            }
        }
    }

    public void Craft()
    {
        //Debounce
        if ((Time.time - craftingTimeStamp) < 0.5f)
        {
            return;
        }

        // The timestamp is set before the essence check, so a failed attempt also blocks retries
        // for 0.5s.
        craftingTimeStamp = Time.time;

        var essenceCost = MathFormulas.GetCraftingCost(EssenceCostMultiplier);
        
        //Debounce, not enough essence
        if(PlayerLogic.PlayerInventory.Essence < essenceCost)
        {
            // Plays a sound as feedback when essence is short. Nothing is spent or spawned.
            SoundBridge.Hooks.DashSfx.Play(transform);
            return;
        }

        ClearSpawns();

        SoundBridge.Hooks.AnvilSfx.Play(transform.position);
        EffectsReferences.CraftingSparkEffectsPlayer.PlayEffect(transform.position + Vector3.up * 0.1f);

        PlayerLogic.Player.PlayerInventory.AddEssence(-essenceCost);

        var craftingType = ItemStats.ItemRarity.Legendary;
        var itemRoll = MathFormulas.GetItemRollWithRarityBonus();

        // A roll above 95 gives Godlike, above 85 gives Mythic, and anything else stays Legendary.
        // For example, a roll of 90 gives Mythic. A legendary anvil always gives Godlike.
        if (itemRoll > 95 || legendaryAnvil)
        {
            craftingType = ItemStats.ItemRarity.Godlike;
        }
        else if (itemRoll > 85)
        {
            craftingType = ItemStats.ItemRarity.Mythic;
        }

        var lootSpawnOptions = new LootSpawnOptions
        {
            WeaponSpawnWeight = 1f,
            EquipmentSpawnWeight = 1f,
            UseTransformPosition = true,
            UseTransformYRotation = true,
            SpawnOffset = 0.05f,
            PlayCraftingFx = true,
            ItemRarityOverride = craftingType,
            LevelBonus = legendaryAnvil ? 8 : 2
        };

        spawnedLootTransforms.Clear();

        foreach (var platform in itemPlatformTransforms)
        {
            var lootTransform = LootController.SpawnLoot(platform, lootSpawnOptions);

            if (lootTransform)
            {
                spawnedLootTransforms.Add(lootTransform);
            }
        }
        
        if(legendaryAnvil)
        {
            gameObject.SetActive(false);
        }
    }
}
