/*
 * Spawns one loot item at this object on Start. If the item is a weapon, it is parented here and
 * posed using the local transform of the weapon's corpse reference. With SpawnBestWeapons set, the
 * item is forced to Rare or Legendary and gets a level bonus of 1 to 3.
 */
using UnityEngine;

public class WeaponSpawner : MonoBehaviour
{
    public bool SpawnBestWeapons;

    private void Start()
    {
        var options = new LootSpawnOptions()
        {
            WeaponSpawnWeight = 1f,
            UseTransformPosition = true,
            DoNotHighlightOnSpawn = true,
            SpawnOffset = .025f,
        };
        if (SpawnBestWeapons)
        {
            // Only two rarities come out: Legendary for a roll above 85, otherwise Rare.
            var rarity = (int)(MathFormulas.GetItemRollWithRarityBonus() > 85 ? ItemStats.ItemRarity.Legendary : ItemStats.ItemRarity.Rare);
            options.ItemRarityOverride = (ItemStats.ItemRarity?)rarity;
            options.LevelBonus = Random.Range(1, 4);
        }
        var spawnedWeapon = LootController.SpawnLoot(transform, options);
        if (spawnedWeapon == null)
        {
            return;
        }
        var weaponPickUp = spawnedWeapon.GetComponent<WeaponPickUp>();
        if (weaponPickUp == null)
        {
            return;
        }
        // The local scale, position and rotation are copied after parenting, so they are relative
        // to this spawner.
        var target = weaponPickUp.CorpseReference;
        spawnedWeapon.SetParent(transform);
        spawnedWeapon.localScale = target.localScale;
        spawnedWeapon.localPosition = target.localPosition;
        spawnedWeapon.localRotation = target.localRotation;
    }
}
