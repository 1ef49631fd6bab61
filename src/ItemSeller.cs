using UnityEngine;

/// <summary>
/// Sells equipment and weapons for gold essence: a base value per rarity step, scaled with item
/// level.
/// </summary>
public static class ItemSeller
{
    private const int BaseSellValue = 25;
    private const int SellValuePerItemLevel = 5;

    /// <summary>
    /// Items can be sold anywhere but in the graveyard.
    /// </summary>
    public static bool CanSell => !GraveyardController.Active;

    /// <summary>
    /// E.g. a Rare (1) item of level 10 is worth (25 + 50) * 2 = 150 before the area scaling of
    /// FoodController.
    /// </summary>
    public static int GetSellValue(ItemStats itemStats)
    {
        if (itemStats == null)
        {
            return 0;
        }

        int rarityMultiplier = 1 + (int) itemStats.MyItemRarity;
        return (BaseSellValue + Mathf.Max(0, itemStats.ItemLevel) * SellValuePerItemLevel) * rarityMultiplier;
    }

    /// <summary>
    /// Removes the item. With spawnEssence its value drops as gold essence that flies to the
    /// player; without it (an item destroyed by other means) nothing is paid.
    /// </summary>
    public static void SellItem(ItemStats itemStats, string baseName, Transform t, bool spawnEssence)
    {
        if (!t)
        {
            return;
        }

        if (spawnEssence)
        {
            Vector3 position = t.position;
            FoodController.SpawnFood(position + Vector3.up * 0.1f, GetSellValue(itemStats), ResourceType.Essence, true, true);
            SoundBridge.Hooks.SellItemSfx.Play(position);
            EffectsReferences.SellItemEffectsPlayer.PlayEffect(position);
        }

        Object.Destroy(t.gameObject);
    }
}
