// Stand-in for Coffee UIParticle: the UI particle component; Play records that it plays (no particles are drawn).
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIParticle : MonoBehaviour
    {
        public bool isPlaying { get; private set; }

        /// <summary>Stand-in only: how many times Play was called.</summary>
        public int PlayCount { get; private set; }

        public void Play()
        {
            isPlaying = true;
            PlayCount++;
        }
    }
}
