// Stand-in for the Unity engine: Canvas, a holder of its render settings; nothing is drawn.
namespace UnityEngine
{

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {

        /// <summary>Layout is not computed here, so there is nothing to update.</summary>
        public static void ForceUpdateCanvases() { }
    }
}
