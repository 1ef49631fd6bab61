// Stand-in for the Unity engine: CanvasRenderer, a holder of the alpha, color and cull state of a UI element.
namespace UnityEngine
{
    public sealed class CanvasRenderer : Component
    {
        private Color color = Color.white;

        public bool cull { get; set; }
        public bool cullTransparentMesh { get; set; }
        public int materialCount { get; set; }
        public int absoluteDepth => 0;
        public bool hasMoved => false;

        public float GetAlpha() => color.a;

        public void SetAlpha(float alpha) => color.a = alpha;

        public Color GetColor() => color;

        public void SetColor(Color value) => color = value;

        public float GetInheritedAlpha() => color.a;

        public void Clear() { }
    }
}
