// Stand-in for Colorful FX: the effects the game drives (vignette, directional blur, lens distortion blur, grainy blur), holders of their settings.
using UnityEngine;

namespace Colorful
{
    public class FastVignette : BaseEffect
    {
        public float Darkness = 30f;
        public Color Color = Color.black;

        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            // This stub blits through the material without passing Darkness or Color to it, unlike
            // Colorful FX, whose effects set their settings on the shader before the blit.
            Graphics.Blit(source, destination, Material);
        }

        protected override string GetShaderName() => "Hidden/Colorful/Fast Vignette";
    }

    public class DirectionalBlur : BaseEffect
    {
        public float Strength = 1f;
        public float Angle;

        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, Material);
        }

        protected override string GetShaderName() => "Hidden/Colorful/Directional Blur";
    }

    public class LensDistortionBlur : BaseEffect
    {

        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, Material);
        }

        protected override string GetShaderName() => "Hidden/Colorful/Lens Distortion Blur";
    }

    public class GrainyBlur : BaseEffect
    {
        public float Radius = 32f;

        protected override void OnRenderImage(RenderTexture source, RenderTexture destination)
        {
            Graphics.Blit(source, destination, Material);
        }

        protected override string GetShaderName() => "Hidden/Colorful/Grainy Blur";
    }
}
