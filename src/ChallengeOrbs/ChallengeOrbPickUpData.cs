namespace ChallengeOrbs
{
    /// <summary>
    /// One challenge orb the player holds: a curse, a boon and the boon's rolled amount. A purged
    /// orb keeps its boon but its curse no longer counts.
    /// </summary>
    public class ChallengeOrbPickUpData
    {
        public ChallengeOrbData ChallengeOrbData { get; }
        public ChallengeBuffData ChallengeBuffData { get; }
        public int BuffAmount { get; }
        public bool ChallengePurged { get; private set; }

        public ChallengeOrbPickUpData(ChallengeOrbData challengeOrbData, ChallengeBuffData challengeBuffData, int buffAmount, bool challengePurged = false)
        {
            ChallengeOrbData = challengeOrbData;
            ChallengeBuffData = challengeBuffData;
            BuffAmount = buffAmount;
            ChallengePurged = challengePurged;
        }

        public void PurgeChallenge()
        {
            ChallengePurged = true;
        }

        /// <summary>
        /// The tooltip text: the curse (struck through once purged), then the boon.
        /// </summary>
        public string GetCombinedString()
        {
            string curse = ChallengeOrbData.Description;
            if (ChallengePurged)
            {
                curse = $"<s>{curse}</s> (purged)";
            }

            return $"<color=#F1463E>{curse}</color>\n<color=#7FD46B>{ChallengeBuffData.GetDescription(BuffAmount)}</color>";
        }
    }
}
