/*
 * Opens the game's store page in the Steam overlay, doing nothing when the Steam API isn't
 * initialized.
 */
using Steamworks;
using UnityEngine;

namespace UI
{
    public class WishlistButton : MonoBehaviour
    {
        public void GoToStorePage()
        {
            if (SteamManager.Initialized)
                SteamFriends.ActivateGameOverlayToWebPage("https://store.steampowered.com/app/1494810/Mortal_Sin/");
        }
    }
}
