// Stand-in for the Unity engine: Graphics (blits do nothing), RenderSettings (held values) and Gizmos (draw calls do nothing; color and matrix are held).
namespace UnityEngine
{
    public static class Graphics
    {
        /// <summary>
        /// Copies nothing, so dest keeps its contents, whereas Unity's Blit draws source into dest,
        /// through the material's shader when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
        public static bool fog { get; set; }
        public static Color fogColor { get; set; } = Color.gray;
        public static float fogDensity { get; set; } = 0.01f;
        public static Color ambientLight { get; set; } = new Color(0.2f, 0.2f, 0.2f, 1f);

        internal static void ResetStatics()
        {
            skybox = null;
            fog = false;
            fogColor = Color.gray;
            fogDensity = 0.01f;
            ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }
}
