// Stand-in for Volumetric Light Beam: the beam component, a plain holder; nothing is drawn.
using UnityEngine;

namespace VLB
{
    public class VolumetricLightBeamSD : MonoBehaviour
    {
        /// <summary>Nothing to rebuild in the stand-in.</summary>
        public void UpdateAfterManualPropertyChange()
        {
        }
    }
}
