using System;
using UnityEngine;

namespace EnemyLogic.Data
{
    /// <summary>
    /// What an enemy drops on death, as weights for LootController.SpawnLoot. Elites and bosses
    /// multiply the item weights and essence, and always drop essence when essence is rolled.
    /// </summary>
    [Serializable]
    public class LootData
    {
        [SerializeField] private float equipmentSpawnWeight;
        [SerializeField] private float weaponSpawnWeight;
        [SerializeField] private float essenceSpawnWeight = 1f;
        [SerializeField] private float dropChestSpawnWeight;
        [SerializeField] private int essenceValue = 50;
        [SerializeField] private float eliteMultiplier = 2f;
        [SerializeField] private float bossMultiplier = 2f;
        [SerializeField] private float spawnOffset = 0.025f;

        public void SpawnLoot(Transform t, EnemyType type, bool isElite)
        {
            // Minions and the pursuer spawn without end, so they drop nothing.
            if (type == EnemyType.Minion || type == EnemyType.Pursuer)
            {
                return;
            }

            float multiplier = (isElite ? eliteMultiplier : 1f) * (type == EnemyType.Boss ? bossMultiplier : 1f);

            var lootSpawnOptions = new LootSpawnOptions
            {
                EquipmentSpawnWeight = equipmentSpawnWeight * multiplier,
                WeaponSpawnWeight = weaponSpawnWeight * multiplier,
                EssenceSpawnWeight = essenceSpawnWeight,
                DropChestSpawnWeight = dropChestSpawnWeight,
                EssenceValue = Mathf.FloorToInt(essenceValue * multiplier),
                GuaranteeEssence = isElite || type == EnemyType.Boss,
                LevelBonus = isElite ? 1 : 0,
                SpawnOffset = spawnOffset
            };

            LootController.SpawnLoot(t, lootSpawnOptions);
        }
    }
}
