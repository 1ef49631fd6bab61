/*
 * Tints the start colour of each listed particle system from the active palette, in Awake and
 * whenever the palette changes. Each particle gets a start colour between two brightness and alpha
 * variants of one full-brightness palette colour.
 */
using UI;
using UnityEngine;

public class ColorPaletteParticles : MonoBehaviour
{
    public ParticleSystem[] Particles;
    
    public ColorPaletteData.ColorPaletteType MyColorPaletteType;
    public bool UseUIColor;

    public Vector2 MinMaxColorIntensity = new Vector2(1f,1f);
    public Vector2 MinMaxAlpha = new Vector2(1f,1f);

    private void Awake()
    {
        ColorPaletteTab.ColorPaletteChangedEvent += UpdateColors;

        UpdateColors(); 
    }

    private void OnDestroy()
    {
        ColorPaletteTab.ColorPaletteChangedEvent -= UpdateColors;
    }

    private void UpdateColors()
    {
        foreach (var particle in Particles)
        {
            var main = particle.main;
            
            var colorToSet = UseUIColor
                ? ColorPaletteData.GetUIColor(MyColorPaletteType, true)
                : ColorPaletteData.GetShaderColor(MyColorPaletteType, true);

            // Multiplying also scales alpha, which the next two lines overwrite; an intensity of
            // (0.5, 1) gives a start range from half to full brightness.
            var colorStart = colorToSet * MinMaxColorIntensity.x;
            var colorEnd = colorToSet * MinMaxColorIntensity.y;
            colorStart.a = MinMaxAlpha.x;
            colorEnd.a = MinMaxAlpha.y;

            main.startColor = new ParticleSystem.MinMaxGradient(colorStart, colorEnd);
        }
    }
}
