using EnemyLogic.Attributes;
using UnityEngine;

namespace EnemyAttributes
{
    /// <summary>
    /// Spawns a prefab at the enemy's target every few seconds.
    /// </summary>
    public class EnemyAttributeSpawnObject : EnemyAttribute
    {
        public Vector2 CooldownRange = new Vector2(4f, 8f);
        public GameObject SpawnPrefab;

        private float lastSpawnTimestamp;
        private float currentCooldown;

        private void OnEnable()
        {
            // The first spawn also waits a cooldown.
            lastSpawnTimestamp = Time.time;
            SetCooldown();
        }

        public void TrySpawn(Transform target)
        {
            if (!target || !SpawnPrefab || Time.time - lastSpawnTimestamp < currentCooldown)
            {
                return;
            }

            SetCooldown();
            lastSpawnTimestamp = Time.time;
            // Placed on the floor under the target.
            SpawnGameObject.Spawn(target, SpawnPrefab);
        }

        private void SetCooldown()
        {
            currentCooldown = Random.Range(CooldownRange.x, CooldownRange.y);
        }
    }
}
