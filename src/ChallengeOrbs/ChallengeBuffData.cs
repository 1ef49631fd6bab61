using UnityEngine;

namespace ChallengeOrbs
{
    /// <summary>
    /// The boon half of a challenge orb. Loaded by ChallengeOrbController from Resources.
    /// </summary>
    [CreateAssetMenu(menuName = "Game Data/Challenge Buff Data")]
    public class ChallengeBuffData : ScriptableObject
    {
        /// <summary>
        /// Saved as an int (SessionProgressData), so members must not be reordered.
        /// </summary>
        public enum ChallengeBuff
        {
            AttackBoost,
            BashDamageBoost,
            BlueEssenceGainBoost,
            DefenseBoost,
            HealthBoost,
            HealthPotionHealBoost,
            ItemRarityBoost,
            KickDamageBoost,
            LuckBoost,
            PowerStrikeDamageBoost,
            RedEssenceGainBoost,
            SpeedBoost,
            WizardOilRestoreBoost,
            YellowEssenceGainBoost
        }

        [SerializeField] private ChallengeBuff myChallengeBuff;
        [SerializeField] private Sprite challengeBuffSprite;
        /// <summary>
        /// Inclusive range the buff amount is rolled in, e.g. (10, 20) for a 10 to 20 percent boost.
        /// </summary>
        [SerializeField] private Vector2Int amountRange = new Vector2Int(10, 20);
        /// <summary>
        /// {0} is replaced by the rolled amount, e.g. "+{0}% attack".
        /// </summary>
        [SerializeField, TextArea] private string description;

        public ChallengeBuff MyChallengeBuff => myChallengeBuff;
        public Sprite ChallengeBuffSprite => challengeBuffSprite;

        public int GetRandomAmount()
        {
            // Int Random.Range leaves out the max, hence the + 1.
            return Random.Range(amountRange.x, amountRange.y + 1);
        }

        public string GetDescription(int amount)
        {
            return string.IsNullOrEmpty(description) ? $"{myChallengeBuff} +{amount}%" : string.Format(description, amount);
        }
    }
}
