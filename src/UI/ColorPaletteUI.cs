/*
 * Builds the palette list once at start. It sorts all palettes by unlock level and spawns one tab
 * per palette, filling in lock state, the name or a level requirement, color previews and the
 * "new" marker. It then wires controller navigation. The tabs form a vertical up/down chain, and
 * every tab's left goes to the first selectable of the visuals settings group. Each non-slider
 * selectable in that group points right to the first tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

namespace UI
{
    public class ColorPaletteUI : MonoBehaviour
    {
        public ColorPaletteTab ColorPaletteTabPrefab;
        public Transform ContentParent;

        private List<ColorPaletteData> allColorPaletteData = new List<ColorPaletteData>();
        private List<ColorPaletteTab> colorPaletteTabs = new List<ColorPaletteTab>();
        
        private void Start()
        {
            // OrderBy is a stable sort, so palettes with equal unlock levels keep their source
            // order.
            allColorPaletteData = ColorPaletteData.AllColorPaletteData.OrderBy(x => x.LevelUnlocked).ToList();
            
            for (int i = 0; i < allColorPaletteData.Count; i++)
            {
                var colorPaletteData = allColorPaletteData[i];
                var colorPaletteTab = Instantiate(ColorPaletteTabPrefab, ContentParent);
                colorPaletteTabs.Add(colorPaletteTab);
                colorPaletteTab.ColorPaletteData = colorPaletteData;
                // Activating the current palette here turns its border on and raises the change
                // event, which every tab built so far also receives.
                if (Global.ColorPalette == colorPaletteData)
                    colorPaletteTab.SetActiveColorPalette();

                colorPaletteTab.LockParent.SetActive(!colorPaletteData.IsUnlocked);
                colorPaletteTab.ColorNameText.text = colorPaletteData.IsUnlocked
                    ? colorPaletteData.name
                    : $"Requires level <color=red>{colorPaletteData.LevelUnlocked}</color>";

                // Previews force alpha to 1 so each swatch is fully visible even if the palette's
                // UI color is translucent.
                colorPaletteTab.BloodColorPreview.color = new Color(colorPaletteData.BloodUIColor.r,
                    colorPaletteData.BloodUIColor.g, colorPaletteData.BloodUIColor.b, 1f);
                colorPaletteTab.EnemyColorPreview.color = new Color(colorPaletteData.EnemyUIColor.r,
                    colorPaletteData.EnemyUIColor.g, colorPaletteData.EnemyUIColor.b, 1f);
                
                if (colorPaletteData.JustUnlocked)
                {
                    colorPaletteTab.NewColorGameObject.SetActive(true);
                    // The flag is cleared once shown, so the marker appears only on the first
                    // build after the palette unlocks.
                    colorPaletteData.JustUnlocked = false;
                }
                
                // Setup navigation
                var colorPaletteNavigation = colorPaletteTab.MySelectable.navigation;
                var purchaseGroup = SelectableController.Instance.SettingsVisualsSelectableGroup;
                // Every tab's left target is the first selectable in the visuals settings group.
                Selectable leftSelectable = purchaseGroup.Selectables[0].MySelectable;
                colorPaletteNavigation.selectOnLeft = leftSelectable;
                
                
                // Each tab links only to the tab created just before it; e.g. at i = 2, tab 1 gets
                // down to tab 2 and tab 2 gets up to tab 1.
                ColorPaletteTab topColorPaletteTab = (i > 0) ? colorPaletteTabs[i - 1] : null;

                if (topColorPaletteTab)
                {
                    // Navigation is a struct, so edits go to a copy that must be assigned back, as
                    // done for the previous tab here and for the current tab after this block.
                    var topNavigation = topColorPaletteTab.MySelectable.navigation;
                    topNavigation.selectOnDown = colorPaletteTab.MySelectable;
                    colorPaletteNavigation.selectOnUp = topColorPaletteTab.MySelectable;

                    topColorPaletteTab.MySelectable.navigation = topNavigation;
                }
                
                colorPaletteTab.MySelectable.navigation = colorPaletteNavigation;
            }
            
            var group = SelectableController.Instance.SettingsVisualsSelectableGroup;
            // Link every non-slider settings selectable to the first color palette tab
            foreach (var selectable in group.Selectables)
            {
                var nav = selectable.MySelectable.navigation;

                // Sliders keep their existing right navigation; every other selectable in the
                // group leads right to the first tab.
                if (selectable.MySelectable is not Slider)
                    nav.selectOnRight = colorPaletteTabs[0].MySelectable;
                
                selectable.MySelectable.navigation = nav;
            }
        }
    }
}
