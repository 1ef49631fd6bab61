/*
 * Represents one floor-plate slot. Hiding a block resets it to a faint alpha with the animator
 * off, and Activate brightens a visible block once, returning whether it changed.
 */
using UnityEngine;

namespace UI
{
    public class FloorPlateBlock : MonoBehaviour
    {
        public CanvasGroup MyCanvasGroup;
        
        public Animator MyAnimator;

        private const float ActiveAlpha = 0.8f;
        
        private const float InactiveAlpha = 0.15f;

        public bool Activated { get; private set; }

        public bool Activate()
        {
            // Returns false for a hidden or already activated block, so repeated triggers cannot
            // activate it again.
            if (!gameObject.activeSelf || Activated) return false;
            
            MyCanvasGroup.alpha = ActiveAlpha;
            Activated = true;
            return true;
        }

        public void Animate()
        {
            MyAnimator.enabled = true;
        }

        public void Show()
        {
            // Show only enables the object; alpha and animator state are whatever Hide last left
            // them.
            gameObject.SetActive(true);
        }
        
        public void Hide()
        {
            gameObject.SetActive(false);
            MyCanvasGroup.alpha = InactiveAlpha;
            MyAnimator.enabled = false;
            Activated = false;
        }
    }
}
