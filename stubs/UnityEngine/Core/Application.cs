// Stand-in for the Unity engine: Application, plain values (persistentDataPath from Engine) with OpenURL recorded.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>Stand-in only: the URLs passed to OpenURL since the last Engine.Reset.</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        internal static void Reset()
        {
            OpenedURLs.Clear();
            targetFrameRate = -1;
            runInBackground = false;
            isFocused = true;
        }

        public static string persistentDataPath => Engine.PersistentDataPath;

        public static bool isPlaying => !Engine.Validating;

        public static bool isEditor => false;

        public static bool isFocused { get; private set; } = true;

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        public static void OpenURL(string url)
        {
            OpenedURLs.Add(url);
        }
    }
}
