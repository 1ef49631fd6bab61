/// <summary>
/// What LootController.SpawnLoot may drop and how. The four weights pick the outcome; all zero
/// drops nothing.
/// </summary>
public class LootSpawnOptions
{
    public float EquipmentSpawnWeight;
    public float WeaponSpawnWeight;
    public float EssenceSpawnWeight;
    public float DropChestSpawnWeight;

    public bool UseCameraRelativePosition;
    public bool UseTransformPosition;
    public bool UseTransformForward;
    public bool UseTransformYRotation;
    public bool GuaranteeEssence;
    public bool PlayCraftingFx;
    public bool DoNotHighlightOnSpawn;
    public bool MaySpawnEnemy;

    public float SpawnOffset;
    public int EssenceValue;
    public int LevelBonus;
    public string ItemBaseName;

    public ItemStats.ItemRarity? ItemRarityOverride;
    public DropChest.DropChestSpawnStyle DropChestSpawnStyle;
}
