/*
 * Switches three on-screen area-effect indicators (poison, corrosive and slow) on or off. Static
 * calls reach the scene's singleton instance and set the matching inspector-assigned GameObject
 * active or inactive.
 */
using UnityEngine;

namespace UI
{
    public class AreaEffectIndicatorUI : ProtectedSingletonBehavior<AreaEffectIndicatorUI>
    {
        [SerializeField]
        private GameObject poisonAreaIndicator;
        
        [SerializeField]
        private GameObject corrosiveAreaIndicator;
        
        [SerializeField]
        private GameObject slowAreaIndicator;
        
        public static void ShowPoisonIndicator(bool show)
        {
            // Unity's bool conversion is false for a null or destroyed object, so calls made with
            // no live UI are ignored.
            if ((bool)Instance)
            {
                Instance.poisonAreaIndicator.SetActive(show);
            }
        }
        
        public static void ShowCorrosiveIndicator(bool show)
        {
            if ((bool)Instance)
            {
                Instance.corrosiveAreaIndicator.SetActive(show);
            }
        }
        
        public static void ShowSlowIndicator(bool show)
        {
            if ((bool)Instance)
            {
                Instance.slowAreaIndicator.SetActive(show);
            }
        }
    }
}
