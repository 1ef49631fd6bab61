// Stand-in for Steamworks.NET: user stats and achievements, kept in memory for this run.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private static readonly HashSet<string> achieved = new HashSet<string>();

        /// <summary>Stand-in only: how many times StoreStats was called.</summary>
        public static int StoreCount { get; private set; }

        public static bool RequestCurrentStats() => true;

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = achieved.Contains(pchName);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            achieved.Add(pchName);
            return true;
        }

        public static bool StoreStats()
        {
            StoreCount++;
            return true;
        }

        /// <summary>Stand-in only: forgets every achievement and store.</summary>
        static SteamUserStats()
        {
            Engine.ResetHooks += ResetStatics;
        }

        internal static void ResetStatics()
        {
            achieved.Clear();
            StoreCount = 0;
        }
    }
}
