/*
 * Moves a UI Slider by changeValue on every frame that the named axis reads exactly 1 or -1, so a
 * partial tilt does nothing. Start takes the Slider from the same object if none is set, then
 * disables the component, so Update runs only after something enables it again.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Michsky.UI.Dark
{
    public class SliderGamepadManager : MonoBehaviour
    {
        [HeaderAttribute("INPUT")]
        public string horizontalAxis = "Xbox Right Stick Horizontal";

        [HeaderAttribute("SLIDER")]
        public Slider sliderObject;
        public float changeValue = 0.5f;

        void Start()
        {
            if (sliderObject == null)
            {
                sliderObject = gameObject.GetComponent<Slider>();
            }

            enabled = false;
        }

        void Update()
        {
            var inputValue = Input.GetAxis(horizontalAxis);
            
            if (inputValue == 1)
            {
                sliderObject.value += changeValue;
            }
            else if (inputValue == -1)
            {
                sliderObject.value -= changeValue;
            }
        }
    }
}
