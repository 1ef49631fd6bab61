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
        /// <summary>
        /// A fixed list of three 60 Hz modes stands in for the display's modes, which Unity reads
        /// from the hardware.
        /// </summary>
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

        /// <summary>
        /// The preferredRefreshRate argument is ignored here, while Unity uses it when the display
        /// supports it.
        /// </summary>
        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            widthValue = width;
            heightValue = height;
            mode = fullscreenMode;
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

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
    }
}
