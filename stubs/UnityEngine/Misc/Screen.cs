// Stand-in for the Unity engine: Screen and QualitySettings as holders of the values the game sets and reads (a 1920x1080 display by default).
namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
    }

    public static class Screen
    {
        private static readonly Resolution[] Display =
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        private static int widthValue = 1920;
        private static int heightValue = 1080;
        private static FullScreenMode mode = FullScreenMode.FullScreenWindow;

        public static int width => widthValue;
        public static int height => heightValue;
        public static float dpi { get; set; } = 96f;
        public static Resolution[] resolutions => (Resolution[])Display.Clone();

        /// <summary>The display's own mode (the largest listed resolution).</summary>
        public static Resolution currentResolution => Display[Display.Length - 1];

        public static FullScreenMode fullScreenMode
        {
            get => mode;
            set => mode = value;
        }

        public static bool fullScreen
        {
            get => mode != FullScreenMode.Windowed;
            set
            {
                if (value && mode == FullScreenMode.Windowed) mode = FullScreenMode.FullScreenWindow;
                else if (!value) mode = FullScreenMode.Windowed;
            }
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            widthValue = width;
            heightValue = height;
            mode = fullscreenMode;
        }

        internal static void ResetStatics()
        {
            widthValue = 1920;
            heightValue = 1080;
            mode = FullScreenMode.FullScreenWindow;
            dpi = 96f;
        }
    }

    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2
    }

    public static class QualitySettings
    {
        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int level = 5;

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static float shadowDistance { get; set; } = 150f;
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static float lodBias { get; set; } = 2f;
        public static int masterTextureLimit { get; set; }

        internal static void ResetStatics()
        {
            level = 5;
            shadows = ShadowQuality.All;
            shadowDistance = 150f;
            vSyncCount = 1;
            antiAliasing = 0;
            lodBias = 2f;
            masterTextureLimit = 0;
        }
    }
}
