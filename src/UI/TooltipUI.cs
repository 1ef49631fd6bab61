/*
 * A single tooltip panel that any UI element can fill through the static SetTooltip; a null or
 * empty string hides it. The most recently enabled instance takes over, since OnEnable reassigns
 * Instance and instance override is allowed.
 */
using TMPro;
using UnityEngine;

namespace UI
{
    public class TooltipUI : ProtectedSingletonBehavior<TooltipUI>
    {
        public TextMeshProUGUI TooltipText;
        public Transform RootTransform;

        protected override bool AllowInstanceOverride => true;

        protected override void ProcessAwake()
        {
            // The panel starts hidden.
            DoSetTooltip(null);
        }
        
        private void OnEnable()
        {
            Instance = this;
        }

        public static void SetTooltip(string text)
        {
            if (Instance)
            {
                Instance.DoSetTooltip(text);    
            }
        }

        private void DoSetTooltip(string text)
        {
            // Without a root transform the call does nothing, not even hiding.
            if (RootTransform == null)
            {
                return;
            }

            if (string.IsNullOrEmpty(text))
            {
                RootTransform.gameObject.SetActive(false);
                return;
            }
            
            RootTransform.gameObject.SetActive(true);
            TooltipText.text = text;
        }
    }
}
