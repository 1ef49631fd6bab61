// Stand-in for Ara Trails: the trail component, a holder of its colour, emit flag and space; no trail is drawn.
using UnityEngine;

namespace Ara
{
    public class AraTrail : MonoBehaviour
    {
        public Color initialColor = Color.white;
        public bool emit = true;
        public Transform customSpace;

        /// <summary>Stand-in only: how many times Clear was called (no trail points are kept).</summary>
        public int ClearCount { get; private set; }

        public void Clear()
        {
            ClearCount++;
        }
    }
}
