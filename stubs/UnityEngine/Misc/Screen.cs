// Stand-in for the Unity engine: Screen and QualitySettings as holders of the values the game sets and reads (a 1920x1080 display by default).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FullScreenMode
    {
        ExclusiveFullScreen = 0,
        FullScreenWindow = 1,
        MaximizedWindow = 2,
        Windowed = 3
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public struct RefreshRate
    {
        public uint numerator;
        public uint denominator;
        public double value => denominator == 0 ? 0.0 : (double)numerator / denominator;
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public RefreshRate refreshRateRatio
        {
            get => new RefreshRate { numerator = (uint)refreshRate, denominator = 1 };
            set => refreshRate = (int)System.Math.Round(value.value);
        }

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

        public static int sleepTimeout { get; set; } = -1;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static Rect safeArea => new Rect(0f, 0f, widthValue, heightValue);

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate = 0)
        {
            widthValue = width;
            heightValue = height;
            mode = fullscreenMode;
        }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate = 0) =>
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, preferredRefreshRate);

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

    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }

    public enum ShadowProjection
    {
        CloseFit = 0,
        StableFit = 1
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2
    }

    public static class QualitySettings
    {
        private static readonly string[] levelNames = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        private static int level = 5;

        public static string[] names => (string[])levelNames.Clone();
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, levelNames.Length - 1);
        public static void IncreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level + 1);
        public static void DecreaseLevel(bool applyExpensiveChanges = false) => SetQualityLevel(level - 1);

        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;
        public static ShadowProjection shadowProjection { get; set; } = ShadowProjection.StableFit;
        public static float shadowDistance { get; set; } = 150f;
        public static int shadowCascades { get; set; } = 4;
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static float lodBias { get; set; } = 2f;
        public static int maximumLODLevel { get; set; }
        public static int pixelLightCount { get; set; } = 4;
        public static int masterTextureLimit { get; set; }
        public static int globalTextureMipmapLimit { get => masterTextureLimit; set => masterTextureLimit = value; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.ForceEnable;
        public static bool softParticles { get; set; } = true;
        public static bool realtimeReflectionProbes { get; set; } = true;
        public static bool billboardsFaceCameraPosition { get; set; } = true;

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
