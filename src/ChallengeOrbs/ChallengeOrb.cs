using PlayerLogic;
using UI;
using UnityEngine;

namespace ChallengeOrbs
{
    /// <summary>
    /// A challenge orb pickup (Interactive type ChallengeOrb). It rolls its curse and boon on
    /// Start unless both are set; activating it gives them to the player and removes the orb.
    /// </summary>
    public class ChallengeOrb : MonoBehaviour
    {
        [SerializeField] private ChallengeOrbData challengeOrbData;
        [SerializeField] private ChallengeBuffData challengeBuffData;

        private ChallengeOrbPickUpData challengeOrbPickUpData;
        private bool rolled;
        private bool activated;

        /// <summary>
        /// Rolled on first use, so a prompt shown before Start still reads the orb.
        /// </summary>
        public ChallengeOrbPickUpData ChallengeOrbPickUpData
        {
            get
            {
                Roll();
                return challengeOrbPickUpData;
            }
        }

        private void Start()
        {
            Roll();

            // Nothing left to offer: the orb is hidden, so no prompt reads an empty orb.
            if (challengeOrbPickUpData == null)
            {
                gameObject.SetActive(false);
            }
        }

        private void Roll()
        {
            if (rolled)
            {
                return;
            }

            rolled = true;
            challengeOrbPickUpData = challengeOrbData && challengeBuffData
                ? new ChallengeOrbPickUpData(challengeOrbData, challengeBuffData, challengeBuffData.GetRandomAmount())
                : ChallengeOrbController.GetRandomPickUpData();
        }

        public void Activate()
        {
            if (activated || ChallengeOrbPickUpData == null)
            {
                return;
            }

            activated = true;
            Player.PlayerStats.ChallengeOrbPickUpDatum.Add(ChallengeOrbPickUpData);

            PurgingStatue.PlayPurgeEffects(transform);
            ContextController.CloseAll();
            PlayerRaycast.ClearLastInteractive();
            // Off at once so the raycast cannot find it again before the destroy at frame end.
            gameObject.SetActive(false);
            Destroy(gameObject);
        }
    }
}
