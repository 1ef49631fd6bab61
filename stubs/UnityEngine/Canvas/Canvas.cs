// Stand-in for the Unity engine: Canvas, a holder of its render settings; nothing is drawn.
namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    public enum AdditionalCanvasShaderChannels
    {
        None = 0,
        TexCoord1 = 1,
        TexCoord2 = 2,
        TexCoord3 = 4,
        Normal = 8,
        Tangent = 16
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {

        /// <summary>Layout is not computed here, so there is nothing to update.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
