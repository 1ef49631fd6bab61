// Stand-in for the Unity engine: CanvasRenderer, a holder of the alpha, color and cull state of a UI element.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public void SetAlpha(float alpha) => color.a = alpha;

        public Color GetColor() => color;

        public void SetColor(Color value) => color = value;
    }
}
