/*
 * Checks the palette list on the visuals tab. OpenPaletteList builds a ColorPaletteTab prefab and
 * a VisualsTab holding ColorPaletteUI, a blood-tinted image and an enemy-tinted text, then returns
 * the tabs after one step. Tests choose palettes and read Global.ColorPalette, the name stored in
 * PlayerPrefs, the borders and the tint colours, and whether the choice survives a restart.
 */
using System.Linq;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class ColorPaletteTests : GameTest
    {
        private ColorPaletteImage image;
        private ColorPaletteText text;

        /// <summary>The settings' visuals tab: the palette list, and a palette-tinted image and text.</summary>
        private ColorPaletteTab[] OpenPaletteList()
        {
            GameRig.Global();
            Engine.Step();
            MenuRig.Selectables("SettingsVisualsSelectableGroup");
            GameObject tabPrefab = Host.Prefab("ColorPaletteTab", go =>
            {
                var tab = go.AddComponent<ColorPaletteTab>();
                tab.MySelectable = go.AddComponent<Button>();
                tab.ColorNameText = MenuRig.Text(go, "Name");
                tab.NewColorGameObject = MenuRig.Empty(go, "New");
                tab.SelectHighlight = MenuRig.Empty(go, "Select");
                tab.ActiveColorBorder = MenuRig.Empty(go, "Border");
                tab.LockParent = MenuRig.Empty(go, "Lock");
                tab.BloodColorPreview = MenuRig.Image(go, "Blood");
                tab.EnemyColorPreview = MenuRig.Image(go, "Enemy");
            });
            GameObject visuals = Host.Build("VisualsTab", go =>
            {
                Host.Add<ColorPaletteUI>(go,
                    ("ColorPaletteTabPrefab", tabPrefab.GetComponent<ColorPaletteTab>()),
                    ("ContentParent", MenuRig.Empty(go, "Content").transform));
                Host.Add<ColorPaletteImage>(Host.Child(go, "BloodBar", typeof(Image)), ("MyColorPaletteType", ColorPaletteData.ColorPaletteType.Blood));
                Host.Add<ColorPaletteText>(Host.Child(go, "EnemyLabel", typeof(TextMeshProUGUI)), ("MyColorPaletteType", ColorPaletteData.ColorPaletteType.Enemy));
            });
            image = visuals.GetComponentInChildren<ColorPaletteImage>();
            text = visuals.GetComponentInChildren<ColorPaletteText>();
            Engine.Step();
            // The tabs are read after this step from under VisualsTab, one per palette, as the
            // first test checks.
            return visuals.GetComponentsInChildren<ColorPaletteTab>();
        }

        /// <summary>
        /// Single throws unless exactly one tab holds the named palette.
        /// </summary>
        private static ColorPaletteTab TabOf(ColorPaletteTab[] tabs, string palette) => tabs.Single(t => t.ColorPaletteData.name == palette);

        [Fact]
        public void ChosenPaletteBecomesGlobalIsStoredRecoloursTheUiAndIsReadBackOnTheNextStart()
        {
            ColorPaletteTab[] tabs = OpenPaletteList();
            Assert.Equal(ColorPaletteData.AllColorPaletteData.Length, tabs.Length);
            // Crimson is active on a fresh start, and its tab carries the border.
            Assert.True(TabOf(tabs, "Crimson").ActiveColorBorder.activeSelf);

            TabOf(tabs, "Ashen").SetActiveColorPalette();

            ColorPaletteData ashen = TabOf(tabs, "Ashen").ColorPaletteData;
            Assert.Same(ashen, Global.ColorPalette);
            // The palette is stored under its name.
            Assert.Equal("Ashen", PlayerPrefs.GetString(ColorPaletteData.ActiveColorPaletteKey));
            Assert.False(TabOf(tabs, "Crimson").ActiveColorBorder.activeSelf);
            Assert.Equal(ashen.BloodUIColor, image.MyImage.color);
            Assert.Equal(ashen.EnemyUIColor, text.MyText.color);

            PlayerPrefs.Save();
            // Saving, restarting the host on the same data folder and rebuilding Global shows the
            // choice is read back from storage.
            Host.Begin(DataFolder);
            GameRig.Global();
            Assert.Equal("Ashen", Global.ColorPalette.name);
            AssertNoExceptions();
        }

        [Fact]
        public void LockedPaletteShowsItsLevelAndCannotBeChosen()
        {
            ColorPaletteTab gilded = TabOf(OpenPaletteList(), "Gilded");

            Assert.True(gilded.LockParent.activeSelf);
            Assert.Contains("Requires level", gilded.ColorNameText.text);
            gilded.SetActiveColorPalette();
            // Choosing a locked palette changes neither the global palette nor the stored name,
            // which already holds Crimson.
            Assert.Equal("Crimson", Global.ColorPalette.name);
            Assert.Equal("Crimson", PlayerPrefs.GetString(ColorPaletteData.ActiveColorPaletteKey));
            AssertNoExceptions();
        }
    }
}
