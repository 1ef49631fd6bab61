// Stand-in for the Unity engine: small holders with nothing to do here (TerrainLayer, StaticBatchingUtility), and the reset of this area's statics.
namespace UnityEngine
{
    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
        public Vector2 tileOffset { get; set; }
    }

    public sealed class StaticBatchingUtility
    {
        public static void Combine(GameObject[] gos, GameObject staticBatchRoot) { }
    }

    /// <summary>Stand-in only: puts back the statics of physics, rendering, audio and the misc holders (for Engine.Reset).</summary>
    internal static class UnityRestStatics
    {
#pragma warning disable CA2255 // the stand-in assembly subscribes its reset at load
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Subscribe() => Engine.ResetHooks += ResetStatics;
#pragma warning restore CA2255

        internal static void ResetStatics()
        {
            Physics.ResetStatics();
            RenderSettings.ResetStatics();
            AudioListener.ResetStatics();
            Screen.ResetStatics();
            QualitySettings.ResetStatics();
            Cursor.ResetStatics();
            Input.ResetStatics();
        }
    }
}
