/*
 * Displays the player's essence as a number that counts toward the inventory total over two-second
 * windows, plus a floating change label and a sin-token counter. Each frame Update passes the live
 * total to UpdateUIValue, which advances a shared timer and interpolates from lerpStart.
 * UpdateEssenceFloatingText restarts that window from the value currently shown.
 */
using System;
using TMPro;
using UnityEngine;

namespace UI
{
    public class CurrencyUI : ProtectedSingletonBehavior<CurrencyUI>
    {
        [SerializeField]
        private TextMeshProUGUI essenceText;
        
        [SerializeField]
        private TextMeshProUGUI essenceFloatingText;

        [SerializeField]
        private TextMeshProUGUI sinTokenText;

        [SerializeField]
        private GameObject sinTokenRoot;

        [NonSerialized]
        public int EssenceUIValue;
        
        private int essenceLerpStart;

        private float essenceCurrentTime;

        private const float CurrencyUpdateTime = 2;

        public void Update()
        {
            UpdateUIValue(PlayerLogic.PlayerInventory.Essence, ref EssenceUIValue, ref essenceCurrentTime, ref essenceLerpStart);
            // The text is only reassigned when the shown value changes, so TextMeshPro is not
            // rebuilt every frame.
            if (EssenceUIValue != lastEssenceUIValue)
            {
                essenceText.text = $"{EssenceUIValue}";
            }
            lastEssenceUIValue = EssenceUIValue;
        }

        public static void SetSinTokenValue(int value)
        {
            if ((bool)Instance)
            {
                Instance.DoSetSinTokenValue(value);
            }
        }

        private void DoSetSinTokenValue(int value)
        {
            // The counter's root is hidden for zero or negative counts.
            sinTokenRoot.SetActive(value > 0);
            sinTokenText.text = $"{value}";
        }

        public static void SetUIValue(int value)
        {
            if ((bool)Instance)
            {
                // Update overwrites this on its next interpolating frame.
                Instance.EssenceUIValue = value;
            }
        }

        public static void UpdateEssenceFloatingText(int value)
        {
            if ((bool)Instance)
            {
                Instance.DoUpdateEssenceFloatingText(value);
            }
        }

        private void DoUpdateEssenceFloatingText(int value)
        {
            // Disabling then enabling in one call re-runs the label's enable callbacks, restarting
            // anything that starts on enable.
            essenceFloatingText.gameObject.SetActive(false);
            essenceFloatingText.gameObject.SetActive(true);

            var plus = value > 0 ? "+" : string.Empty;
            essenceFloatingText.text = $"{plus}{value}";

            essenceLerpStart = EssenceUIValue;
            essenceCurrentTime = 0;
        }

        private int lastEssenceUIValue;
        
        /// <summary>
        /// Mathf.Lerp clamps its fraction to 0..1. For example, lerpStart 100, currency 200 and 1
        /// second elapsed give floor(150) = 150, and once elapsed time passes 2 seconds the value
        /// rests at 200.
        /// </summary>
        internal static void UpdateUIValue(int currency, ref int uiValue, ref float currentTime, ref int lerpStart)
        {
            // Once the window has run, the next frame starts a fresh one from the live total and
            // leaves uiValue untouched for that frame.
            if (currentTime >= CurrencyUpdateTime)
            {
                lerpStart = currency;
                currentTime = 0;
                PlayerLogic.Player.PlayerInventory.CumulativeEssenceDisplayValue = 0;
                return;
            }

            currentTime += Time.deltaTime;
            var percent = currentTime / CurrencyUpdateTime;
            uiValue = Mathf.FloorToInt(Mathf.Lerp(lerpStart, currency, percent));
        }
    }
}
