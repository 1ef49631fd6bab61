using System.Collections.Generic;
using PlayerLogic;
using UnityEngine;

namespace ChallengeOrbs
{
    /// <summary>
    /// Holds the challenge orb and buff assets, rolls random orbs, and on Start gives the player
    /// back the orbs saved in the session.
    /// </summary>
    public class ChallengeOrbController : ProtectedSingletonBehavior<ChallengeOrbController>
    {
        /// <summary>
        /// Resources folders of the ChallengeOrbData and ChallengeBuffData assets.
        /// </summary>
        public const string ChallengeOrbDataPath = "ChallengeOrbData";
        public const string ChallengeBuffDataPath = "ChallengeBuffData";

        private static List<ChallengeOrbData> challengeOrbDatum;
        private static List<ChallengeBuffData> challengeBuffDatum;
        /// <summary>
        /// The stats the save was last restored into, so a second controller start in the same
        /// session does not drop orbs picked up since the save.
        /// </summary>
        private static PlayerStats restoredPlayerStats;

        public static ICollection<ChallengeOrbData> ChallengeOrbDatum
        {
            get
            {
                LoadData(false);
                return challengeOrbDatum;
            }
        }

        public static ICollection<ChallengeBuffData> ChallengeBuffDatum
        {
            get
            {
                LoadData(false);
                return challengeBuffDatum;
            }
        }

        protected override void ProcessAwake()
        {
            LoadData(true);
        }

        protected override void ProcessStart()
        {
            // The player's stats exist once the player is awake; the restore runs before the start
            // callbacks, so they read the restored orbs.
            if (Player.PlayerStats != null)
            {
                RestoreChallenges();
            }
            else
            {
                Player.DoAfterAwake(RestoreChallenges);
            }
        }

        private static void LoadData(bool reload)
        {
            if (reload || challengeOrbDatum == null)
            {
                challengeOrbDatum = new List<ChallengeOrbData>(Resources.LoadAll<ChallengeOrbData>(ChallengeOrbDataPath));
            }

            if (reload || challengeBuffDatum == null)
            {
                challengeBuffDatum = new List<ChallengeBuffData>(Resources.LoadAll<ChallengeBuffData>(ChallengeBuffDataPath));
            }
        }

        /// <summary>
        /// Rebuilds the player's orbs from the saved session; saved types without an asset are
        /// skipped. Does nothing for a session that was never saved.
        /// </summary>
        private static void RestoreChallenges()
        {
            PlayerStats playerStats = Player.PlayerStats;
            if (playerStats == null || playerStats == restoredPlayerStats)
            {
                return;
            }

            restoredPlayerStats = playerStats;

            if (!Global.Exists || !Global.SessionProgressData.IsValid)
            {
                return;
            }

            playerStats.ChallengeOrbPickUpDatum.Clear();
            foreach (ChallengeOrbSaveData saveData in Global.SessionProgressData.ChallengeOrbSaveDatum)
            {
                ChallengeOrbData orbData = GetChallengeOrbData(saveData.MyChallengeType);
                ChallengeBuffData buffData = GetChallengeBuffData(saveData.MyChallengeBuff);
                if (orbData == null || buffData == null)
                {
                    continue;
                }

                playerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbPickUpData(orbData, buffData, saveData.Amount, saveData.Purged));
            }
        }

        /// <summary>
        /// Adds count random orbs to the player (New Game+). Stops early when no curse or boon is
        /// left to give.
        /// </summary>
        public static void AddChallenges(int count)
        {
            if (Player.PlayerStats == null)
            {
                return;
            }

            for (int i = 0; i < count; i++)
            {
                ChallengeOrbPickUpData pickUpData = GetRandomPickUpData();
                if (pickUpData == null)
                {
                    return;
                }

                Player.PlayerStats.ChallengeOrbPickUpDatum.Add(pickUpData);
            }
        }

        /// <summary>
        /// A random curse the player does not hold yet with a random boon the player does not hold
        /// yet, leaving out those the class bans; null when none is left.
        /// </summary>
        public static ChallengeOrbPickUpData GetRandomPickUpData()
        {
            var orbOptions = new List<ChallengeOrbData>();
            foreach (ChallengeOrbData orbData in ChallengeOrbDatum)
            {
                if (IsBanned(orbData.MyChallengeType) || HoldsChallenge(orbData.MyChallengeType))
                {
                    continue;
                }

                orbOptions.Add(orbData);
            }

            var buffOptions = new List<ChallengeBuffData>();
            foreach (ChallengeBuffData buffData in ChallengeBuffDatum)
            {
                if (IsBanned(buffData.MyChallengeBuff) || HoldsBuff(buffData.MyChallengeBuff))
                {
                    continue;
                }

                buffOptions.Add(buffData);
            }

            if (orbOptions.Count < 1 || buffOptions.Count < 1)
            {
                return null;
            }

            ChallengeOrbData orb = orbOptions[Random.Range(0, orbOptions.Count)];
            ChallengeBuffData buff = buffOptions[Random.Range(0, buffOptions.Count)];
            return new ChallengeOrbPickUpData(orb, buff, buff.GetRandomAmount());
        }

        public static ChallengeOrbData GetChallengeOrbData(ChallengeOrbData.ChallengeType challengeType)
        {
            foreach (ChallengeOrbData orbData in ChallengeOrbDatum)
            {
                if (orbData.MyChallengeType == challengeType)
                {
                    return orbData;
                }
            }

            return null;
        }

        public static ChallengeBuffData GetChallengeBuffData(ChallengeBuffData.ChallengeBuff challengeBuff)
        {
            foreach (ChallengeBuffData buffData in ChallengeBuffDatum)
            {
                if (buffData.MyChallengeBuff == challengeBuff)
                {
                    return buffData;
                }
            }

            return null;
        }

        private static bool IsBanned(ChallengeOrbData.ChallengeType challengeType)
        {
            PlayerClassData playerClass = Global.Exists ? Global.PlayerClass : null;
            return playerClass != null && playerClass.BannedChallengeTypes != null && playerClass.BannedChallengeTypes.Contains(challengeType);
        }

        private static bool IsBanned(ChallengeBuffData.ChallengeBuff challengeBuff)
        {
            PlayerClassData playerClass = Global.Exists ? Global.PlayerClass : null;
            return playerClass != null && playerClass.BannedChallengeBuffs != null && playerClass.BannedChallengeBuffs.Contains(challengeBuff);
        }

        private static bool HoldsChallenge(ChallengeOrbData.ChallengeType challengeType)
        {
            if (Player.PlayerStats == null)
            {
                return false;
            }

            foreach (ChallengeOrbPickUpData pickUpData in Player.PlayerStats.ChallengeOrbPickUpDatum)
            {
                if (pickUpData.ChallengeOrbData.MyChallengeType == challengeType)
                {
                    return true;
                }
            }

            return false;
        }

        private static bool HoldsBuff(ChallengeBuffData.ChallengeBuff challengeBuff)
        {
            if (Player.PlayerStats == null)
            {
                return false;
            }

            foreach (ChallengeOrbPickUpData pickUpData in Player.PlayerStats.ChallengeOrbPickUpDatum)
            {
                if (pickUpData.ChallengeBuffData.MyChallengeBuff == challengeBuff)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
