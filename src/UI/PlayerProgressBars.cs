/*
 * Forwards health and guard ratios to their progress bars and drives an invulnerability indicator
 * with a radial fill. Each static call does nothing when no scene instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class PlayerProgressBars : ProtectedSingletonBehavior<PlayerProgressBars>
    {
        [SerializeField] private ProgressBar healthProgressBar = null;
        [SerializeField] private ProgressBar guardProgressBar = null;

        [SerializeField] private GameObject invincibilityIndicator;
        [SerializeField] private Image invincibilityRadial;
        /// <summary>
        /// Its x and y are the fill bounds passed to Remap.
        /// </summary>
        [SerializeField] private Vector2 invincibilityRadialMinMix;

        public static void EnableHealthAnimator(bool enable)
        {
            if (Instance)
            {
                Instance.healthProgressBar.EnableAnimator(enable);
            }
        }

        public static void UpdateHealthBar(float ratio)
        {
            if (Instance)
            {
                Instance.healthProgressBar.UpdateValue(ratio, false);
            }
        }

        public static void UpdateGuardBar(float ratio)
        {
            if (Instance)
            {
                Instance.guardProgressBar.UpdateValue(ratio, false);
            }
        }

        public static void UpdateInvulnerabilityTimer(float value)
        {
            if (Instance)
            {
                Instance.DoUpdateInvulnerabilityTimer(value);
            }
        }

        /// <summary>
        /// A negative value hides both the indicator and the radial. A value of 0 shows the
        /// indicator without the radial. A positive value also shows the radial, with its fill
        /// taken from Remap of the 0 to 1 range onto the x and y of invincibilityRadialMinMix.
        /// </summary>
        void DoUpdateInvulnerabilityTimer(float value)
        {
            if (value < 0f)
            {
                invincibilityIndicator.SetActive(false);
                invincibilityRadial.gameObject.SetActive(false);
                return;
            }

            invincibilityIndicator.SetActive(true);

            float alpha = MathFormulas.Remap(value, 0f, 1f, invincibilityRadialMinMix.x, invincibilityRadialMinMix.y);
            invincibilityRadial.fillAmount = alpha;
            invincibilityRadial.gameObject.SetActive(value > 0f);
        }
    }
}
