using UnityEngine;

namespace EnemyLogic.Data
{
    /// <summary>
    /// Points at an enemy prefab, so an enemy can spawn copies or minions of a kind.
    /// </summary>
    [CreateAssetMenu(menuName = "Game Data/Enemy Prefab Reference")]
    public class EnemyPrefabReference : ScriptableObject
    {
        [SerializeField] private EnemyBehaviour enemyPrefab;

        public EnemyBehaviour EnemyPrefab => enemyPrefab;
    }
}
