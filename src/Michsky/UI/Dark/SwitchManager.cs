/*
 * Works as an on/off switch driven by its Button. A click flips isCurrentlyOn, plays the "Switch
 * On" or "Switch Off" animator state, and invokes OnEvents or OffEvents. With saveValue set, the
 * state is stored as the string "true" or "false" under switchTag and restored on every enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Michsky.UI.Dark
{
    public class SwitchManager : MonoBehaviour
    {
        /// <summary>
        /// The tag is the PlayerPrefs key, so two switches that share one read and overwrite each
        /// other's state.
        /// </summary>
        [TooltipAttribute("IMPORTANT! EVERY SWITCH MUST HAVE A DIFFERENT TAG")]
        [HeaderAttribute("SETTINGS")]
        public string switchTag = "Switch";
        /// <summary>
        /// Read only on the first enable with saveValue set and no saved key. Without saving, the
        /// state starts from isCurrentlyOn, which is false at first.
        /// </summary>
        public bool isOn = true;
        public bool saveValue = true;
        public bool invokeAtStart = true;

        private bool isCurrentlyOn;
        private Animator switchAnimator;

        public UnityEvent OnEvents;
        public UnityEvent OffEvents;

        private Button switchButton;
        
        void Awake()
        {
            switchAnimator = gameObject.GetComponent<Animator>();
            switchButton = gameObject.GetComponent<Button>();
            switchButton.onClick.AddListener(AnimateSwitch);
        }

        void OnEnable()
        {
            // A saved string other than "true" or "false" leaves the state and the animation
            // unchanged.
            if (saveValue == true)
            {
                if (!PlayerPrefs.HasKey(switchTag))
                {
                    if (isOn == true) { switchAnimator.Play("Switch On"); isCurrentlyOn = true; PlayerPrefs.SetString(switchTag, "true");}
                    else { switchAnimator.Play("Switch Off"); isCurrentlyOn = false; PlayerPrefs.SetString(switchTag, "false");}
                }

                else if (PlayerPrefs.GetString(switchTag) == "true") { switchAnimator.Play("Switch On"); isCurrentlyOn = true;}
                else if (PlayerPrefs.GetString(switchTag) == "false")  { switchAnimator.Play("Switch Off"); isCurrentlyOn = false; }
            }

            else 
            {
                if (isCurrentlyOn == true) { switchAnimator.Play("Switch On"); isCurrentlyOn = true; }
                else { switchAnimator.Play("Switch Off"); isCurrentlyOn = false; }         
            }

            // With invokeAtStart, the matching events fire on every enable, not only the first.
            if (invokeAtStart == true && isCurrentlyOn == true) OnEvents.Invoke();
            if (invokeAtStart == true && isCurrentlyOn == false) OffEvents.Invoke();
        }

        public void AnimateSwitch()
        {
            if (isCurrentlyOn == true)
            {
                switchAnimator.Play("Switch Off");
                isCurrentlyOn = false;
                OffEvents.Invoke();
                if (saveValue == true) PlayerPrefs.SetString(switchTag, "false");
            }

            else
            {
                switchAnimator.Play("Switch On");
                isCurrentlyOn = true;
                OnEvents.Invoke();
                if (saveValue == true) PlayerPrefs.SetString(switchTag, "true");
            }
        }

        public void Activate(bool on)
        {
            if (on != isCurrentlyOn)
            {
                // Submitting presses the button, so onClick runs AnimateSwitch with its events and
                // saving, just as a click does. An inactive or non-interactable button ignores it.
                switchButton.OnSubmit(null);
            }
        }
    }
}
