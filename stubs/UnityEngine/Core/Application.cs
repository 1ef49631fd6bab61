// Stand-in for the Unity engine: Application, plain values (persistentDataPath from Engine) with Quit and OpenURL recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Stand-in only: whether Quit() was called since the last Engine.Reset.</summary>
        public static bool QuitCalled { get; private set; }

        /// <summary>Stand-in only: the URLs passed to OpenURL since the last Engine.Reset.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static event Action quitting;

        public static event Func<bool> wantsToQuit;

        public static event Action<bool> focusChanged;

        internal static void Reset()
        {
            QuitCalled = false;
            OpenedURLs.Clear();
            targetFrameRate = -1;
            runInBackground = false;
            isFocused = true;
        }

        public static string persistentDataPath => Engine.PersistentDataPath;

        public static string dataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');

        public static string streamingAssetsPath => System.IO.Path.Combine(dataPath, "StreamingAssets");

        public static string temporaryCachePath => System.IO.Path.GetTempPath().TrimEnd('/', '\\');

        public static bool isPlaying => !Engine.Validating;

        public static bool isEditor => false;

        public static bool isBatchMode => true;

        public static bool isFocused { get; private set; } = true;

        public static string version => "1.0";

        public static string productName => "Game";

        public static string companyName => "DefaultCompany";

        public static string unityVersion => "2021.3.0f1";

        public static string identifier => "com.DefaultCompany.Game";

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void Quit() => Quit(0);

        public static void Quit(int exitCode)
        {
            if (wantsToQuit != null)
            {
                foreach (Func<bool> handler in wantsToQuit.GetInvocationList())
                {
                    if (!handler())
                    {
                        return;
                    }
                }
            }
            QuitCalled = true;
            quitting?.Invoke();
        }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
        }
    }
}
