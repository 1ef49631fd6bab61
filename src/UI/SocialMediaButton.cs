/*
 * Opens the inspector-set Url with Application.OpenURL when invoked.
 */
using UnityEngine;

namespace UI
{
    public class SocialMediaButton : MonoBehaviour
    {
        public string Url;

        public void GoToUrl()
        {
            Application.OpenURL(Url);
        }
    }
}
