/*
 * Holds one colour palette asset: shader colours, gradient textures, UI colours and the
 * meta-progression level that unlocks it. Static helpers load every palette from Resources once
 * and cache the result. Other helpers look up a colour of the active palette in
 * Global.ColorPalette by ColorPaletteType, from either the shader set or the UI set, and can push
 * it to full brightness.
 */
using System;
using UI;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Color Palette Data")]
public class ColorPaletteData : ScriptableObject
{
    [Header("Shader Colors")]
    [ColorUsage(showAlpha: false)]
    public Color FillColor;
    [ColorUsage(showAlpha: false)]
    public Color PlayerColor;
    [ColorUsage(showAlpha: false)]
    public Color EnemyColor;
    [ColorUsage(showAlpha: false)]
    public Color BloodColor;
    [ColorUsage(showAlpha: false)]
    public Color AccentColor;
    [ColorUsage(showAlpha: false)]
    public Color SpecialColor;
    [ColorUsage(showAlpha: false)]
    public Color BackgroundColor;

    [Header("Shader Gradients")]
    public Texture2D PlayerGradient;
    public Texture2D EnemyGradient;
    public Texture2D BloodGradient;
    public Texture2D AccentGradient;
    public Texture2D SpecialGradient;
    public Texture2D BackgroundGradient;

    [Header("UI Colors")]
    [ColorUsage(showAlpha: false)]
    public Color EnemyUIColor;

    [ColorUsage(showAlpha: false)]
    public Color BloodUIColor;

    [ColorUsage(showAlpha: false)]
    public Color AccentUIColor;

    [ColorUsage(showAlpha: false)]
    public Color SpecialUIColor;

    [ColorUsage(showAlpha: false)]
    public Color ComboUIColor;

    [ColorUsage(showAlpha: false)]
    public Color BackgroundUIColor;

    public int LevelUnlocked;
    /// <summary>
    /// Runtime-only flag; OnEnable clears it each time the asset is loaded.
    /// </summary>
    public bool JustUnlocked { get; set; }

    public static string ActiveColorPaletteKey = "ActiveColorPalette";

    private static ColorPaletteData[] allColorPaletteData;

    public static ColorPaletteData[] AllColorPaletteData
    {
        // Loaded from the ColorPaletteData Resources folder on first access and served from the
        // static field afterwards.
        get { return allColorPaletteData ?? (allColorPaletteData = Resources.LoadAll<ColorPaletteData>("ColorPaletteData")); }
    }

    public bool IsUnlocked
    {
        get
        {
            // Without Global there is no progression data, so every palette counts as locked.
            if (!Global.Exists)
            {
                return false;
            }
            
            var currentLevel = Global.MetaProgressData.GetLevel();
            // For example, a palette with LevelUnlocked 5 needs a meta level of 5 or more.
            return currentLevel >= LevelUnlocked;
            
        }
    }

    private void OnEnable()
    {
        JustUnlocked = false;
    }

    public enum ColorPaletteType
    {
        None,
        Blood, 
        Enemy,
        Accent,
        Combo,
        Special,
        Background
    }

    public static Color GetShaderColor(ColorPaletteType colorPaletteType, bool fullHSV)
    {
        // None leaves this clear, which the alpha step turns into opaque black. With fullHSV, that
        // zero RGB comes back as white, because saturation 0 at value 1 is white.
        Color color = Color.clear;

        switch (colorPaletteType)
        {
            case ColorPaletteType.None:
                break;
            case ColorPaletteType.Blood:
                color = Global.ColorPalette.BloodColor;
                break;
            case ColorPaletteType.Enemy:
                color = Global.ColorPalette.EnemyColor;
                break;
            case ColorPaletteType.Accent:
                color = Global.ColorPalette.AccentColor;
                break;
            case ColorPaletteType.Special:
                color = Global.ColorPalette.SpecialColor;
                break;
            case ColorPaletteType.Combo:
                // This is for the CombatText TextMeshPro objects, which used the UI Colors for some reason
                color = Global.ColorPalette.ComboUIColor;
                break;
            case ColorPaletteType.Background:
                color = Global.ColorPalette.BackgroundColor;
                break;
            default:
                // Reached only for values outside the enum.
                throw new ArgumentOutOfRangeException();
        }

        // The stored palette alpha is ignored and forced to 1 before the HSV step.
        color.a = 1f;

        if(fullHSV)
        {
            color = GetFullHSVColor(color);
        }
            
        return color;
    }
    
    public static Color GetUIColor(ColorPaletteType colorPaletteType, bool fullHSV = false)
    {
        var color = Color.clear;

        switch (colorPaletteType)
        {
            case ColorPaletteType.None:
                break;
            case ColorPaletteType.Blood:
                color = Global.ColorPalette.BloodUIColor;
                break;
            case ColorPaletteType.Enemy:
                color = Global.ColorPalette.EnemyUIColor;
                break;
            case ColorPaletteType.Accent:
                color = Global.ColorPalette.AccentUIColor;
                break;
            case ColorPaletteType.Combo:
                color = Global.ColorPalette.ComboUIColor;
                break;
            case ColorPaletteType.Special:
                color = Global.ColorPalette.SpecialUIColor;
                break;
            case ColorPaletteType.Background:
                color = Global.ColorPalette.BackgroundUIColor;
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }

        if(fullHSV)
        {
            color = GetFullHSVColor(color);
        }
            
        // Forced after the HSV step, so the result is opaque whatever alpha the palette stored.
        color.a = 1;
        return color;
    }

    private static Color GetFullHSVColor(Color color)
    {
        // Keeps hue and saturation and raises value to 1; for example, (0.5, 0.25, 0.25) has hue
        // 0, saturation 0.5 and value 0.5, and comes back as (1, 0.5, 0.5).
        Color.RGBToHSV(color, out var h, out var s, out var v);
        return Color.HSVToRGB(h, s, 1f);
    }
}
