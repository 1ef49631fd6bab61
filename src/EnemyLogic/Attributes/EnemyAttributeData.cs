using System.Collections.Generic;
using UnityEngine;

namespace EnemyLogic.Attributes
{
    /// <summary>
    /// The attributes an enemy kind may get as an elite, and the hit colours elites use.
    /// </summary>
    [CreateAssetMenu(menuName = "Game Data/Enemy Attribute Data")]
    public class EnemyAttributeData : ScriptableObject
    {
        [SerializeField] private List<EnemyAttribute> enemyAttributes = new List<EnemyAttribute>();
        [SerializeField] private int attributeCount = 1;
        /// <summary>
        /// The attributes are given to every enemy of this kind, and it never becomes elite.
        /// </summary>
        [SerializeField] private bool spawnByDefault;
        [SerializeField] private HitColorData hitColorData;

        public bool SpawnByDefault => spawnByDefault;
        public HitColorData HitColorData => hitColorData;

        /// <summary>
        /// attributeCount distinct attributes in random order (all of them when spawned by
        /// default), at most as many as there are.
        /// </summary>
        public List<EnemyAttribute> GetRandomEnemyAttributes()
        {
            var attributes = new List<EnemyAttribute>();
            foreach (EnemyAttribute enemyAttribute in enemyAttributes)
            {
                if (enemyAttribute)
                {
                    attributes.Add(enemyAttribute);
                }
            }

            attributes.Shuffle();

            int count = spawnByDefault ? attributes.Count : Mathf.Clamp(attributeCount, 0, attributes.Count);
            attributes.RemoveRange(count, attributes.Count - count);
            return attributes;
        }
    }
}
