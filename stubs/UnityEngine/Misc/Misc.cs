// Stand-in for the Unity engine: small holders with nothing to do here (SystemInfo, TerrainLayer, StaticBatchingUtility), and the reset of this area's statics.
namespace UnityEngine
{
    public enum DeviceType
    {
        Unknown = 0,
        Handheld = 1,
        Console = 2,
        Desktop = 3
    }

    public static class SystemInfo
    {
        public static string deviceName => System.Environment.MachineName;
        public static string deviceUniqueIdentifier => "stand-in-device";
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static DeviceType deviceType => DeviceType.Desktop;
        public static int processorCount => System.Environment.ProcessorCount;
        public static int systemMemorySize => 16384;
        public static int graphicsMemorySize => 4096;
        public static string graphicsDeviceName => "Stand-in";
        public static bool supportsComputeShaders => false;
        public static bool supportsInstancing => true;
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
    }

    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
        public Texture2D normalMapTexture { get; set; }
        public Texture2D maskMapTexture { get; set; }
        public Vector2 tileSize { get; set; } = new Vector2(15f, 15f);
        public Vector2 tileOffset { get; set; }
        public Color specular { get; set; }
        public float metallic { get; set; }
        public float smoothness { get; set; }
        public float normalScale { get; set; } = 1f;
    }

    public sealed class StaticBatchingUtility
    {
        public static void Combine(GameObject staticBatchRoot) { }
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
