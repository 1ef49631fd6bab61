/*
 * Recolors a TextMeshPro label from the active palette's color for one slot, scaled by an
 * intensity factor. It does this at start and on each palette change event, the same way the
 * palette image component does.
 */
using TMPro;
using UnityEngine;
using Utility.Attribute;

namespace UI
{
    public class ColorPaletteText : MonoBehaviour
    {
        [GetComponent(SearchMode.Self)] public TextMeshProUGUI MyText;
        public float ColorIntensity = 1f;
        public ColorPaletteData.ColorPaletteType MyColorPaletteType;


        private void Awake()
        {
            ColorPaletteTab.ColorPaletteChangedEvent += UpdateColor;
        }
        private void OnDestroy()
        {
            ColorPaletteTab.ColorPaletteChangedEvent -= UpdateColor;
        }

        private void Start()
        {
            UpdateColor();
        }
        private void UpdateColor()
        {
            Color uiColor = ColorPaletteData.GetUIColor(MyColorPaletteType);
            uiColor *= ColorIntensity;
            // Color multiplication scales alpha as well, so the label's existing alpha is put back
            // before assigning.
            uiColor.a = MyText.color.a;
            
            MyText.color = uiColor;
        }
    }
}
