// Stand-in for Michsky Dark UI: the settings slider wrapper; keeps its slider's value in PlayerPrefs under sliderTag (defaultValue until one is saved).
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.UI.Dark
{
    public class SliderManager : MonoBehaviour
    {
        public Slider mainSlider;

        /// <summary>The PlayerPrefs key the value is kept under.</summary>
        public string sliderTag = "Slider";
        public bool saveValue = true;

        /// <summary>The value written when nothing is saved yet.</summary>
        public float defaultValue = 1f;

        private void Awake()
        {
            if (mainSlider == null)
            {
                mainSlider = GetComponent<Slider>();
            }

            if (saveValue && !PlayerPrefs.HasKey(sliderTag))
            {
                PlayerPrefs.SetFloat(sliderTag, defaultValue);
            }

            if (mainSlider != null)
            {
                if (saveValue)
                {
                    mainSlider.value = PlayerPrefs.GetFloat(sliderTag);
                }
                mainSlider.onValueChanged.AddListener(OnValueChanged);
            }
        }

        private void OnValueChanged(float value)
        {
            if (saveValue)
            {
                PlayerPrefs.SetFloat(sliderTag, value);
            }
        }

        /// <summary>Moves the slider, so its onValueChanged listeners run, and saves the value.</summary>
        public void SetValue(float value)
        {
            if (mainSlider == null)
            {
                mainSlider = GetComponent<Slider>();
            }

            if (mainSlider != null)
            {
                mainSlider.value = value;
                value = mainSlider.value;
            }
            if (saveValue)
            {
                PlayerPrefs.SetFloat(sliderTag, value);
            }
        }
    }
}
