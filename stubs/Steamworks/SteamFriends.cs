// Stand-in for Steamworks.NET: friends API; the persona name is the machine's user name and overlay pages are recorded, not shown.
using System;
using UnityEngine;

namespace Steamworks
{
    public static class SteamFriends
    {
        /// <summary>Stand-in only: the address last passed to ActivateGameOverlayToWebPage, or null.</summary>
        public static string LastOverlayWebPage { get; private set; }

        public static string GetPersonaName() => Environment.UserName;

        public static void ActivateGameOverlayToWebPage(string pchURL)
        {
            LastOverlayWebPage = pchURL;
        }

        static SteamFriends()
        {
            Engine.ResetHooks += ResetStatics;
        }

        internal static void ResetStatics()
        {
            LastOverlayWebPage = null;
        }
    }
}
