using UnityEngine;

namespace ChallengeOrbs
{
    /// <summary>
    /// The curse half of a challenge orb. Loaded by ChallengeOrbController from Resources.
    /// </summary>
    [CreateAssetMenu(menuName = "Game Data/Challenge Orb Data")]
    public class ChallengeOrbData : ScriptableObject
    {
        /// <summary>
        /// Saved as an int (SessionProgressData), so members must not be reordered.
        /// </summary>
        public enum ChallengeType
        {
            AggressiveEnemies,
            CorrosiveGroundOnDeath,
            CrushingBlows,
            DeadlyTraps,
            DelimbedBerserk,
            DelimbedExplosion,
            DelimbedSpawn,
            DurableEnemies,
            EliteBosses,
            EnemyCrit,
            FasterEnemies,
            FloorPlateEnemyRespawn,
            HuntersMark,
            JumpScareProjectiles,
            JumpScareSlow,
            ScareOnDeath,
            SlowingGroundOnDeath
        }

        [SerializeField] private ChallengeType myChallengeType;
        [SerializeField] private int value;
        [SerializeField] private int itemLevelBonus;
        [SerializeField] private Sprite challengeBuffCurse;
        /// <summary>
        /// May hold {0} for Value and {1} for ItemLevelBonus.
        /// </summary>
        [SerializeField, TextArea] private string description;

        public ChallengeType MyChallengeType => myChallengeType;
        /// <summary>
        /// The curse strength: a percent or a one-to-hundred chance, depending on the type.
        /// </summary>
        public int Value => value;
        public int ItemLevelBonus => itemLevelBonus;
        public Sprite ChallengeBuffCurse => challengeBuffCurse;
        public string Description => string.IsNullOrEmpty(description) ? string.Empty : string.Format(description, value, itemLevelBonus);
    }
}
